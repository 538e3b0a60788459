/*
 * Exercises the custom targets, explosives, arrows, launcher, laser pointer and portals. Each test
 * builds components with the Scene base's Make and drives them frame by frame with Host.Step or
 * with direct Host.Send messages. It then asserts on fields, transforms, spawned "(Clone)" objects
 * and the sounds recorded in SM.Played. Most components react to a changed angle, flag or parent
 * only on a later frame, so the step counts between asserts matter. Groups of tests share setup
 * helpers: Star and Built for the spinner, Charge and Fuze for the explosives, Arrow and Launcher
 * for the bow parts, and Gun and Pair for the portals.
 */
using CustomTargets;
using FistVR;
using PrineRen;
using UnityEngine;
using Xunit;

// Tests of the targets, explosives, arrows and portals.
public class TargetsAndExplosivesTests : Scene
{
    /// <summary>
    /// Builds a damage record whose blunt and total kinetic values are both blunt, striking along
    /// +z with the normal facing -z. Pushes and impulses in these tests therefore come out along z.
    /// The class defaults to Projectile; the tests pass Melee or Explosive only to show that a
    /// component ignores them.
    /// </summary>
    private static Damage Shot(float blunt, Vector3 point, Damage.DamageClass c = Damage.DamageClass.Projectile)
    {
        return new Damage { Class = c, Dam_Blunt = blunt, Dam_TotalKinetic = blunt, point = point, hitNormal = -Vector3.forward, strikeDir = Vector3.forward };
    }

    /// <summary>
    /// Wraps a scene object in an FVRObject so that components which instantiate an FVRObject's
    /// Prefab use that object as their template. Spawned copies then carry the template name plus
    /// "(Clone)".
    /// </summary>
    private static FVRObject Item(GameObject prefab)
    {
        FVRObject o = ScriptableObject.CreateInstance<FVRObject>();
        o.Prefab = prefab;
        return o;
    }

    /// <summary>
    /// Makes a standalone box collider on the given layer. Layer 9 is the one picked by the 1
    /// &lt;&lt; 9 masks in the laser, portal and grapple tests. Layer 0 boxes act as obstacles
    /// those masks pass over.
    /// </summary>
    private static BoxCollider Box(Vector3 center, Vector3 size, int layer = 0)
    {
        GameObject go = new GameObject("box");
        go.layer = layer;
        go.transform.position = center;
        BoxCollider b = go.AddComponent<BoxCollider>();
        b.size = size;
        return b;
    }

    /// <summary>
    /// Sets only the local X Euler angle and zeroes Y and Z. The tests use it to move safeties,
    /// triggers, switches, shells and sights, which the components read on their next frame.
    /// </summary>
    private static void Turn(GameObject go, float x)
    {
        go.transform.localEulerAngles = new Vector3(x, 0f, 0f);
    }

    /// <summary>
    /// Counts the transforms returned by FindObjectsOfType&lt;Transform&gt;() whose name matches
    /// exactly. Spawned copies are found by their "(Clone)" names, and zero means nothing of that
    /// name was spawned.
    /// </summary>
    private static int Count(string name)
    {
        int n = 0;
        foreach (Transform t in Object.FindObjectsOfType<Transform>())
            if (t.name == name)
                n++;
        return n;
    }

    /// <summary>
    /// Sends OnCollisionEnter straight to the target with a collision against the given collider.
    /// Sticking and landing logic therefore runs at once, without waiting for a physics step.
    /// </summary>
    private static void Hit(Component target, Collider with)
    {
        Host.Send(target.gameObject, "OnCollisionEnter", new Collision(with, Vector3.zero));
    }

    /// <summary>
    /// Creates an unmounted attachment of type T with an FVRFireArmAttachmentInterface parented
    /// under it, since mounting and the components below work through AttachmentInterface.
    /// </summary>
    private static T Attachment<T>(string name) where T : FVRFireArmAttachment
    {
        T a = new GameObject(name).AddComponent<T>();
        a.AttachmentInterface = new GameObject("iface").AddComponent<FVRFireArmAttachmentInterface>();
        a.AttachmentInterface.transform.SetParent(a.transform);
        return a;
    }

    // A spawner with a spinner prefab (hinge, body, hook with five anchors) and a plate prefab.
    private static TexasSpawn Star()
    {
        TexasSpawn s = Make<TexasSpawn>();
        // The spinner template has gravity off so it stays put while frames run. Its HingeJoint is
        // the one the spawner connects to lockrig, and its TexasHook's tars list supplies the
        // plate anchors.
        GameObject hub = new GameObject("Spinner");
        hub.AddComponent<Rigidbody>().useGravity = false;
        hub.AddComponent<HingeJoint>();
        TexasHook hook = hub.AddComponent<TexasHook>();
        // Places five anchors at x = 0 to 4, one unit up, rolled in 72° steps (0, 72, 144, 216,
        // 288). Every anchor has a distinct position and rotation, so a plate snapped to the wrong
        // one would fail the position and angle checks.
        for (int i = 0; i < 5; i++)
        {
            Transform anchor = new GameObject("anchor" + i).transform;
            anchor.SetParent(hub.transform);
            anchor.localPosition = new Vector3(i, 1f, 0f);
            anchor.localEulerAngles = new Vector3(0f, 0f, 72f * i);
            hook.tars.Add(anchor);
        }
        // The plate template's FixedJoint is what the spawner connects to the rotating body
        // rotrig.
        GameObject plate = new GameObject("Plate");
        plate.AddComponent<Rigidbody>().useGravity = false;
        plate.AddComponent<FixedJoint>();
        plate.AddComponent<TexasStarTarget>();
        s.rotate = Item(hub);
        s.tar = Item(plate);
        // Sizes the three arrays to the five anchors; the spawner fills tars, TARGs and TS.Targets
        // slot by slot once it is grabbed.
        s.tars = new Transform[5];
        s.TARGs = new GameObject[5];
        s.TS.Targets = new TexasStarTarget[5];
        // Links the star back to its spawner and puts rot under the star. The spawned spinner,
        // parented to rot, then sits inside the star's hierarchy, where GetComponentsInChildren
        // finds its hook and plates.
        s.TS.tss = s;
        s.rot.SetParent(s.TS.transform);
        return s;
    }

    /// <summary>
    /// Grabs the star and runs six frames: one for the spinner and five more in which the plates
    /// are added. The first test shows this is enough to leave a complete star.
    /// </summary>
    private TexasSpawn Built()
    {
        TexasSpawn s = Star();
        s.TS.BeginInteraction(Right);
        Host.Step(6);
        return s;
    }

    /// <summary>
    /// Builds a standalone plate with one bullet-hole prefab. Each counted hit adds one hole as a
    /// child, so childCount is the number of scoring hits.
    /// </summary>
    private static TexasStarTarget Plate()
    {
        GameObject go = new GameObject("Plate");
        go.AddComponent<Rigidbody>().useGravity = false;
        go.AddComponent<FixedJoint>();
        TexasStarTarget t = go.AddComponent<TexasStarTarget>();
        t.BulletHolePrefabs = new[] { new GameObject("Hole") };
        return t;
    }

    [Fact]
    public void TexasSpawnBuildsTheSpinnerThenOnePlatePerFrameOnceGrabbed()
    {
        TexasSpawn s = Star();
        // Without a grab, a frame passes and no spinner is built.
        Host.Step();
        Assert.Null(s.TS.Spinner);
        s.TS.BeginInteraction(Right);
        // The first frame after the grab creates the spinner under rot and joins its hinge to
        // lockrig. The counter i is already 1 while slot 1 is still empty, so the remaining plates
        // come in later frames.
        Host.Step();
        Assert.Same(s.TSRT.transform, s.TS.Spinner);
        Assert.Same(s.rot, s.TS.Spinner.parent);
        Assert.Same(s.lockrig, s.TSRT.GetComponent<HingeJoint>().connectedBody);
        Assert.Equal(1, s.i);
        Assert.Null(s.TARGs[1]);
        // After five more frames grabbed is set, and there is only one hook, so the spinner was
        // built once. Slot i then holds a plate parented to anchor i, at its position, fixed to
        // rotrig and listed in TS.Targets.
        Host.Step(5);
        Assert.True(s.grabbed);
        Assert.Single(s.TS.gameObject.GetComponentsInChildren<TexasHook>());
        for (int i = 0; i < 5; i++)
        {
            Assert.Same(s.TSRT.tars[i], s.tars[i]);
            Assert.Same(s.tars[i], s.TARGs[i].transform.parent);
            Near(s.tars[i].position, s.TARGs[i].transform.position);
            Assert.Same(s.rotrig, s.TARGs[i].GetComponent<FixedJoint>().connectedBody);
            Assert.Same(s.TARGs[i].GetComponent<TexasStarTarget>(), s.TS.Targets[i]);
        }
        Assert.Equal(5, s.TS.gameObject.GetComponentsInChildren<TexasStarTarget>().Length);
    }

    [Fact]
    public void TexasStarResetTargetFreezesTheSpinnerAndRejoinsLoosePlates()
    {
        TexasSpawn s = Built();
        TexasStarTarget broken = s.TS.Targets[2], intact = s.TS.Targets[0];
        // Keeps the intact plate's joint so the test can show that ResetTarget leaves an existing
        // joint as it is.
        FixedJoint kept = intact._fixedJoint;
        // On a spawned plate a hit of 1 is enough to break it loose; two frames later its joint is
        // gone.
        broken.Damage(Shot(1f, broken.transform.position));
        Host.Step(2);
        Assert.False(broken._fixedJoint);
        // Moves both plates off their anchors and tilts the broken one, so the reset has to
        // restore both position and rotation.
        broken.transform.position = new Vector3(9f, 9f, 9f);
        broken.transform.rotation = Quaternion.Euler(30f, 0f, 0f);
        intact.transform.position = new Vector3(-9f, 9f, 9f);
        Assert.False(s.rotrig.isKinematic);
        s.TS.ResetTarget();
        // After ResetTarget, rotrig is kinematic and each plate is back on its anchor, with
        // rotation within 0.01°. The loose plate gets a new FixedJoint to rotrig, while the intact
        // plate keeps its old joint object.
        Assert.True(s.rotrig.isKinematic);
        Near(s.tars[2].position, broken.transform.position);
        Near(0f, Quaternion.Angle(s.tars[2].rotation, broken.transform.rotation), 0.01f);
        Near(s.tars[0].position, intact.transform.position);
        Assert.Same(s.rotrig, broken._fixedJoint.connectedBody);
        Assert.Same(broken._fixedJoint, broken.GetComponent<FixedJoint>());
        Assert.Same(kept, intact._fixedJoint);
    }

    [Fact]
    public void TexasStarResetTargetResetsTheStarOnEveryProjectileHit()
    {
        TexasSpawn s = Built();
        TexasStarResetTarget r = Make<TexasStarResetTarget>();
        r.texasStar = s.TS;
        r.transform.position = new Vector3(0f, 1.7f, 34.3f);
        Transform plate = s.TS.Targets[1].transform;
        plate.position = new Vector3(5f, 5f, 5f);
        // Melee damage is ignored: the moved plate stays at (5,5,5) and no sound plays.
        r.Damage(Shot(1f, r.transform.position, Damage.DamageClass.Melee));
        Near(new Vector3(5f, 5f, 5f), plate.position);
        Assert.Empty(SM.Played);
        // A projectile hit resets the whole star, so plate 1 snaps back. ResetSound plays once
        // with a 0.14 s delay.
        r.Damage(Shot(1f, r.transform.position));
        Near(s.tars[1].position, plate.position);
        Assert.Single(SM.Played);
        Assert.Same(r.ResetSound, SM.Played[0].ClipSet);
        Near(0.14f, SM.Played[0].Delay);
        // A second hit before any frame passes still resets the plate but plays no sound. After
        // six frames a hit plays the sound again, so only the sound has a cooldown, and six frames
        // outlast it.
        plate.position = new Vector3(5f, 5f, 5f);
        r.Damage(Shot(1f, r.transform.position));
        Near(s.tars[1].position, plate.position);
        Assert.Single(SM.Played);
        Host.Step(6);
        r.Damage(Shot(1f, r.transform.position));
        Assert.Equal(2, SM.Played.Count);
    }

    [Fact]
    public void TexasStarTargetBreaksLooseAtTheThresholdAndIsPushedAFrameLater()
    {
        TexasStarTarget t = Plate();
        Rigidbody rb = t.GetComponent<Rigidbody>();
        Vector3 at = new Vector3(0.5f, 0f, 0f);
        // A 0.5 hit adds one hole and one sound delayed by 1.7/343 + 0.04 ≈ 0.045 s, and the joint
        // survives the next frame.
        t.Damage(Shot(0.5f, at));
        Assert.Equal(1, t.transform.childCount);
        Assert.Single(SM.Played);
        Near(1.7f / 343f + 0.04f, SM.Played[0].Delay);
        Host.Step();
        Assert.True(t._fixedJoint);
        // A 200 hit crosses the threshold without a second sound. The next frame removes the
        // FixedJoint while velocity is still zero, and only the frame after that applies the push.
        t.Damage(Shot(200f, at));
        Assert.Single(SM.Played);
        Host.Step();
        Assert.Null(t.GetComponent<FixedJoint>());
        Assert.Equal(Vector3.zero, rb.velocity);
        Host.Step();
        // The push gives velocity (0,0,20) along the strike direction. Force along +z at x = 0.5
        // gives a torque of 0.5 × F about -y, which is why the Y spin is negative.
        Near(new Vector3(0f, 0f, 20f), rb.velocity);
        Assert.True(rb.angularVelocity.y < 0f);
    }

    [Fact]
    public void TexasStarTargetIgnoresOtherDamageAndRedrawsItsThresholdOnReset()
    {
        TexasStarTarget t = Plate();
        // Explosive damage adds no hole and plays no sound.
        t.Damage(Shot(5f, Vector3.zero, Damage.DamageClass.Explosive));
        Assert.Equal(0, t.transform.childCount);
        Assert.Empty(SM.Played);
        // With min and max both 5, ResetTarget draws a threshold of exactly 5. Hits of 2, 2 and
        // 0.5 add three holes and total 4.5, so the joint holds. The fourth hit brings the sum to
        // 5, and the joint is gone one frame later.
        t.MinDamageRequired = t.MaxDamageRequired = 5f;
        t.ResetTarget();
        t.Damage(Shot(2f, Vector3.zero));
        t.Damage(Shot(2f, Vector3.zero));
        t.Damage(Shot(0.5f, Vector3.zero));
        Assert.Equal(3, t.transform.childCount);
        Host.Step();
        Assert.True(t._fixedJoint);
        t.Damage(Shot(0.5f, Vector3.zero));
        Host.Step();
        Assert.False(t._fixedJoint);
        // A second reset removes all bullet holes by the next frame.
        t.ResetTarget();
        Host.Step();
        Assert.Equal(0, t.transform.childCount);
    }

    [Fact]
    public void TexasSpawnH3MPEnablesTheStarOnceAHookAndFivePlatesArePresent()
    {
        TexasSpawnH3MP h = Make<TexasSpawnH3MP>();
        // With no plates or hook under it, the star stays disabled.
        Host.Step();
        Assert.False(h.TS.enabled);
        // Four plates and a hook are not enough. Adding the fifth plate enables the star on the
        // next frame, and its Targets match the child plates in GetComponentsInChildren order.
        for (int i = 0; i < 4; i++)
            new GameObject("plate").AddComponent<TexasStarTarget>().transform.SetParent(h.transform);
        new GameObject("hook").AddComponent<TexasHook>().transform.SetParent(h.transform);
        Host.Step();
        Assert.False(h.TS.enabled);
        new GameObject("plate").AddComponent<TexasStarTarget>().transform.SetParent(h.transform);
        Host.Step();
        Assert.True(h.TS.enabled);
        Assert.Equal(h.gameObject.GetComponentsInChildren<TexasStarTarget>(), h.TS.Targets);
    }

    [Fact]
    public void BallisticGelTakesTheFirstHitThenFreezesInsideItsBox()
    {
        BallisticGel g = Make<BallisticGel>();
        // With canStop set, the box from -1 to 1 is where the gel comes to rest.
        g.canStop = true;
        g.min = -Vector3.one;
        g.max = Vector3.one;
        g.thisrig.useGravity = false;
        Host.Step();
        // Two 1000 hits land in one frame, and only the first counts. It gives velocity (0,0,100),
        // one tenth of the blunt value, as in the next test where two 100 hits give 20. The
        // position ends at the box limit z = 1.
        g.Damage(Shot(1000f, Vector3.zero));
        g.Damage(Shot(1000f, Vector3.zero));
        Host.Step();
        Near(new Vector3(0f, 0f, 100f), g.thisrig.velocity);
        Near(1f, g.thisrig.transform.localPosition.z);
        // The body is still moving after three frames and kinematic after six.
        Host.Step(3);
        Assert.False(g.thisrig.isKinematic);
        Host.Step(3);
        Assert.True(g.thisrig.isKinematic);
    }

    [Fact]
    public void BallisticGelWithoutCanStopTakesEveryHitAndIgnoresOtherDamage()
    {
        BallisticGel g = Make<BallisticGel>();
        g.max = Vector3.one * 100f;
        g.min = -g.max;
        g.thisrig.useGravity = false;
        // Melee is ignored, while both projectile hits count: 2 × 100 × 0.1 = 20 along z. Without
        // canStop the body is still not kinematic after ten frames inside a ±100 box.
        g.Damage(Shot(1000f, Vector3.zero, Damage.DamageClass.Melee));
        g.Damage(Shot(100f, Vector3.zero));
        g.Damage(Shot(100f, Vector3.zero));
        Host.Step(10);
        Near(new Vector3(0f, 0f, 20f), g.thisrig.velocity);
        Assert.False(g.thisrig.isKinematic);
    }

    [Fact]
    public void BallisticGelMainKeepsGelsOnUntilShotThenFreezesTheLeavingBody()
    {
        BallisticGelMain m = Make<BallisticGelMain>();
        BallisticGel g = Make<BallisticGel>();
        m.gels.Add(g);
        // A disabled gel is switched back on by the next frame while isShot is false.
        g.enabled = false;
        Rigidbody body = m.cols.gameObject.AddComponent<Rigidbody>();
        Host.Step();
        Assert.True(g.enabled);
        // Before a shot, cols leaving the trigger does not freeze its body.
        Host.Send(m.gameObject, "OnTriggerExit", m.cols);
        Assert.False(body.isKinematic);
        // Once isShot is set, the next frame turns the gels off. After that an unrelated collider
        // leaving changes nothing, while cols leaving makes its body kinematic and disables
        // detect.
        m.isShot = true;
        Host.Step();
        Assert.False(g.enabled);
        Host.Send(m.gameObject, "OnTriggerExit", Box(Vector3.zero, Vector3.one));
        Assert.True(m.detect.enabled);
        Host.Send(m.gameObject, "OnTriggerExit", m.cols);
        Assert.True(body.isKinematic);
        Assert.False(m.detect.enabled);
    }

    /// <summary>
    /// A charge with no fuze and its own collider, which a fuze's trigger can find.
    /// </summary>
    private static M112C4 Charge()
    {
        M112C4 c = Make<M112C4>();
        c.fuze = null;
        c.gameObject.AddComponent<BoxCollider>();
        return c;
    }

    /// <summary>
    /// A fuze that starts with no charge.
    /// </summary>
    private static M114Fuze Fuze()
    {
        M114Fuze f = Make<M114Fuze>();
        f.C4 = null;
        return f;
    }

    [Fact]
    public void M112C4FollowsItsMountMarksItsStickyPartAndExplodes()
    {
        M112C4 c = Charge();
        c.mainpos.position = new Vector3(1f, 2f, 3f);
        c.exppos.position = new Vector3(0f, 4f, 0f);
        // After a frame the charge sits at mainpos. Setting fuze marks the sticky part fuzed on
        // the next frame.
        Host.Step();
        Near(c.mainpos.position, c.transform.position);
        Assert.False(c.stkobj.fuzed);
        c.fuze = new GameObject("fuze");
        Host.Step();
        Assert.True(c.stkobj.fuzed);
        Assert.Equal(0, Count("C4explosion(Clone)"));
        // With shouldIgoBoom set, the next frame destroys the charge and MainObj. It also spawns
        // one C4explosion at exppos and one C4explode object.
        c.shouldIgoBoom = true;
        Host.Step();
        Assert.False(c);
        Assert.False(c.MainObj);
        Near(c.exppos.position, GameObject.Find("C4explosion(Clone)").transform.position);
        Assert.Equal(1, Count("C4explode(Clone)"));
    }

    [Fact]
    public void M114FuzeInsertsIntoTheChargeBreaksTheGrabAndPopsItsRing()
    {
        M114Fuze f = Fuze();
        M112C4 c = Charge();
        c.mainpos.position = new Vector3(1f, 0f, 0f);
        // While the fuze is held in the left hand, aud and fakepoint stay inactive.
        f.mainphys.BeginInteraction(Left);
        Host.Step();
        Assert.False(f.aud.activeSelf);
        Assert.False(f.fakepoint.activeSelf);
        // A fuze sitting in a quickbelt slot ignores the charge's trigger; out of the slot, the
        // same trigger sets C4.
        f.mainphys.m_quickbeltSlot = new GameObject("slot").AddComponent<FVRQuickBeltSlot>();
        Host.Send(f.gameObject, "OnTriggerEnter", c.GetComponent<Collider>());
        Assert.Null(f.C4);
        f.mainphys.m_quickbeltSlot = null;
        Host.Send(f.gameObject, "OnTriggerEnter", c.GetComponent<Collider>());
        Assert.Same(c, f.C4);
        // The next frame ends the grab and disables both colliders. It pins the fuze to fakepoint
        // under the charge with gravity off, registers the fuze on the charge and turns aud on.
        Host.Step();
        Assert.False(f.mainphys.IsHeld);
        Assert.False(f.col.enabled);
        Assert.False(f.grabcol.enabled);
        Assert.Same(c.transform, f.fakepoint.transform.parent);
        Near(f.fakepoint.transform.position, f.mainobj.transform.position);
        Assert.Same(f.gameObject, c.fuze);
        Assert.False(f.mainrig.useGravity);
        Assert.True(f.aud.activeSelf);
        Assert.Equal(0, Count("ring(Clone)"));
        // Turning the safety to 60 spawns one ring and destroys clickbase within two frames.
        Turn(f.safety, 60f);
        Host.Step(2);
        Assert.Equal(1, Count("ring(Clone)"));
        Assert.False(f.clickbase);
    }

    [Fact]
    public void M114FuzeExplodesLooseOrWithItsChargeButNotFromASlot()
    {
        M114Fuze loose = Fuze();
        // A slotted fuze with its safety off and immaBlowUP set survives two frames. Taken out of
        // the slot, it blows up on the next frame, taking mainobj and spawning one FuzeExplosion.
        loose.mainphys.m_quickbeltSlot = new GameObject("slot").AddComponent<FVRQuickBeltSlot>();
        Turn(loose.safety, 60f);
        loose.immaBlowUP = true;
        Host.Step(2);
        Assert.True(loose);
        loose.mainphys.m_quickbeltSlot = null;
        Host.Step();
        Assert.False(loose);
        Assert.False(loose.mainobj);
        Assert.Equal(1, Count("FuzeExplosion(Clone)"));
        // A fuze in a charge survives while the charge exists. Destroying the charge makes the
        // fuze go off within two frames, and two FuzeExplode objects are then counted across both
        // fuzes.
        M114Fuze f = Fuze();
        M112C4 c = Charge();
        Host.Send(f.gameObject, "OnTriggerEnter", c.GetComponent<Collider>());
        Host.Step();
        Assert.True(f);
        Object.Destroy(c.gameObject);
        Host.Step(2);
        Assert.False(f);
        Assert.Equal(2, Count("FuzeExplode(Clone)"));
    }

    /// <summary>
    /// Sets the ignitor trigger's Z angle and runs one frame so the ignitor reads it.
    /// </summary>
    private static void Squeeze(M57Ignitor m, float z)
    {
        m.triggerpiece.transform.localEulerAngles = new Vector3(0f, 0f, z);
        Host.Step();
    }

    [Fact]
    public void M57IgnitorTwoSqueezesSetOffTheChargeThroughItsFuze()
    {
        M112C4 c = Charge();
        c.exppos.position = new Vector3(0f, 0f, 3f);
        M114Fuze f = Fuze();
        Collider fc = f.gameObject.AddComponent<BoxCollider>();
        M57Ignitor m = Make<M57Ignitor>();
        // The fuze enters the charge, then the ignitor's trigger, and its ring is pulled, leaving
        // it as the ignitor's only entry.
        Host.Send(f.gameObject, "OnTriggerEnter", c.GetComponent<Collider>());
        Host.Send(m.gameObject, "OnTriggerEnter", fc);
        Turn(f.safety, 60f);
        Host.Step();
        Assert.Same(f, Assert.Single(m.C4s));
        // One squeeze and release followed by three frames leaves the charge intact. A second
        // squeeze removes the charge, the fuze and MainObj, and places a single C4 explosion at
        // exppos. No FuzeExplode appears, so the fuze sets off the charge instead of exploding
        // alone.
        Squeeze(m, 30f);
        Squeeze(m, 0f);
        Host.Step(3);
        Assert.True(c);
        Squeeze(m, 30f);
        Host.Step(3);
        Assert.False(c);
        Assert.False(f);
        Assert.False(c.MainObj);
        Near(c.exppos.position, GameObject.Find("C4explosion(Clone)").transform.position);
        Assert.Equal(1, Count("C4explode(Clone)"));
        Assert.Equal(0, Count("FuzeExplode(Clone)"));
    }

    [Fact]
    public void M57IgnitorNeedsTwoSqueezesWithinASecondAndOnlyFiresPulledRings()
    {
        M114Fuze f = Fuze();
        Collider fc = f.gameObject.AddComponent<BoxCollider>();
        M57Ignitor m = Make<M57Ignitor>();
        Host.Send(m.gameObject, "OnTriggerEnter", fc);
        Turn(f.safety, 60f);
        // A squeeze to 30 counts once. Easing only to 10 does not re-arm, so the next 30 leaves
        // clickedtimes at 1.
        Squeeze(m, 30f);
        Squeeze(m, 10f);
        Squeeze(m, 30f);
        Assert.Equal(1, m.clickedtimes);
        Squeeze(m, 0f);
        // After a full release, a 55-frame wait before the next squeeze keeps the fuze from
        // firing.
        Host.Step(55);
        Squeeze(m, 30f);
        Assert.False(f.immaBlowUP);
        // With the safety back at 0 the ring counts as not pulled: squeezes leave clickedtimes at
        // 0 and the fuze unfired.
        Turn(f.safety, 0f);
        Squeeze(m, 0f);
        Squeeze(m, 30f);
        Assert.Equal(0, m.clickedtimes);
        Assert.False(f.immaBlowUP);
        // The fuze leaving the trigger removes it from C4s.
        Host.Send(m.gameObject, "OnTriggerExit", fc);
        Assert.Empty(m.C4s);
    }

    [Fact]
    public void StickyObjSticksOnceFuzedFollowsWhatItHitAndGoesWithIt()
    {
        StickyObj s = Make<StickyObj>();
        s.objs = new[] { new GameObject("part") };
        // Held and not yet fuzed: fakepoint is off, phys on and col off, and a hit does not stick.
        s.mainphys.BeginInteraction(Right);
        BoxCollider wall = Box(new Vector3(0f, 0f, 5f), Vector3.one);
        Host.Step();
        Assert.False(s.fakepoint.activeSelf);
        Assert.True(s.phys.activeSelf);
        Assert.False(s.col.enabled);
        Hit(s, wall);
        Assert.False(s.fakepoint.activeSelf);
        // Once fuzed, the next frame turns phys off, col on and grabcol off. The next hit parents
        // fakepoint to the wall.
        s.fuzed = true;
        Host.Step();
        Assert.False(s.phys.activeSelf);
        Assert.True(s.col.enabled);
        Assert.False(s.grabcol.enabled);
        Hit(s, wall);
        Assert.Same(wall.transform, s.fakepoint.transform.parent);
        // Moving the wall to x = 2 carries the object. One frame later mainobj is at fakepoint,
        // out of the hand, without gravity and with col off again.
        wall.transform.position = new Vector3(2f, 0f, 5f);
        Host.Step();
        Near(s.fakepoint.transform.position, s.mainobj.transform.position);
        Near(2f, s.mainobj.transform.position.x);
        Assert.False(s.mainphys.IsHeld);
        Assert.False(s.mainrig.useGravity);
        Assert.False(s.col.enabled);
        // Destroying the wall also destroys fakepoint, its child. Within two frames the sticky
        // object, mainobj and the part in objs are all destroyed.
        Object.Destroy(wall.gameObject);
        Host.Step(2);
        Assert.False(s);
        Assert.False(s.mainobj);
        Assert.False(s.objs[0]);
    }

    [Fact]
    public void SemtexGrenadeStickyComponentSticksAfterTheLeverAndLetsGoWhenItsPointIsLost()
    {
        SemtexGrenadeStickyComponent s = Make<SemtexGrenadeStickyComponent>();
        s.fakepoint.SetActive(false);
        s.grenade.BeginInteraction(Right);
        BoxCollider wall = Box(new Vector3(0f, 0f, 5f), Vector3.one);
        Host.Step();
        // Before the lever is released, a hit leaves fakepoint off and phys on.
        Hit(s, wall);
        Assert.False(s.fakepoint.activeSelf);
        Assert.True(s.phys.activeSelf);
        // Releasing the lever turns phys off, col on and grabcol off. Two hits in a row stick to
        // the wall, but spam plays only once.
        s.grenade.m_isLeverReleased = true;
        Host.Step();
        Assert.False(s.phys.activeSelf);
        Assert.True(s.col.enabled);
        Assert.False(s.grabcol.enabled);
        Hit(s, wall);
        Hit(s, wall);
        Assert.Single(SM.Played);
        Assert.Same(s.spam, SM.Played[0].ClipSet);
        Assert.Same(wall.transform, s.fakepoint.transform.parent);
        // The next frame pins the grenade at fakepoint, out of the hand, without gravity and not
        // distant-grabbable.
        Host.Step();
        Near(s.fakepoint.transform.position, s.grenade.transform.position);
        Assert.False(s.grenade.IsHeld);
        Assert.False(s.mainrig.useGravity);
        Assert.False(s.grenade.DistantGrabbable);
        // Losing the wall, and fakepoint with it, restores phys, gravity, grabcol and distant
        // grabbing within two frames. It also sets an end distance of 0.25 and clears activated.
        Object.Destroy(wall.gameObject);
        Host.Step(2);
        Assert.True(s.phys.activeSelf);
        Assert.True(s.mainrig.useGravity);
        Assert.True(s.grabcol.enabled);
        Assert.True(s.grenade.DistantGrabbable);
        Assert.Equal(0.25f, s.grenade.EndInteractionDistance);
        Assert.False(s.activated);
        // With mainpos under the grenade, destroying the grenade removes mainpos too, and the
        // component is gone within two frames.
        s.mainpos.SetParent(s.grenade.transform);
        Object.Destroy(s.grenade.gameObject);
        Host.Step(2);
        Assert.False(s);
    }

    [Fact]
    public void StickBombScriptOpensInStagesArmsAndSticks()
    {
        StickBombScript b = Make<StickBombScript>();
        b.fakepoint.SetActive(false);
        b.shellwag1.enabled = b.shellwag2.enabled = false;
        // Holding the clamp pulls the pin and swings clampmani to 90° after a frame; a hit does
        // not stick yet.
        b.clampgrab.BeginInteraction(Left);
        BoxCollider wall = Box(new Vector3(0f, 0f, 5f), Vector3.one);
        Host.Step();
        Assert.True(b.grenade.m_isPinPulled);
        Near(90f, b.clampmani.transform.localEulerAngles.x);
        Hit(b, wall);
        Assert.False(b.fakepoint.activeSelf);
        // Moving the fake clamp out to z = 1 takes the clamp off in one frame. clampoff plays, a
        // clamp prefab spawns at clampSpawnPos and the grab ends. CLAMPF hides, clickbase2 is
        // destroyed and both shell wags turn on.
        b.clampFake.transform.localPosition = new Vector3(0f, 0f, 1f);
        Host.Step();
        Assert.True(b.clampOff);
        Assert.Same(b.clampoff, Assert.Single(SM.Played).ClipSet);
        Near(b.clampSpawnPos.transform.position, GameObject.Find("clampPrefab(Clone)").transform.position);
        Assert.False(b.clampgrab.IsHeld);
        Assert.False(b.CLAMPF.activeSelf);
        Assert.False(b.clickbase2);
        Assert.True(b.shellwag1.enabled && b.shellwag2.enabled);
        // Both shells must reach 70 before the bomb activates. Shells at -1, or only one shell
        // open, leave it inactive.
        Turn(b.shell1, -1f);
        Turn(b.shell2, -1f);
        Host.Step();
        Assert.False(b.activated);
        Turn(b.shell1, 70f);
        Host.Step();
        Assert.False(b.activated);
        Turn(b.shell2, 70f);
        Host.Step();
        // Activation hides CoverFake, spawns one cover prefab and plays springunfold as the second
        // sound.
        Assert.True(b.activated);
        Assert.False(b.CoverFake.activeSelf);
        Assert.Equal(1, Count("coverPrefab(Clone)"));
        Assert.Same(b.springunfold, SM.Played[1].ClipSet);
        // The next hit sticks to the wall and plays glassbreak as the fourth recorded sound.
        Hit(b, wall);
        Assert.Same(b.glassbreak, SM.Played[3].ClipSet);
        Assert.Same(wall.transform, b.fakepoint.transform.parent);
        // With the fuse lit, a grab is undone on the next frame. The body sits at fakepoint
        // without gravity, is set to simple interaction, and has grabcol off.
        b.grenade.m_isFused = true;
        b.grenade.BeginInteraction(Right);
        Host.Step();
        Near(b.fakepoint.transform.position, b.mainphys.transform.position);
        Assert.False(b.mainrig.useGravity);
        Assert.True(b.mainphys.IsSimpleInteract);
        Assert.False(b.grabcol.enabled);
        Assert.False(b.grenade.IsHeld);
    }

    [Fact]
    public void StickBombScriptPinAndClampFollowTheirPartsAndALostPointDisarms()
    {
        StickBombScript b = Make<StickBombScript>();
        // With realpin and clampmove disabled, the pin stays in and the clamp stays at 0°.
        // Destroying both pulls the pin and swings the clamp to 90° within two frames.
        b.realpin.enabled = false;
        b.clampmove.enabled = false;
        Host.Step();
        Assert.False(b.grenade.m_isPinPulled);
        Near(0f, b.clampmani.transform.localEulerAngles.x);
        Object.Destroy(b.realpin);
        Object.Destroy(b.clampmove);
        Host.Step(2);
        Assert.True(b.grenade.m_isPinPulled);
        Near(90f, b.clampmani.transform.localEulerAngles.x);
        // Losing fakepoint while activated disarms the bomb and restores distant grabbing with an
        // end distance of 0.25.
        b.activated = true;
        Object.Destroy(b.fakepoint);
        Host.Step(2);
        Assert.False(b.activated);
        Assert.True(b.mainphys.DistantGrabbable);
        Assert.Equal(0.25f, b.mainphys.EndInteractionDistance);
        // As with the Semtex part, destroying the body that holds mainpos removes the script
        // within two frames.
        b.mainpos.SetParent(b.mainphys.transform);
        Object.Destroy(b.mainphys.gameObject);
        Host.Step(2);
        Assert.False(b);
    }

    [Fact]
    public void UZRGMfuzeSwapsThePlugOutAndArmsIntoTheLiveGrenade()
    {
        UZRGMfuze u = Make<UZRGMfuze>();
        // Point_Front at y = 1 is where the spawned plug is expected to sit.
        u.mount.Point_Front = new GameObject("front").transform;
        u.mount.Point_Front.position = new Vector3(0f, 1f, 0f);
        u.plug = Item(Attachment<Suppressor>("Plug").gameObject);
        u.plugname = "Plug(Clone)";
        u.fuzename = "Fuze";
        GameObject nade = new GameObject("Nade");
        nade.AddComponent<PinnedGrenade>();
        u.realnade = Item(nade);
        u.thisobj = u.gameObject.AddComponent<FVRPhysicalObject>();
        Suppressor old = Attachment<Suppressor>("Old");
        // An attachment already on the mount is destroyed on the next frame. A single Plug(Clone)
        // takes its place at Point_Front with CatchRot 360, and col is disabled.
        old.AttachToMount(u.mount, false);
        Host.Step();
        Assert.False(old);
        Suppressor plug = (Suppressor)Assert.Single(u.mount.AttachmentsList);
        Assert.Equal("Plug(Clone)", plug.name);
        Assert.Equal(360f, plug.CatchRot);
        Near(u.mount.Point_Front.position, plug.transform.position);
        Assert.False(u.col.enabled);
        // Turning the plug to 120° sets snapedplug. Back at 30°, within two frames the plug is
        // unmounted and destroyed, col returns and Host.Log stays empty. One Plug(Clone) object is
        // still counted, which is a different object from the destroyed plug.
        plug.transform.eulerAngles = new Vector3(0f, 0f, 120f);
        Host.Step();
        Assert.True(u.snapedplug);
        plug.transform.eulerAngles = new Vector3(0f, 0f, 30f);
        Host.Step(2);
        Assert.False(plug);
        Assert.Empty(u.mount.AttachmentsList);
        Assert.Empty(Host.Log);
        Assert.True(u.col.enabled);
        Assert.Equal(1, Count("Plug(Clone)"));
        // While the fuze is attached and the body is held, DisableOnAttached is shown.
        Suppressor fuze = Attachment<Suppressor>("Fuze");
        fuze.DisableOnAttached = new GameObject("cap");
        fuze.DisableOnAttached.SetActive(false);
        fuze.AttachToMount(u.mount, false);
        u.thisobj.BeginInteraction(Right);
        Host.Step();
        Assert.True(fuze.DisableOnAttached.activeSelf);
        // Reaching 359° before the 120° snap does nothing. After snaped is set, 359° replaces the
        // whole assembly in one frame with a live grenade held in the right hand, and
        // DisableOnAttached is hidden.
        fuze.transform.eulerAngles = new Vector3(0f, 0f, 359f);
        Host.Step(2);
        Assert.True(u);
        fuze.transform.eulerAngles = new Vector3(0f, 0f, 120f);
        Host.Step(2);
        Assert.True(u.snaped);
        fuze.transform.eulerAngles = new Vector3(0f, 0f, 359f);
        Host.Step();
        Assert.False(u);
        Assert.False(fuze.DisableOnAttached.activeSelf);
        PinnedGrenade live = Assert.IsType<PinnedGrenade>(Right.CurrentInteractable);
        Assert.Equal("Nade(Clone)", live.name);
        Assert.Same(Right, live.m_hand);
        Assert.True(live.IsHeld);
    }

    private static MultipleUseArrow Arrow()
    {
        // An unmounted, unheld arrow with a gravity-free root body, its rope point on itself and a
        // Blast object to spawn on destruction; Count("Blast(Clone)") reveals detonation.
        MultipleUseArrow a = Make<MultipleUseArrow>();
        a.m_hand = null;
        a.m_quickbeltSlot = null;
        a.curMount = null;
        a.RootRigidbody = a.gameObject.AddComponent<Rigidbody>();
        a.RootRigidbody.useGravity = false;
        a.RopePoint = a.transform;
        a.SpawnOnDestruction = new[] { new GameObject("Blast") };
        return a;
    }

    [Fact]
    public void HEseakerDetonatesTheArrowOnAnAgentBody()
    {
        MultipleUseArrow a = Arrow();
        HEseaker s = new GameObject("seeker").AddComponent<HEseaker>();
        s.arrow = a;
        // A default-layer collider leaves the arrow intact. An AgentBody collider destroys it, and
        // sending that collider twice still yields a single Blast clone.
        Host.Send(s.gameObject, "OnTriggerEnter", Box(Vector3.zero, Vector3.one));
        Host.Step();
        Assert.True(a);
        Collider body = Box(Vector3.zero, Vector3.one, LayerMask.NameToLayer("AgentBody"));
        Host.Send(s.gameObject, "OnTriggerEnter", body);
        Host.Send(s.gameObject, "OnTriggerEnter", body);
        Host.Step();
        Assert.False(a);
        Assert.Equal(1, Count("Blast(Clone)"));
    }

    [Fact]
    public void MultipleUseArrowHeArmsAbove45AndExplodesBelow40()
    {
        MultipleUseArrow a = Arrow();
        // With the sight at 0, tlight stays off and a speed of 50 does not arm HE.
        Turn(a.laddersight, 0f);
        Host.Step();
        Assert.False(a.tlight.activeSelf);
        a.RootRigidbody.velocity = Vector3.forward * 50f;
        Host.Step();
        Assert.False(a.isHEact);
        // At 45°, two frames light tlight, hide knots and arm HE. A speed of 42 then keeps the
        // arrow intact, while 30 detonates it with one Blast.
        Turn(a.laddersight, 45f);
        Host.Step(2);
        Assert.True(a.tlight.activeSelf);
        Assert.False(a.knots.activeSelf);
        Assert.True(a.isHEact);
        a.RootRigidbody.velocity = Vector3.forward * 42f;
        Host.Step();
        Assert.True(a);
        a.RootRigidbody.velocity = Vector3.forward * 30f;
        Host.Step();
        Assert.False(a);
        Assert.Equal(1, Count("Blast(Clone)"));
    }

    [Fact]
    public void MultipleUseArrowGrappleLaysRopeAroundObstaclesAndAnchorsOnLanding()
    {
        MultipleUseArrow a = Arrow();
        a.RopeLengthPrefab.AddComponent<FVRHandGrabPoint>();
        a.LM_Grapple = 1 << 9;
        // A floor whose top is at y = 0 and a thin wall spanning x 1.9 to 2.1 and y 0 to 4, both
        // on layer 9.
        Box(new Vector3(0f, -0.5f, 0f), new Vector3(100f, 1f, 100f), 9);
        Box(new Vector3(2f, 2f, 0f), new Vector3(0.2f, 4f, 2f), 9);
        a.transform.position = new Vector3(0f, 5f, 0f);
        // The sight set to 90 reads back a hair off, as in the engine.
        Turn(a.laddersight, 89.9f);
        CBLauncher l = Launcher();
        l.SS.m_slungObject = a;
        a.AttachToMount(l.mount, false);
        // Three frames on the launcher show knots, a free rope and a fake rope scaled to 5, the
        // drop from the arrow's y = 5 to the floor top, with the rope point still at zero.
        Host.Step(3);
        Assert.True(a.knots.activeSelf);
        Assert.True(a.IsRopeFree);
        Assert.True(a.FakeRopeLength.activeSelf);
        Near(5f, a.FakeRopeLength.transform.localScale.z);
        Near(Vector3.zero, a.currentRopePoint);
        // A draw with no power: the launch pushes nothing, and the flight is given below.
        l.isPulled = true;
        Host.Step();
        l.SS.m_slungObject = null;
        a.transform.position = new Vector3(4f, 5f, 0f);
        a.RootRigidbody.velocity = new Vector3(30f, 0f, 0f);
        // Released and flying along +x from x = 4, the arrow is marked thrown after a frame. It
        // lays one rope length and moves the rope point to x ≈ 2.125, just past the wall's far
        // face at 2.1, hiding the fake rope.
        Host.Step();
        Assert.True(a.m_hasBeenThrown);
        Assert.Single(a.m_ropeLengths);
        Near(2.125f, a.currentRopePoint.x);
        Assert.False(a.FakeRopeLength.activeSelf);
        // Another frame adds no length and shows the fake rope again.
        Host.Step();
        Assert.Single(a.m_ropeLengths);
        Assert.True(a.FakeRopeLength.activeSelf);
        // A hit on a layer-0 box does not land the arrow. A layer-9 hit lands it, makes the body
        // kinematic, adds a second length and links the two grab points base to end.
        Hit(a, Box(new Vector3(0f, 9f, 0f), Vector3.one));
        Assert.False(a.m_hasLanded);
        Hit(a, Box(new Vector3(8f, 9f, 0f), Vector3.one, 9));
        Assert.True(a.m_hasLanded);
        Assert.True(a.RootRigidbody.isKinematic);
        Assert.Equal(2, a.m_ropeLengths.Count);
        FVRHandGrabPoint g0 = a.m_ropeLengths[0].GetComponent<FVRHandGrabPoint>(), g1 = a.m_ropeLengths[1].GetComponent<FVRHandGrabPoint>();
        Assert.Same(g1, g0.ConnectedGrabPoint_Base);
        Assert.Same(g0, g1.ConnectedGrabPoint_End);
        // Grabbing the landed arrow destroys every rope length and frees the body.
        a.BeginInteraction(Right);
        Host.Step();
        Assert.Empty(a.m_ropeLengths);
        Assert.False(g0);
        Assert.False(a.RootRigidbody.isKinematic);
    }

    private static CBLauncher Launcher()
    {
        // A launcher with no arrow, speed 10 and a hover object on its mount, with the sliding
        // piece resting at fore, z = 0.25.
        CBLauncher l = Make<CBLauncher>();
        l.arrow = null;
        l.speed = 10f;
        l.mount.EnableOnHover = new GameObject("hover");
        l.fore.localPosition = new Vector3(0f, 0f, 0.25f);
        l.slidingpiece.transform.localPosition = l.fore.localPosition;
        return l;
    }

    [Fact]
    public void CBLauncherDrawsReleasesAndLaunchesTheMountedArrow()
    {
        CBLauncher l = Launcher();
        MultipleUseArrow a = Arrow();
        // Using the interface object as the sight lets the launcher's angle settings be read back.
        a.laddersight = a.AttachmentInterface.gameObject;
        Rigidbody rb = a.RootRigidbody;
        l.foretip.position = new Vector3(0f, 0f, 1f);
        l.SS.m_slungObject = a;
        a.AttachToMount(l.mount, false);
        Host.Step();
        // A single switch press, to 60 and back to 0, selects the HE tip.
        Turn(l.typeSwitch, 60f);
        Host.Step();
        Turn(l.typeSwitch, 0f);
        Host.Step();
        Assert.True(l.he.activeSelf);
        // When the right hand takes main, the left hand's grip is dropped and the hand is given
        // the sliding piece.
        FVRInteractiveObject grip = new GameObject("grip").AddComponent<FVRInteractiveObject>();
        grip.BeginInteraction(Left);
        l.main.BeginInteraction(Right);
        Host.Step();
        Assert.Same(l.slidingpiece, Left.CurrentInteractable);
        Assert.Same(Left, l.slidingpiece.m_hand);
        Assert.False(grip.IsHeld);
        Assert.False(l.isPulled);
        // Drawing the slide from 0.25 to 0.1 sets isPulled and a power of 5000 × 0.155 / 0.255 ≈
        // 3039, with no sound yet.
        l.slidingpiece.transform.localPosition = new Vector3(0f, 0f, 0.1f);
        Host.Step();
        Assert.True(l.isPulled);
        Near(5000f * 0.155f / 0.255f, l.power, 0.5f);
        Assert.Empty(SM.Played);
        // On release the slide returns to 0.25 and one sound of type 10 plays. The arrow is
        // unmounted and the hover object hidden. Pulled and transferred control are cleared, and
        // grip rotation interpolation is on.
        l.slidingpiece.EndInteraction(Left);
        Host.Step();
        Near(0.25f, l.slidingpiece.transform.localPosition.z);
        Assert.Equal((FVRPooledAudioType)10, Assert.Single(SM.Played).Type);
        Assert.Empty(l.mount.AttachmentsList);
        Assert.Null(a.curMount);
        Assert.False(l.mount.EnableOnHover.activeSelf);
        Assert.False(l.isPulled || l.transferedcontrol);
        Assert.True(l.main.UseGripRotInterp);
        // The game's sling lets the launched arrow go.
        l.SS.m_slungObject = null;
        Host.Step();
        // Once out of the sling the arrow flies at 3039 × 0.02 ≈ 60.8 along z and is armed as HE;
        // slowing to 30 detonates it.
        Near(new Vector3(0f, 0f, 5000f * 0.155f / 0.255f * 0.02f), rb.velocity, 0.05f);
        Assert.True(a.isHEact);
        rb.velocity = Vector3.forward * 30f;
        Host.Step();
        Assert.False(a);
        Assert.Equal(1, Count("Blast(Clone)"));
    }

    [Fact]
    public void CBLauncherCyclesItsThreeTipsAndSwitchesTheStabiliser()
    {
        CBLauncher l = Launcher();
        MultipleUseArrow a = Arrow();
        a.laddersight = a.AttachmentInterface.gameObject;
        l.SS.m_slungObject = a;
        // With an arrow slung, two frames give type 1, the normal tip, isInSlung and a
        // MoveIntensity of 0.5.
        Host.Step(2);
        Assert.Equal(1f, l.typenumber);
        Assert.True(l.normal.activeSelf && !l.he.activeSelf && !l.grapple.activeSelf);
        Assert.True(a.isInSlung);
        Assert.Equal(0.5f, l.main.MoveIntensity);
        float[] angles = { 45f, 90f, 0f };
        GameObject[] tips = { l.he, l.grapple, l.normal };
        // Each press advances HE, then grapple, then normal. The sight goes to 45, 90 and then 0,
        // and knots show only for grapple.
        for (int i = 0; i < 3; i++)
        {
            Turn(l.typeSwitch, 60f);
            Host.Step(3);
            Turn(l.typeSwitch, 0f);
            Host.Step();
            Assert.True(tips[i].activeSelf);
            Near(angles[i], a.laddersight.transform.localEulerAngles.x);
            Assert.Equal(i == 1, a.knots.activeSelf);
        }
        // Three presses wrap back to type 1. The stabiliser switch at 60 sets MoveIntensity 0.1
        // and RotIntensity 0.05.
        Assert.Equal(1f, l.typenumber);
        Assert.False(l.grapple.activeSelf);
        Turn(l.switchstable, 60f);
        Host.Step();
        Assert.Equal(0.1f, l.main.MoveIntensity);
        Assert.Equal(0.05f, l.main.RotIntensity);
    }

    [Fact]
    public void BowForwardAimsTheSlungObjectAtTheMuzzleWithoutRoll()
    {
        BowForward b = Make<BowForward>();
        FVRPhysicalObject o = new GameObject("bolt").AddComponent<FVRPhysicalObject>();
        // The bolt is rolled 30° while its forward stays +z, and while unslung it is left as it
        // is.
        o.transform.rotation = Quaternion.Euler(0f, 0f, 30f);
        b.muzzle.position = new Vector3(0f, 1f, 1f);
        Host.Step();
        Near(Vector3.forward, o.transform.forward);
        // Once slung, the next frame points it from the origin at the muzzle (0,1,1) with its
        // right axis level, removing the roll.
        b.SS.m_slungObject = o;
        Host.Step();
        Near(new Vector3(0f, 1f, 1f).normalized, o.transform.forward);
        Near(0f, o.transform.right.y);
    }

    [Fact]
    public void IRlaserpointPutsTheDotOnTheMaskedSurfaceAndGoes()
    {
        IRlaserpoint p = Make<IRlaserpoint>();
        p.lm = 1 << 9;
        p.transform.position = new Vector3(0f, 1f, 0f);
        // The layer-0 box at z = 5 is passed over. The dot lands on the layer-9 box's near face at
        // z = 10 (centre 10.5, depth 1), and the pointer is destroyed by the same frame.
        Box(new Vector3(0f, 1f, 5f), new Vector3(4f, 4f, 1f));
        Box(new Vector3(0f, 1f, 10.5f), new Vector3(4f, 4f, 1f), 9);
        Host.Step();
        Assert.False(p);
        Near(new Vector3(0f, 1f, 10f), GameObject.Find("IRpoint(Clone)").transform.position);
    }

    [Fact]
    public void IRlaserpointSpawnsNoDotBeyond5000FromTheHeadOrWhenTheRayHitsNothing()
    {
        // p masks layer 9, but its only target's face is at z = 6000, beyond 5000; q keeps its
        // default mask. Neither spawns a dot, and both are gone after one frame.
        IRlaserpoint p = Make<IRlaserpoint>(), q = Make<IRlaserpoint>();
        p.lm = 1 << 9;
        Box(new Vector3(0f, 0f, 6000.5f), new Vector3(4f, 4f, 1f), 9);
        Host.Step();
        Assert.False(p || q);
        Assert.Equal(0, Count("IRpoint(Clone)"));
    }

    private static PortalGun Gun()
    {
        // A gun masking layer 9, its aperture at y = 1 facing a 10 × 10 wall whose near face is at
        // z = 10.
        PortalGun g = Make<PortalGun>();
        g.lm = 1 << 9;
        g.aperture.position = new Vector3(0f, 1f, 0f);
        Box(new Vector3(0f, 1f, 10.5f), new Vector3(10f, 10f, 1f), 9);
        return g;
    }

    [Fact]
    public void PortalGunShootsYellowAndBluePortalsAndClearsThem()
    {
        PortalGun g = Gun();
        // A portal parented under the gun is unparented on the first frame. Both portals and the
        // yellow indicator are off, and none is on.
        g.yellowPortal.transform.SetParent(g.transform);
        Host.Step();
        Assert.Null(g.yellowPortal.transform.parent);
        Assert.False(g.yellowPortal.activeSelf || g.bluePortal.activeSelf || g.yellow.activeSelf);
        Assert.True(g.none.activeSelf);
        // The yellow trigger at 60 puts the yellow portal on the wall at (0,1,10), facing back
        // along -z, and plays shoot.
        Turn(g.yellowTrigger, 60f);
        Host.Step(2);
        Assert.True(g.yellowPortal.activeSelf && g.yellow.activeSelf && !g.none.activeSelf);
        Near(new Vector3(0f, 1f, 10f), g.yellowPortal.transform.position);
        Near(-Vector3.forward, g.yellowPortal.transform.forward);
        Assert.Same(g.shoot, Assert.Single(SM.Played).ClipSet);
        Turn(g.yellowTrigger, 0f);
        Host.Step();
        // Blue fired from aperture x = 2 lands at (2,1,10), and the indicator moves from yellow to
        // blue.
        g.aperture.position = new Vector3(2f, 1f, 0f);
        Turn(g.blueTrigger, 60f);
        Host.Step();
        Assert.True(g.bluePortal.activeSelf && g.blue.activeSelf && !g.yellow.activeSelf);
        Near(new Vector3(2f, 1f, 10f), g.bluePortal.transform.position);
        Turn(g.blueTrigger, 0f);
        Host.Step();
        // The clear trigger hides both portals and shows none. It parks the blue portal at the
        // gun's position and plays clear as the third sound.
        g.transform.position = new Vector3(0f, 1f, 3f);
        Turn(g.triggerClear, 60f);
        Host.Step();
        Assert.False(g.yellowPortal.activeSelf || g.bluePortal.activeSelf || g.blue.activeSelf);
        Assert.True(g.none.activeSelf);
        Near(g.transform.position, g.bluePortal.transform.position);
        Assert.Same(g.clear, SM.Played[2].ClipSet);
    }

    [Fact]
    public void PortalGunKeepsTheMarkerNearThePortalHeightAimsCamerasAndTakesPortalsAlong()
    {
        PortalGun g = Gun();
        g.bluePortal.transform.position = new Vector3(100f, 0f, 0f);
        g.yellowPortal.transform.position = new Vector3(5f, 1f, 0f);
        g.yellowPortalCamRef.transform.position = g.yellowPortalCam.transform.position = new Vector3(3f, 1.7f, 0f);
        // After one frame the marker's y lies between 0.01 and 0.99, and the yellow camera
        // reference faces -x.
        Host.Step();
        Assert.InRange(g.playerball.transform.position.y, 0.01f, 0.99f);
        Near(-Vector3.right, g.yellowPortalCamRef.transform.forward);
        // Sixty frames bring the marker to (0,1,0) and turn the yellow camera to -x as well.
        Host.Step(60);
        Near(new Vector3(0f, 1f, 0f), g.playerball.transform.position, 0.01f);
        Near(-Vector3.right, g.yellowPortalCam.transform.forward);
        // With the yellow portal at y = -5 the marker goes to (0,-0.3,0) in one frame. At y = 3 it
        // goes to the player's head.
        g.yellowPortal.transform.position = new Vector3(5f, -5f, 0f);
        Host.Step();
        Near(new Vector3(0f, -0.3f, 0f), g.playerball.transform.position);
        g.yellowPortal.transform.position = new Vector3(5f, 3f, 0f);
        Host.Step();
        Near(Player.Head.position, g.playerball.transform.position);
        // Destroying the gun destroys both portals within two frames.
        Object.Destroy(g.gameObject);
        Host.Step(2);
        Assert.False(g.yellowPortal);
        Assert.False(g.bluePortal);
    }

    private static PortalGun Pair(out Portals y, out Portals b)
    {
        // A disabled gun whose two portals carry cross-linked Portals components sharing one
        // splode template. The blue out point is at (10,0,0) facing +x, and the object exit is at
        // (10,1,0).
        PortalGun g = Make<PortalGun>();
        g.enabled = false;
        y = g.yellowPortal.AddComponent<Portals>();
        b = g.bluePortal.AddComponent<Portals>();
        y.pGun = b.pGun = g;
        y.otherPotral = b.gameObject;
        b.otherPotral = y.gameObject;
        b.isYellowPortal = false;
        y.splode = b.splode = new GameObject("splode");
        y.face = new GameObject("yface");
        b.face = new GameObject("bface");
        g.bluePortal.transform.eulerAngles = new Vector3(10f, 90f, 0f);
        g.bluePortalOut.transform.position = new Vector3(10f, 0f, 0f);
        g.bluePortalOut.transform.eulerAngles = new Vector3(0f, 90f, 0f);
        g.bluePortalObjOut.transform.position = new Vector3(10f, 1f, 0f);
        return g;
    }

    [Fact]
    public void PortalsSendThePlayerAndLooseItemsToTheOtherEnd()
    {
        PortalGun g = Pair(out Portals y, out Portals b);
        // The player marker entering yellow moves the movement rig to blue's out point with yaw 90
        // and velocity (15,0,0). A splode clone appears under the out point.
        Collider ball = g.playerball.AddComponent<SphereCollider>();
        Host.Step();
        Assert.True(y.face.activeSelf && b.face.activeSelf);
        Host.Send(y.gameObject, "OnTriggerEnter", ball);
        FVRMovementManager rig = GM.CurrentMovementManager;
        Near(new Vector3(10f, 0f, 0f), rig.transform.position);
        Near(new Vector3(0f, 90f, 0f), rig.transform.eulerAngles);
        Near(new Vector3(15f, 0f, 0f), rig.Velocity);
        Assert.Equal("splode(Clone)", g.bluePortalOut.transform.GetChild(0).name);
        // A loose item entering yellow arrives at the object exit with zero velocity, and another
        // splode is spawned.
        FVRPhysicalObject item = new GameObject("item").AddComponent<FVRPhysicalObject>();
        Rigidbody rb = item.gameObject.AddComponent<Rigidbody>();
        rb.velocity = Vector3.down * 3f;
        Host.Send(y.gameObject, "OnTriggerEnter", item.gameObject.AddComponent<BoxCollider>());
        Near(new Vector3(10f, 1f, 0f), item.transform.position);
        Assert.Equal(Vector3.zero, rb.velocity);
        Assert.True(Count("splode(Clone)") > 1);
    }

    [Fact]
    public void PortalsSkipSlottedItemsNeedBothEndsAndSwitchOffWhenTheyOverlap()
    {
        PortalGun g = Pair(out Portals y, out Portals b);
        // An item in a quickbelt slot is not moved. A bare rigidbody with no FVRPhysicalObject is
        // still sent to (10,1,0), with one splode.
        FVRPhysicalObject worn = new GameObject("worn").AddComponent<FVRPhysicalObject>();
        worn.gameObject.AddComponent<Rigidbody>();
        worn.m_quickbeltSlot = new GameObject("slot").AddComponent<FVRQuickBeltSlot>();
        Host.Send(y.gameObject, "OnTriggerEnter", worn.gameObject.AddComponent<BoxCollider>());
        Near(Vector3.zero, worn.transform.position);
        Rigidbody crate = new GameObject("crate").AddComponent<Rigidbody>();
        Host.Send(y.gameObject, "OnTriggerEnter", crate.gameObject.AddComponent<BoxCollider>());
        Near(new Vector3(10f, 1f, 0f), crate.transform.position);
        Assert.Equal(1, Count("splode(Clone)"));
        // The blue portal entering yellow switches yellow off. After a frame blue hides its face
        // and no longer sends the crate.
        Host.Send(y.gameObject, "OnTriggerEnter", b.gameObject.AddComponent<BoxCollider>());
        Assert.False(y.gameObject.activeSelf);
        Host.Step();
        Assert.False(b.face.activeSelf);
        crate.transform.position = Vector3.zero;
        Host.Send(b.gameObject, "OnTriggerEnter", crate.GetComponent<Collider>());
        Near(Vector3.zero, crate.transform.position);
    }
}
