/*
 * Exercises the worn-gear, attachment, hand and player scripts by putting each component on fresh
 * game objects, setting the fields it reads (slot, mount, hand, switch angle, bead or mouth
 * position), stepping the scene with Host.Step and then asserting on active flags, colliders,
 * rigidbodies, audio settings and player lists. The private static helpers build components,
 * quickbelt slots and mounts, and compare rotations within a hundredth of a degree. Make, Host,
 * Near, Set, Left and Right are inherited from Scene. State is always read after a Step, so each
 * assertion checks what the script's per-step update produced. Some shared static state, such as
 * PlayerBlindness._isAMaskEquipped and AudioListener.volume, is written or read directly.
 */
using System;
using System.Linq;
using FistVR;
using PrineRen;
using ToxicGasFramework;
using UnityEngine;
using Xunit;

// Tests of the worn gear, attachment, hand and player scripts.
public class WornGearTests : Scene
{
    /// <summary>
    /// Creates a bare GameObject and adds the component. The object takes the given name, or the
    /// type name if none is given. Several tests depend on that name: mounts called "Helmet" and
    /// "PodCase", colliders called "Hand" and "HeadsetSensor", and the prefab "scope", whose
    /// instance is expected to be named "scope(Clone)".
    /// </summary>
    private static T New<T>(string name = null) where T : Component
    {
        return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
    }

    /// <summary>
    /// IsPlayer is the only thing set on the slot. Tests pass true and false to drive the
    /// player-slot and other-slot branches of the scripts.
    /// </summary>
    private static FVRQuickBeltSlot Slot(bool player)
    {
        FVRQuickBeltSlot s = New<FVRQuickBeltSlot>();
        s.IsPlayer = player;
        return s;
    }

    // A mount on a gun of its own.
    private static FVRFireArmAttachmentMount Mount(string name = "mount")
    {
        FVRFireArmAttachmentMount m = New<FVRFireArmAttachmentMount>(name);
        // Each mount gets its own physical object as MyObject. This lets a test slot that parent
        // object, as the TacEarPro2 test does, without touching any other mount.
        m.MyObject = New<FVRPhysicalObject>("gun");
        return m;
    }

    /// <summary>
    /// Reads activeSelf, the object's own flag, not activeInHierarchy, so a disabled parent does
    /// not change the result.
    /// </summary>
    private static void Shown(bool shown, params GameObject[] gos)
    {
        foreach (GameObject g in gos)
            Assert.Equal(shown, g.activeSelf);
    }

    private static void Rot(Quaternion expected, Quaternion actual)
    {
        // Compares by the angle between the two quaternions, so equal rotations written with
        // different Euler angles (for example 270 and -90 about x) pass. The failure message
        // prints both sets of Euler angles.
        Assert.True(Quaternion.Angle(expected, actual) < 0.01f, "expected " + expected.eulerAngles + " but was " + actual.eulerAngles);
    }

    private static float OffY(GameObject g, float y)
    {
        // Returns the angle in degrees between the object's local rotation and a pure yaw of y.
        // Callers treat anything under 0.01 as a match.
        return Quaternion.Angle(Quaternion.Euler(0f, y, 0f), g.transform.localRotation);
    }

    [Fact]
    public void GasFilterCountsWholeMinutesWhileMountedThenDetachesAndDrops()
    {
        // With Time.fixedDeltaTime set to 1, each fixed step is one second. The 299 and 1 steps
        // below therefore put the detach at exactly 300 seconds of counting, five whole minutes.
        GasFilter f = New<GasFilter>();
        f.INTERF = New<SuppressorInterface>();
        // The rigidbody starts kinematic and without gravity, so the final asserts show that the
        // detach changed both flags.
        f.RB = f.gameObject.AddComponent<Rigidbody>();
        f.RB.isKinematic = true;
        f.RB.useGravity = false;
        f.AttachToMount(Mount(), false);
        // The mask flag is static and shared between tests, so it is cleared first.
        PlayerBlindness._isAMaskEquipped = false;
        Time.fixedDeltaTime = 1f;
        // While the interface object is inactive, ten steps must leave timerG at zero and the mask
        // flag off.
        f.INTERF.gameObject.SetActive(false);
        Host.Step(10);
        Assert.Equal(0f, f.timerG);
        Assert.False(PlayerBlindness._isAMaskEquipped);
        f.INTERF.gameObject.SetActive(true);
        // One step short of 300 seconds, the filter is still mounted, still kinematic and still
        // counts as a mask.
        Host.Step(299);
        Assert.True(PlayerBlindness._isAMaskEquipped);
        Assert.NotNull(f.curMount);
        Assert.True(f.RB.isKinematic);
        // The 300th counted step marks the filter used, frees it from its mount, clears the mask
        // flag and hands the rigidbody back to physics.
        Host.Step();
        Assert.True(f.isUsed);
        Assert.Null(f.curMount);
        Assert.False(PlayerBlindness._isAMaskEquipped);
        Assert.False(f.RB.isKinematic);
        Assert.True(f.RB.useGravity);
    }

    [Fact]
    public void GasMaskFilterDetectShowsTheMaskOnlyWhenSlottedAndDetectIsOff()
    {
        // GM and Breath are expected hidden until the object sits in a slot with Detect inactive.
        // Turning Detect on hides them again.
        GasMaskFilterDetect d = Make<GasMaskFilterDetect>();
        Host.Step();
        Shown(false, d.GM, d.Breath);
        d.Phy.m_quickbeltSlot = Slot(true);
        d.Detect.SetActive(false);
        Host.Step();
        Shown(true, d.GM, d.Breath);
        d.Detect.SetActive(true);
        Host.Step();
        Shown(false, d.GM, d.Breath);
        // Detect is turned off before the slot is cleared, so the last hide can only come from
        // leaving the slot.
        d.Detect.SetActive(false);
        Host.Step();
        d.Phy.m_quickbeltSlot = null;
        Host.Step();
        Shown(false, d.GM, d.Breath);
    }

    [Fact]
    public void OilLampSwingsOnlyWhenHeldMountedOrSlottedAndItsLightFollowsTheFlame()
    {
        OilLamp l = Make<OilLamp>();
        // The hinges are new transforms, and hinge1 starts tilted 10 degrees. The first step must
        // bring both back to Euler(270, 0, 0) while the lamp is idle.
        l.wag1.hingeGraphic = new GameObject("hinge1").transform;
        l.wag2.hingeGraphic = new GameObject("hinge2").transform;
        l.wag1.hingeGraphic.localEulerAngles = new Vector3(10f, 0f, 0f);
        // With the flame scaled to 0.5 on y, the light is expected to have range 5 and intensity
        // 0.5.
        l.flame.transform.localScale = new Vector3(1f, 0.5f, 1f);
        Host.Step();
        Assert.False(l.wag1.enabled || l.wag2.enabled);
        Rot(Quaternion.Euler(270f, 0f, 0f), l.wag1.hingeGraphic.localRotation);
        Rot(Quaternion.Euler(270f, 0f, 0f), l.wag2.hingeGraphic.localRotation);
        Near(5f, l.light.range);
        Near(0.5f, l.light.intensity);
        // Holding the lamp in the right hand turns both swing scripts on.
        l.lamp.BeginInteraction(Right);
        Host.Step();
        Assert.True(l.wag1.enabled && l.wag2.enabled);
        l.lamp.EndInteraction(Right);
        l.lamp.AttachToMount(Mount(), false);
        // wag1 is switched off by hand before each step. Its coming back on proves the mount or
        // slot case enables it, not state left over from holding.
        l.wag1.enabled = false;
        Host.Step();
        Assert.True(l.wag1.enabled);
        l.lamp.DetachFromMount();
        // A non-player slot also counts as carried.
        l.lamp.m_quickbeltSlot = Slot(false);
        l.wag1.enabled = false;
        Host.Step();
        Assert.True(l.wag1.enabled);
        // Not held, not mounted and not slotted: the swing stays off.
        l.lamp.m_quickbeltSlot = null;
        Host.Step();
        Assert.False(l.wag1.enabled);
    }

    [Fact]
    public void SlingHosterSwaysOnlyWhileStowedAndNotHeld()
    {
        SlingHoster s = Make<SlingHoster>();
        Host.Step();
        Assert.False(s.joint1.enabled || s.joint2.enabled);
        s.mainobj.m_quickbeltSlot = Slot(true);
        // Both geometries are tilted 30 degrees while stowed. The joints are on and the tilt is
        // left alone.
        s.geo1.transform.localEulerAngles = s.geo2.transform.localEulerAngles = new Vector3(30f, 0f, 0f);
        Host.Step();
        Assert.True(s.joint1.enabled && s.joint2.enabled);
        Rot(Quaternion.Euler(30f, 0f, 0f), s.geo1.transform.localRotation);
        // Grabbing with the left hand turns both joints off and resets both geometries to
        // Euler(270, 0, 0).
        s.mainobj.BeginInteraction(Left);
        Host.Step();
        Assert.False(s.joint1.enabled || s.joint2.enabled);
        Rot(Quaternion.Euler(270f, 0f, 0f), s.geo1.transform.localRotation);
        Rot(Quaternion.Euler(270f, 0f, 0f), s.geo2.transform.localRotation);
    }

    [Fact]
    public void FollowHeadOnSlotedAndAttachShowTheMovingModelOnlyInAPlayerSlot()
    {
        FollowHeadOnSloted a = Make<FollowHeadOnSloted>();
        FollowHeadOnSlotedAttach b = Make<FollowHeadOnSlotedAttach>();
        // Each tuple pairs a slot with whether the moving model should show. Only a player slot
        // shows it; a non-player slot and no slot show the static model. The last entry repeats
        // the player case to check that the script switches back after being unslotted.
        foreach (var (slot, moving) in new[] { (Slot(true), true), (Slot(false), false), (null, false), (Slot(true), true) })
        {
            a.mainObj.m_quickbeltSlot = b.mainObj.m_quickbeltSlot = slot;
            Host.Step();
            Shown(moving, a.movingGEO, b.movingGEO);
            Shown(!moving, a.staticGEO, b.staticGEO);
        }
    }

    [Fact]
    public void EnableWhenSlotedPlacesTheObjectOnMTInAPlayerSlotAndHomeInOthers()
    {
        EnableWhenSloted e = Make<EnableWhenSloted>();
        e.transform.position = new Vector3(1f, 2f, 3f);
        Transform o = e.objectToEnable.transform;
        // The object is parented to the script, so a zero local pose means it is back at its home
        // place.
        o.SetParent(e.transform);
        // MT is moved and turned away from the parent, so the player-slot pose and the home pose
        // differ.
        e.MT.position = new Vector3(0f, 5f, 0f);
        e.MT.eulerAngles = new Vector3(0f, 90f, 0f);
        Host.Step();
        Shown(false, e.objectToEnable);
        e.mainObj.m_quickbeltSlot = Slot(true);
        Host.Step();
        Shown(true, e.objectToEnable);
        Near(e.MT.position, o.position);
        Rot(e.MT.rotation, o.rotation);
        // In a non-player slot the object stays shown but returns to the parent's origin with no
        // rotation.
        e.mainObj.m_quickbeltSlot = Slot(false);
        Host.Step();
        Shown(true, e.objectToEnable);
        Near(Vector3.zero, o.localPosition);
        Rot(Quaternion.identity, o.localRotation);
        e.mainObj.m_quickbeltSlot = null;
        Host.Step();
        Shown(false, e.objectToEnable);
    }

    [Fact]
    public void EnableOnAttachMirrorsTheObjectsOwnActiveFlagOntoTheCollider()
    {
        EnableOnAttach e = Make<EnableOnAttach>();
        // The collider is expected to copy refobj's own active flag.
        e.refobj.SetActive(false);
        Host.Step();
        Assert.False(e.col.enabled);
        e.refobj.SetActive(true);
        GameObject parent = new GameObject("off");
        e.refobj.transform.SetParent(parent.transform);
        // Disabling the parent makes refobj inactive in the hierarchy while its own flag stays
        // true. The collider turning on shows the script reads the own flag.
        parent.SetActive(false);
        Host.Step();
        Assert.True(e.col.enabled);
    }

    [Fact]
    public void TacEarProMufflesShotsAndBoostsTheVolumeWhileSlottedAndOn()
    {
        TacEarPro t = Make<TacEarPro>();
        // A switch angle of 60 degrees about x is the "on" position in these tests; zero is "off".
        t.powerswitch.transform.localEulerAngles = new Vector3(60f, 0f, 0f);
        Host.Step();
        Shown(false, t.whole);
        // Slotting, even in a non-player slot, shows the set and the on indicator. It raises
        // AudioListener.volume to 1.5 and takes the cutoff to about 5010 in one step.
        t.mainOBJ.m_quickbeltSlot = Slot(false);
        Host.Step();
        Shown(true, t.whole, t.on);
        Shown(false, t.off);
        Assert.Equal(1.5f, AudioListener.volume);
        Near(5010f, t.alf.cutoffFrequency);
        // A shot drops the cutoff to 200 at once. The next worn step raises it to about 210, a
        // recovery of 10 per step.
        GM.CurrentSceneSettings.OnShotFired(null);
        Assert.Equal(200f, t.alf.cutoffFrequency);
        Host.Step();
        Near(210f, t.alf.cutoffFrequency);
        // An NPC shot drops the cutoff to 400, a milder cut than the 200 of a player shot.
        GM.CurrentSceneSettings.OnSosigGunFired(null);
        Assert.Equal(400f, t.alf.cutoffFrequency);
        // Switched off, the cutoff stays at 400 with no recovery, the off indicator shows and the
        // volume returns to 1.
        t.powerswitch.transform.localEulerAngles = Vector3.zero;
        Host.Step();
        Near(400f, t.alf.cutoffFrequency);
        Shown(false, t.on);
        Shown(true, t.off);
        Assert.Equal(1f, AudioListener.volume);
        t.mainOBJ.m_quickbeltSlot = null;
        Host.Step();
        Shown(false, t.whole);
        Assert.Equal(1f, AudioListener.volume);
        // After the object is destroyed, firing both events must leave the last cutoff at 400 and
        // log nothing.
        UnityEngine.Object.Destroy(t.gameObject);
        Host.Step();
        GM.CurrentSceneSettings.OnShotFired(null);
        GM.CurrentSceneSettings.OnSosigGunFired(null);
        Near(400f, t.alf.cutoffFrequency);
        Assert.Empty(Host.Log);
    }

    [Fact]
    public void TacEarPro2WorksSlottedOrMountedOnASlottedObject()
    {
        TacEarPro2 t = Make<TacEarPro2>();
        t.powerswitch.transform.localEulerAngles = new Vector3(60f, 0f, 0f);
        FVRFireArmAttachmentMount m = Mount();
        // Mounted on a gun that is in no slot, the set stays hidden and the cutoff stays at 5000.
        t.mainOBJ.AttachToMount(m, false);
        Host.Step();
        Shown(false, t.whole);
        Assert.Equal(5000f, t.alf.cutoffFrequency);
        // Slotting the gun that carries the mount counts as wearing the set: volume 1.5, cutoff
        // 5000 to about 5010.
        m.MyObject.m_quickbeltSlot = Slot(true);
        Host.Step();
        Shown(true, t.whole);
        Assert.Equal(1.5f, AudioListener.volume);
        Near(5010f, t.alf.cutoffFrequency);
        m.MyObject.m_quickbeltSlot = null;
        Host.Step();
        Shown(false, t.whole);
        Assert.Equal(1f, AudioListener.volume);
        // Detached and slotted on its own, the set shows again. The cutoff continues from 5010 to
        // about 5020, so it did not reset while hidden.
        t.mainOBJ.DetachFromMount();
        t.mainOBJ.m_quickbeltSlot = Slot(false);
        Host.Step();
        Shown(true, t.whole);
        Near(5020f, t.alf.cutoffFrequency);
        GM.CurrentSceneSettings.OnShotFired(null);
        Assert.Equal(200f, t.alf.cutoffFrequency);
        GM.CurrentSceneSettings.OnSosigGunFired(null);
        Assert.Equal(400f, t.alf.cutoffFrequency);
        t.mainOBJ.m_quickbeltSlot = null;
        Host.Step();
        Shown(false, t.whole);
        Assert.Equal(1f, AudioListener.volume);
    }

    [Fact]
    public void TacEarPro3CountsAnyMountButThePodCaseAsWorn()
    {
        TacEarPro3 t = Make<TacEarPro3>();
        t.powerswitch.transform.localEulerAngles = new Vector3(60f, 0f, 0f);
        // A mount object named "Helmet" counts as worn with no slot at all.
        t.mainOBJ.AttachToMount(Mount("Helmet"), false);
        Host.Step();
        Shown(true, t.whole, t.on);
        Assert.Equal(1.5f, AudioListener.volume);
        // Moving the set to a mount named "PodCase" hides it and restores volume 1. The cutoff
        // stays at 5010 while it is not worn.
        t.mainOBJ.AttachToMount(Mount("PodCase"), false);
        Host.Step();
        Shown(false, t.whole);
        Assert.Equal(1f, AudioListener.volume);
        Near(5010f, t.alf.cutoffFrequency);
        t.mainOBJ.DetachFromMount();
        // In a player slot the set is worn again, and the cutoff rises from 5010 to about 5020.
        t.mainOBJ.m_quickbeltSlot = Slot(true);
        Host.Step();
        Shown(true, t.whole);
        Near(5020f, t.alf.cutoffFrequency);
        GM.CurrentSceneSettings.OnShotFired(null);
        Assert.Equal(200f, t.alf.cutoffFrequency);
        GM.CurrentSceneSettings.OnSosigGunFired(null);
        Assert.Equal(400f, t.alf.cutoffFrequency);
        t.mainOBJ.m_quickbeltSlot = null;
        Host.Step();
        Shown(false, t.whole);
        Assert.Equal(1f, AudioListener.volume);
    }

    [Fact]
    public void ComTacHeadsetWornAndOnBoostsTheVolumeAndRecoversFromShots()
    {
        ComTacHeadset h = Make<ComTacHeadset>();
        h.powerswitch.transform.localEulerAngles = new Vector3(60f, 0f, 0f);
        // A collider named "Hand" entering the trigger must not count as putting the headset on.
        // Only a collider named "HeadsetSensor" does.
        Host.Send(h.gameObject, "OnTriggerEnter", New<SphereCollider>("Hand"));
        Host.Step();
        Shown(false, h.whole);
        Collider sensor = New<SphereCollider>("HeadsetSensor");
        Host.Send(h.gameObject, "OnTriggerEnter", sensor);
        Host.Step();
        Shown(true, h.whole, h.on);
        Shown(false, h.off);
        // This headset boosts volume to 1.75 and recovers 100 per step: 5100 after one step, and
        // 100 to 200 after a shot.
        Assert.Equal(1.75f, AudioListener.volume);
        Near(5100f, h.alf.cutoffFrequency);
        GM.CurrentSceneSettings.OnShotFired(null);
        Assert.Equal(100f, h.alf.cutoffFrequency);
        Host.Step();
        Near(200f, h.alf.cutoffFrequency);
        // Starting at 9950, one step of +100 would reach 10050. The cutoff is held at 10000
        // instead, and it stays there on the next step.
        h.alf.cutoffFrequency = 9950f;
        Host.Step();
        Assert.Equal(10000f, h.alf.cutoffFrequency);
        Host.Step();
        Assert.Equal(10000f, h.alf.cutoffFrequency);
        h.powerswitch.transform.localEulerAngles = Vector3.zero;
        Host.Step();
        Shown(true, h.off);
        Assert.Equal(1f, AudioListener.volume);
        // Switched back on before the sensor leaves, so the final hide and volume of 1 come from
        // the exit message, not from the switch.
        h.powerswitch.transform.localEulerAngles = new Vector3(60f, 0f, 0f);
        Host.Step();
        Host.Send(h.gameObject, "OnTriggerExit", sensor);
        Host.Step();
        Shown(false, h.whole);
        Assert.Equal(1f, AudioListener.volume);
        Assert.Empty(Host.Log);
    }

    [Fact]
    public void NyetThrowsOffAttachmentsShowsTheFactoryModelsThenRestores()
    {
        Nyet n = Make<Nyet>();
        FVRFireArmAttachmentMount m = Mount();
        n.mounts = new[] { m };
        FVRFireArmAttachment a = New<FVRFireArmAttachment>(), b = New<FVRFireArmAttachment>();
        // Two attachments share one mount. After one step only b remains and a is freed, so
        // attachments are expected to come off one per step.
        a.AttachToMount(m, false);
        b.AttachToMount(m, false);
        Host.Step();
        Assert.Equal(new[] { b }, m.AttachmentsList);
        Assert.Null(a.curMount);
        Shown(true, n.akfactory, n.stockfactory);
        Shown(false, n.akzenit, n.stockzenit);
        // One sound, played with n.nyet as its clip set, is expected for the first removal.
        Assert.Same(n.nyet, Assert.Single(SM.Played).ClipSet);
        // The second step frees b as well but plays no second sound.
        Host.Step();
        Assert.Empty(m.AttachmentsList);
        Assert.Single(SM.Played);
        // 147 steps in all still show the factory models; by step 152 they are swapped back and
        // n.cd holds 3.
        Host.Step(145);
        Shown(true, n.akfactory);
        Host.Step(5);
        Shown(false, n.akfactory, n.stockfactory);
        Shown(true, n.akzenit, n.stockzenit);
        Assert.Equal(3f, n.cd);
    }

    [Fact]
    public void PreattSpawnsTheAttachmentAtTheMountAndAttachesIt()
    {
        Preatt p = Make<Preatt>();
        p.mount.transform.position = new Vector3(1f, 2f, 3f);
        p.mount.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        FVRFireArmAttachment prefab = New<FVRFireArmAttachment>("scope");
        // The attachment is described by an FVRObject whose Prefab is the object to spawn.
        p.att = ScriptableObject.CreateInstance<FVRObject>();
        p.att.Prefab = prefab.gameObject;
        Host.Step();
        // Exactly one attachment ends on the mount. It is the spawned instance ("(Clone)" is the
        // name Unity gives instantiated copies), while the prefab itself stays unattached.
        FVRFireArmAttachment a = Assert.Single(p.mount.AttachmentsList);
        Assert.Equal("scope(Clone)", a.name);
        Assert.Same(p.mount, a.curMount);
        Assert.Null(prefab.curMount);
        // The spawned attachment takes the mount's world position and rotation.
        Near(p.mount.transform.position, a.transform.position);
        Rot(p.mount.transform.rotation, a.transform.rotation);
    }

    [Fact]
    public void PreattLeavesAPrefabWithoutAnAttachmentLooseAtTheMount()
    {
        Preatt p = Make<Preatt>();
        p.mount.transform.position = new Vector3(1f, 2f, 3f);
        p.att = ScriptableObject.CreateInstance<FVRObject>();
        // A prefab with no FVRFireArmAttachment is still spawned at the mount's position. Nothing
        // is attached and nothing is logged.
        p.att.Prefab = new GameObject("crate");
        Host.Step();
        Assert.Empty(p.mount.AttachmentsList);
        Near(p.mount.transform.position, GameObject.Find("crate(Clone)").transform.position);
        Assert.Empty(Host.Log);
    }

    [Fact]
    public void TexasStarAShowsTheWeightOnlyWhileTheMountHoldsSomething()
    {
        TexasStarA s = Make<TexasStarA>();
        Host.Step();
        Shown(false, s.Weight);
        FVRFireArmAttachment plate = New<FVRFireArmAttachment>();
        // Weight follows whether the mount holds anything: shown after the attach, hidden after
        // the detach.
        plate.AttachToMount(s.Mount, false);
        Host.Step();
        Shown(true, s.Weight);
        plate.DetachFromMount();
        Host.Step();
        Shown(false, s.Weight);
    }

    [Fact]
    public void TexasStarBHitThroughIFVRDamageableFreesThePlate()
    {
        TexasStarB b = Make<TexasStarB>();
        FVRFireArmAttachmentMount m = Mount();
        b.Attach.AttachToMount(m, false);
        Host.Step();
        Assert.Same(m, b.Attach.curMount);
        // Phys shows while the interface object is active.
        Shown(true, b.Phys);
        ((IFVRDamageable)b).Damage(new Damage { Class = Damage.DamageClass.Projectile });
        Assert.Null(b.Attach.curMount);
        Assert.Empty(m.AttachmentsList);
        Assert.Contains("I'm hit!", Host.Log);
        Assert.Single(SM.Played);
    }

    [Fact]
    public void TexasStarBIgnoresOtherDamageAndNeedsItsInterfaceOrStoredDamage()
    {
        TexasStarB b = Make<TexasStarB>();
        FVRFireArmAttachmentMount m = Mount();
        b.Attach.AttachToMount(m, false);
        IFVRDamageable d = b;
        // Damage of class Other plays nothing and leaves the plate mounted.
        d.Damage(new Damage { Class = Damage.DamageClass.Other });
        Assert.Empty(SM.Played);
        Assert.Same(m, b.Attach.curMount);
        // With the interface inactive, a step hides Phys.
        b.interf.gameObject.SetActive(false);
        Host.Step();
        Shown(false, b.Phys);
        // Melee and Explosive each play a sound, two in all, but neither frees the plate while the
        // interface is off.
        foreach (Damage.DamageClass c in new[] { Damage.DamageClass.Melee, Damage.DamageClass.Explosive })
            d.Damage(new Damage { Class = c });
        Assert.Equal(2, SM.Played.Count);
        Assert.Same(m, b.Attach.curMount);
        // Setting the stored kinetic damage to 5 and stepping frees the plate.
        b.dam.Dam_TotalKinetic = 5f;
        Host.Step();
        Assert.Null(b.Attach.curMount);
    }

    [Fact]
    public void QBslotToPlayerMakesTheSlotAPlayerBodySlotUntilDestroyed()
    {
        QBslotToPlayer q = Make<QBslotToPlayer>();
        // The slot starts in QBSlots_Added. Two steps move it to QBSlots_Internal and log
        // "slotadded" once.
        Player.QBSlots_Added.Add(q.slot1);
        Host.Step(2);
        Assert.Empty(Player.QBSlots_Added);
        Assert.Equal(new[] { q.slot1 }, Player.QBSlots_Internal);
        Assert.Equal(new[] { "slotadded" }, Host.Log);
        // If the slot is removed from QBSlots_Internal, the next step adds it back. Destroying the
        // script's object removes it for good.
        Player.QBSlots_Internal.Clear();
        Host.Step();
        Assert.Equal(new[] { q.slot1 }, Player.QBSlots_Internal);
        UnityEngine.Object.Destroy(q.gameObject);
        Host.Step();
        Assert.Empty(Player.QBSlots_Internal);
    }

    [Fact]
    public void WatchTargetsFollowTheClockAndTheGeoHandsFollowTheTargets()
    {
        Watch w = Make<Watch>();
        // The clock is read before and after the step, so one of the two readings matches even if
        // a second ticks over during the step.
        DateTime a = DateTime.Now;
        Host.Step();
        DateTime b = DateTime.Now;
        // Target yaws are seconds and minutes times 6 and hours times 30. For example, at 14:05:30
        // this gives second 180, minute 30 and hour 420, which is the same rotation as 60.
        Assert.True(OffY(w.second, a.Second * 6) < 0.01f || OffY(w.second, b.Second * 6) < 0.01f);
        Assert.True(OffY(w.minute, a.Minute * 6) < 0.01f || OffY(w.minute, b.Minute * 6) < 0.01f);
        Assert.True(OffY(w.hour, a.Hour * 30) < 0.01f || OffY(w.hour, b.Hour * 30) < 0.01f);
        // The second hand's geometry is put 90 degrees ahead of its target. One step must move it
        // a fifth of the way, as a Slerp with 0.2.
        Quaternion from = Quaternion.Euler(0f, w.second.transform.localEulerAngles.y + 90f, 0f);
        w.secondGeo.transform.localRotation = from;
        Host.Step();
        Quaternion target = Quaternion.Euler(0f, w.second.transform.localEulerAngles.y, 0f);
        Rot(Quaternion.Slerp(from, target, 0.2f), w.secondGeo.transform.localRotation);
        // The minute geometry adds 6 degrees times the fraction of a turn made by the second
        // target; a second target at 180 adds 3 degrees. The hour geometry adds 30 degrees times
        // the minute geometry's fraction; a minute geometry at 90 adds 7.5.
        Assert.True(OffY(w.minuteGeo, w.minute.transform.localEulerAngles.y + 6f * w.second.transform.localEulerAngles.y / 360f) < 0.01f);
        Assert.True(OffY(w.hourGeo, w.hour.transform.localEulerAngles.y + 30f * w.minuteGeo.transform.localEulerAngles.y / 360f) < 0.01f);
    }

    // Held in the right hand and brought to the left palm, then let go.
    private WristAttaching StrapOnLeft()
    {
        WristAttaching w = Make<WristAttaching>();
        // The grab interface starts inactive so that the strapped state showing it can be checked.
        w.grabInterface.gameObject.SetActive(false);
        w.posLeft.transform.localPosition = new Vector3(0f, 0.1f, 0f);
        w.mainObj.BeginInteraction(Right);
        // Held in the right hand, 5 cm from the left palm, inside the 0.1 m reach. One step sets
        // LeftOn and shrinks the main collider to 0.05 by 0.05 by 0.02.
        w.mainObj.transform.position = Left.transform.position + new Vector3(0.05f, 0f, 0f);
        Host.Step();
        Assert.True(w.LeftOn && !w.RightOn);
        Assert.Equal(new Vector3(0.05f, 0.05f, 0.02f), w.mainCol.size);
        w.mainObj.EndInteraction(Right);
        return w;
    }

    [Fact]
    public void WristAttachingStrapsTheWatchOnTheOtherWristAndHandsItBackOnGrab()
    {
        WristAttaching w = StrapOnLeft();
        // Once released and strapped, the watch follows the left hand when it moves 0.3 m. The
        // geometry sits at posLeft, the rigidbody is kinematic, the collider is zero and the grab
        // interface is shown.
        Left.transform.position += new Vector3(0f, 0.3f, 0f);
        Host.Step();
        Near(Left.transform.position, w.mainObj.transform.position);
        Near(w.posLeft.transform.localPosition, w.WatchGeo.transform.localPosition);
        Assert.True(w.mainRig.isKinematic);
        Assert.Equal(Vector3.zero, w.mainCol.size);
        Shown(false, w.phys);
        Shown(true, w.grabInterface.gameObject);
        // Grabbing the interface gives the watch itself to the right hand. The interface ends up
        // hidden and not held, physics returns, and the geometry moves to posMiddle.
        w.grabInterface.BeginInteraction(Right);
        Host.Step();
        Assert.Same(w.mainObj, Right.CurrentInteractable);
        Assert.Same(Right, w.mainObj.m_hand);
        Assert.False(w.grabInterface.m_isHeld);
        Shown(false, w.grabInterface.gameObject);
        Shown(true, w.phys);
        Assert.False(w.mainRig.isKinematic);
        Near(w.posMiddle.transform.localPosition, w.WatchGeo.transform.localPosition);
    }

    [Fact]
    public void WristAttachingNeedsTheOtherPalmWithinATenthOfAMetre()
    {
        WristAttaching w = Make<WristAttaching>();
        w.mainObj.BeginInteraction(Left);
        // 0.15 m from the right palm is too far to strap; 0.05 m straps the watch to the right
        // wrist.
        w.mainObj.transform.position = Right.transform.position + new Vector3(0f, 0.15f, 0f);
        Host.Step();
        Assert.False(w.LeftOn || w.RightOn);
        w.mainObj.transform.position = Right.transform.position + new Vector3(0f, 0.05f, 0f);
        Host.Step();
        Assert.True(w.RightOn && !w.LeftOn);
        // After letting go, the watch stays on the right hand and its rigidbody is kinematic.
        w.mainObj.EndInteraction(Left);
        Host.Step();
        Near(Right.transform.position, w.mainObj.transform.position);
        Assert.True(w.mainRig.isKinematic);
    }

    [Fact]
    public void HandFollowingPutsTheFakeHandsOnTheRealOnesOrTheHeldItemsPose()
    {
        // The real hands are given these exact names before the component is added.
        Left.name = "Controller (left)";
        Right.name = "Controller (right)";
        // The type is looked up by its full name in the assembly that holds Watch.
        Component hf = new GameObject("hands").AddComponent(typeof(Watch).Assembly.GetType("PrineRen.HandFollowing"));
        Transform l = new GameObject("L").transform, r = new GameObject("R").transform;
        Animator la = l.gameObject.AddComponent<Animator>(), ra = r.gameObject.AddComponent<Animator>();
        // The two fields named here get the fake hand transforms L and R. The two strings given
        // next are the Animator bool names the asserts read.
        Set(hf, "_ZuoShouWeiZhi", l);
        Set(hf, "_YouShouWeiZhi", r);
        Set(hf, "handAnimaControName_Gun", "Gun");
        Set(hf, "handAnimaControName_Mag", "Mag");
        Left.transform.rotation = Quaternion.Euler(0f, 30f, 0f);
        Right.transform.rotation = Quaternion.Euler(0f, -30f, 0f);
        Host.Step();
        // With nothing held, each fake hand copies its real hand's pose, and no Animator bool is
        // set.
        Near(Left.transform.position, l.position);
        Near(Right.transform.position, r.position);
        Rot(Left.transform.rotation, l.rotation);
        Assert.False(la.GetBool("Gun") || la.GetBool("Mag") || ra.GetBool("Gun") || ra.GetBool("Mag"));
        FVRPhysicalObject gun = New<FVRPhysicalObject>("gun"), mag = New<FVRPhysicalObject>("mag");
        gun.PoseOverride_Touch = new GameObject("pose").transform;
        gun.PoseOverride_Touch.position = new Vector3(1f, 1f, 1f);
        gun.PoseOverride_Touch.rotation = Quaternion.Euler(10f, 20f, 30f);
        mag.transform.position = new Vector3(2f, 0f, 0f);
        // The first pass puts the gun in the left hand and the magazine in the right; the second
        // pass swaps them.
        for (int i = 0; i < 2; i++)
        {
            gun.BeginInteraction(i == 0 ? Left : Right);
            mag.BeginInteraction(i == 0 ? Right : Left);
            // The holding hand's rotation is set after the grab. The fake magazine hand should
            // take the position of the magazine but the rotation of the real hand.
            mag.m_hand.transform.rotation = Quaternion.Euler(0f, 60f, 0f);
            Host.Step();
            Transform g = i == 0 ? l : r, m = i == 0 ? r : l;
            Animator ga = i == 0 ? la : ra, ma = i == 0 ? ra : la;
            // The hand holding the gun goes to the gun's PoseOverride_Touch pose and sets only
            // "Gun".
            Near(gun.PoseOverride_Touch.position, g.position);
            Rot(gun.PoseOverride_Touch.rotation, g.rotation);
            Assert.True(ga.GetBool("Gun") && !ga.GetBool("Mag"));
            Near(mag.transform.position, m.position);
            Rot((i == 0 ? Right : Left).transform.rotation, m.rotation);
            Assert.True(ma.GetBool("Mag") && !ma.GetBool("Gun"));
        }
    }

    [Fact]
    public void DisColOnGrabTurnsTheHeldPartsCollidersOffAndBackOn()
    {
        DisColOnGrab d = Make<DisColOnGrab>();
        // With both grips null, only holding mainobj matters: held turns the colliders off,
        // released turns them back on.
        d.maingrip = null;
        d.subgrip = null;
        Collider c = New<BoxCollider>();
        d.cols = new[] { c };
        d.mainobj.BeginInteraction(Right);
        Host.Step();
        Assert.False(c.enabled);
        d.mainobj.EndInteraction(Right);
        Host.Step();
        Assert.True(c.enabled);
    }

    [Fact]
    public void DisColOnGrabSwapsTheColliderSetsWithTheSubgripAndAltHold()
    {
        DisColOnGrab d = Make<DisColOnGrab>();
        // With mainobj null, the grips decide: idle shows cols, the main grip alone swaps to
        // subcols, both grips turn everything off, and alt hold on the main grip swaps back to
        // cols.
        d.mainobj = null;
        Collider c = New<BoxCollider>(), s = New<BoxCollider>();
        d.cols = new[] { c };
        d.subcols = new[] { s };
        Host.Step();
        Assert.True(c.enabled && !s.enabled);
        d.maingrip.BeginInteraction(Right);
        Host.Step();
        Assert.True(!c.enabled && s.enabled);
        d.subgrip.BeginInteraction(Left);
        Host.Step();
        Assert.False(c.enabled || s.enabled);
        d.subgrip.EndInteraction(Left);
        Host.Step();
        Assert.True(!c.enabled && s.enabled);
        d.maingrip.IsAltHeld = true;
        Host.Step();
        Assert.True(c.enabled && !s.enabled);
        d.maingrip.IsAltHeld = false;
        Host.Step();
        Assert.True(!c.enabled && s.enabled);
        d.maingrip.EndInteraction(Right);
        Host.Step();
        Assert.True(c.enabled && !s.enabled);
    }

    private Bugle HeldBugle()
    {
        Bugle b = Make<Bugle>();
        // The intake clip is 4410 samples at 44100 Hz, a tenth of a second.
        b.intake.clip = AudioClip.Create("intake", 4410, 1, 44100, false);
        // The mouthpiece starts 10 cm in front of the player's head, and the trigger is fully
        // pressed.
        b.mouthpos.transform.position = Player.Head.position + new Vector3(0f, 0f, 0.1f);
        b.mainobj.BeginInteraction(Right);
        Right.Input.TriggerFloat = 1f;
        return b;
    }

    [Fact]
    public void BugleBlownAtTheMouthGrantsFourPowersOnRelease()
    {
        Bugle b = HeldBugle();
        // After 3 steps the intake is playing but not yet ready. By 8 steps the bugle is ready and
        // shown.
        Host.Step(3);
        Assert.True(b.intake.isPlaying);
        Assert.False(b.ready);
        Shown(false, b.bugle.gameObject);
        Host.Step(5);
        Assert.True(b.ready);
        Shown(true, b.bugle.gameObject);
        Assert.Empty(Player.ActivatedPowers);
        // Powers are granted only when the trigger is let go: four of them, in this order. A
        // further step adds none and hides the bugle.
        Right.Input.TriggerFloat = 0f;
        Host.Step();
        Assert.Equal(new[]
        {
            (PowerupType.MuscleMeat, PowerUpIntensity.Medium, PowerUpDuration.Short),
            (PowerupType.Invincibility, PowerUpIntensity.Medium, PowerUpDuration.VeryShort),
            (PowerupType.QuadDamage, PowerUpIntensity.High, PowerUpDuration.Full),
            (PowerupType.Regen, PowerUpIntensity.Low, PowerUpDuration.VeryShort),
        }, Player.ActivatedPowers.Select(p => (p.Type, p.Intensity, p.Duration)));
        Host.Step();
        Assert.Equal(4, Player.ActivatedPowers.Count);
        Shown(false, b.bugle.gameObject);
    }

    [Fact]
    public void BugleGrantsNothingAwayFromTheHeadLetGoOrReleasedEarly()
    {
        Bugle b = HeldBugle();
        Host.Step(8);
        Assert.True(b.ready);
        // Moving the mouthpiece 5 m away cancels both ready and intaking and hides the intake.
        b.mouthpos.transform.position = new Vector3(0f, 0f, 5f);
        Host.Step();
        Assert.False(b.ready || b.intaking);
        Shown(false, b.intake.gameObject);
        b.mouthpos.transform.position = Player.Head.position;
        Host.Step(8);
        Assert.True(b.ready);
        // Letting go of the bugle cancels it the same way.
        b.mainobj.EndInteraction(Right);
        Host.Step();
        Assert.False(b.ready || b.intaking);
        Shown(false, b.intake.gameObject);
        b.mainobj.BeginInteraction(Right);
        Host.Step(2);
        Assert.True(b.intake.isPlaying);
        // The trigger stays at 1 from HeldBugle. Releasing it after only two steps stops the
        // intake and grants nothing.
        Right.Input.TriggerFloat = 0f;
        Host.Step();
        Assert.False(b.intake.isPlaying);
        Assert.Empty(Player.ActivatedPowers);
    }

    [Fact]
    public void ChangeLiveriesPicksTheMaterialFromTheBeadPosition()
    {
        ChangeLiveries c = Make<ChangeLiveries>();
        Material[] ms = { c.m1, c.m2, c.m3, c.m4 };
        // The bead goes from x 3 down to 0, so each step changes the material. x = i picks the
        // i-th of m1 to m4 on both renderers.
        for (int i = 3; i >= 0; i--)
        {
            c.bead.transform.localPosition = new Vector3(i, 0f, 0f);
            Host.Step();
            Assert.Same(ms[i], c.rend.material);
            Assert.Same(ms[i], c.rend2.material);
        }
        // A bead at x 1.2 still picks m2, the same as x 1.
        c.bead.transform.localPosition = new Vector3(1.2f, 0f, 0f);
        Host.Step();
        Assert.Same(c.m2, c.rend.material);
    }

    [Fact]
    public void AddScopeRendersTheCameraIntoATextureShownOnTheLens()
    {
        AddScope s = Make<AddScope>();
        s.reticlesizeX = 256;
        s.reticlesizeY = 128;
        // The name is added to Shader.Available before Shader.Find("scope") fills s.shad. The lens
        // material is then expected to use that shader.
        Shader.Available.Add("scope");
        s.shad = Shader.Find("scope");
        Assert.Null(s.cam.targetTexture);
        // There is no target texture before the first step. After it, the camera holds a created
        // 256 by 128 render texture, which feeds both _ReticleTex and _ZoomTex on mr1's material.
        Host.Step();
        RenderTexture rt = s.cam.targetTexture;
        Assert.True(rt.created);
        Assert.Equal(256, rt.width);
        Assert.Equal(128, rt.height);
        Material m = s.mr1.material;
        Assert.Same(s.shad, m.shader);
        Assert.Same(rt, m.GetTexture("_ReticleTex"));
        Assert.Same(rt, m.GetTexture("_ZoomTex"));
    }
}
