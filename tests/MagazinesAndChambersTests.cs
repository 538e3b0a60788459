/*
 * Exercises firearm add-on behaviours by building guns, magazines and rounds in code, driving
 * hands and controller inputs, and stepping the scene. Helpers at the top assemble a pistol, mount
 * a hopper on it, read public fields by name through reflection, and join the names of active
 * numbered indicator objects, so lamp states compare as one string. Shoot chambers a round and
 * fires it, so listeners that react to shots can be checked straight after the Fire call. Well and
 * Finder build the fuller rigs for the magazine well and rangefinder tests and leave the right
 * hand's inputs for each test to set.
 */
using System.Collections.Generic;
using FistVR;
using PrineRen;
using UnityEngine;
using Xunit;
using UObject = UnityEngine.Object;

// Tests of the magazine, chamber, feeding and rangefinder scripts.
public class MagazinesAndChambersTests : Scene
{
    /// <summary>
    /// Two distinct round classes, so a test can tell which source a chambered round came from.
    /// </summary>
    private const FireArmRoundClass A = FireArmRoundClass.FMJ30_S;
    private const FireArmRoundClass B = FireArmRoundClass._127x108;

    // A pistol with its slide behind the lock point and the given magazine in.
    private static Handgun Pistol(params FireArmRoundClass[] rounds)
    {
        Handgun gun = new GameObject("gun").AddComponent<Handgun>();
        gun.Chamber = gun.gameObject.AddComponent<FVRFireArmChamber>();
        gun.Slide = new GameObject("slide").AddComponent<HandgunSlide>();
        gun.Slide.m_slideZ_lock = 1f;
        // Loading the magazine before returning means a hopper mounted afterwards sees rounds on
        // its first step.
        gun.LoadMag(Mag(rounds));
        return gun;
    }

    // A hopper mounted on gun, with room for ten rounds.
    private static T Hopper<T>(Handgun gun) where T : MonoBehaviour
    {
        T hopper = Make<T>();
        // curClasses is replaced before mounting with a list that already holds eleven default
        // entries.
        Set(hopper, "curClasses", new List<FireArmRoundClass>(new FireArmRoundClass[11]));
        FVRFireArmAttachmentMount mount = gun.gameObject.AddComponent<FVRFireArmAttachmentMount>();
        mount.MyObject = gun;
        // The hopper's own attachment goes onto a mount whose MyObject is the gun; the capacity
        // test checks that detaching it clears the hopper's Gun.
        Get<FVRFireArmAttachment>(hopper, "AttachmentBase").AttachToMount(mount, false);
        return hopper;
    }

    private static F Get<F>(object o, string field)
    {
        // Type.GetField with only a name finds public instance or static fields; a missing name
        // returns null so GetValue throws NullReferenceException, and a wrong F throws
        // InvalidCastException.
        return (F)o.GetType().GetField(field).GetValue(o);
    }

    // The names of the active objects among o's fields prefix+from .. prefix+to.
    private static string Lit(object o, string prefix, int from, int to)
    {
        // Names are appended in index order, so ind2 and ind4 lit give "ind2ind4", and none lit
        // gives the empty string.
        string lit = "";
        for (int i = from; i <= to; i++)
            if (Get<GameObject>(o, prefix + i).activeSelf)
                lit += prefix + i;
        return lit;
    }

    private static FVRFireArmRound Round()
    {
        FVRFireArmRound round = new GameObject("round").AddComponent<FVRFireArmRound>();
        // The projectile prefab carries a BallisticProjectile, so MaxRange can read the range that
        // the rangefinders write onto the round's prefab.
        round.BallisticProjectilePrefab = new GameObject("projectile");
        round.BallisticProjectilePrefab.AddComponent<BallisticProjectile>();
        return round;
    }

    private static float MaxRange(FVRFireArmRound round)
    {
        return round.BallisticProjectilePrefab.GetComponent<BallisticProjectile>().MaxRange;
    }

    [Fact]
    public void ChamberEmptyEjectsRoundsUntilABoltIsMounted()
    {
        ChamberEmpty ce = Make<ChamberEmpty>();
        ce.ejectpos.position = new Vector3(1f, 2f, 3f);
        // Before any bolt is on BoltMount, a chambered round is thrown to ejectpos within one step
        // and col is disabled; once a bolt attachment is on the mount, a chambered round stays and
        // col comes back.
        ce.chamber.Autochamber(A);
        FVRFireArmRound round = ce.chamber.m_round;
        Host.Step();
        Assert.False(ce.chamber.IsFull);
        Assert.False(ce.col.enabled);
        Near(ce.ejectpos.position, round.transform.position);
        new GameObject("bolt").AddComponent<FVRFireArmAttachment>().AttachToMount(ce.BoltMount, false);
        ce.chamber.Autochamber(A);
        Host.Step();
        Assert.True(ce.chamber.IsFull);
        Assert.True(ce.col.enabled);
    }

    [Fact]
    public void ChangeMagPicksTheMagazineFromTheSelectorAngle()
    {
        ChangeMag cm = Make<ChangeMag>();
        cm.mags = new[] { Mag(), Mag(), Mag(), Mag() };
        // Selector angles map to magazines: 38 picks index 2, 20 keeps index 2, 75 picks index 3
        // and 1 picks index 1; these cases never choose index 0.
        cm.selector.transform.localEulerAngles = new Vector3(38f, 0f, 0f);
        Host.Step();
        Assert.Same(cm.mags[2], cm.gun.Magazine);
        cm.selector.transform.localEulerAngles = new Vector3(20f, 0f, 0f);
        Host.Step();
        Assert.Same(cm.mags[2], cm.gun.Magazine);
        cm.selector.transform.localEulerAngles = new Vector3(75f, 0f, 0f);
        Host.Step();
        Assert.Same(cm.mags[3], cm.gun.Magazine);
        cm.selector.transform.localEulerAngles = new Vector3(1f, 0f, 0f);
        Host.Step();
        Assert.Same(cm.mags[1], cm.gun.Magazine);
    }

    [Fact]
    public void Smg0818EjectPortThrowsEmptyMagazinesRightAndCoversAnEmptyWell()
    {
        SMG0818EjectPort port = Make<SMG0818EjectPort>();
        port.rightpos.position = new Vector3(0.2f, 0f, 0f);
        Host.Step();
        // With the well empty the cover sits at 90 degrees; a loaded magazine swings it to 0 and
        // points the gun's eject position at leftpos.
        Near(90f, port.coverrot.transform.localEulerAngles.x);
        FVRFireArmMagazine mag = Mag(A);
        port.gun.LoadMag(mag);
        Host.Step();
        Near(0f, port.coverrot.transform.localEulerAngles.x);
        Assert.Same(port.leftpos, port.gun.MagazineEjectPos);
        Assert.Same(mag, port.gun.Magazine);
        // Emptying the magazine makes the port unload it within one step, clear its FireArm link
        // and move it to rightpos; the cover closes again a step later.
        mag.m_numRounds = 0;
        Host.Step();
        Assert.Null(port.gun.Magazine);
        Assert.Null(mag.FireArm);
        Near(port.rightpos.position, mag.transform.position);
        Host.Step();
        Near(90f, port.coverrot.transform.localEulerAngles.x);
    }

    [Fact]
    public void AlyxBulletHopperFeedsEachPulledRoundAsItsOwnClass()
    {
        Handgun gun = Pistol(B, A);
        gun.IsSlideLockUp = true;
        AlyxBulletHopper hopper = Hopper<AlyxBulletHopper>(gun);
        Host.Step();
        // With the slide lock up, the first step moves one round into the hopper and leaves one in
        // the magazine.
        Assert.Equal(1, hopper.curNumber);
        Assert.Equal(1, gun.Magazine.m_numRounds);
        Assert.True(hopper.bullet1.activeSelf);
        // Three more steps take no second round; after six more, the magazine's remaining round,
        // class A, is chambered while the hopper still holds one.
        Host.Step(3);
        Assert.Equal(1, hopper.curNumber);
        Host.Step(6);
        Assert.Equal(0, gun.Magazine.m_numRounds);
        Assert.Equal(A, gun.Chamber.m_round.RoundClass);
        Assert.Equal(1, hopper.curNumber);
        // Feeding releases the slide lock, sets the indicator to m1, puts 0.1 in AnimS's Blend and
        // fires both the Grab and Load triggers.
        Assert.False(gun.IsSlideLockUp);
        Assert.Same(hopper.m1, hopper.indicator.material);
        Near(0.1f, hopper.AnimS.GetFloat("Blend"));
        Assert.Contains("Grab", hopper.AnimG.Triggers);
        Assert.Contains("Load", hopper.AnimG.Triggers);
        // Ejecting the chambered round lets the hopper feed its stored round, which arrives as
        // class B rather than the magazine's A, and empties the hopper.
        gun.Chamber.EjectRound(Vector3.zero, Vector3.zero, Vector3.zero, false);
        Host.Step();
        Assert.Equal(B, gun.Chamber.m_round.RoundClass);
        Assert.Equal(0, hopper.curNumber);
        Assert.False(hopper.bullet1.activeSelf);
    }

    [Fact]
    public void AlyxBulletHopper2ShowsTheMagazineCountAndChamberAndFeedsItsOwnClass()
    {
        Handgun gun = Pistol(B, A);
        AlyxBulletHopper2 hopper = Hopper<AlyxBulletHopper2>(gun);
        // The lamps stay dark on the first step and show ind2 for the two-round magazine only
        // after 30 steps; empty is shown and chamb hidden while nothing is chambered.
        Host.Step();
        Assert.Equal("", Lit(hopper, "ind", 1, 10));
        Host.Step(30);
        Assert.Equal("ind2", Lit(hopper, "ind", 1, 10));
        Assert.True(hopper.empty.activeSelf);
        Assert.False(hopper.chamb.activeSelf);
        // Locking the slide lets the hopper pull one round and chamber A from the magazine within
        // ten steps, which swaps the chamber lamps.
        gun.IsSlideLockUp = true;
        Host.Step(10);
        Assert.Equal(A, gun.Chamber.m_round.RoundClass);
        Assert.Equal(1, hopper.curNumber);
        Assert.True(hopper.chamb.activeSelf);
        Assert.False(hopper.empty.activeSelf);
        // With the magazine now empty, no lamp from ind1 to ind10 is lit after another 30 steps.
        Host.Step(30);
        Assert.Equal("", Lit(hopper, "ind", 1, 10));
    }

    [Fact]
    public void AlyxBulletHopperPullsOnlyFromALockedFreeSlideAndStopsWhenFull()
    {
        Handgun gun = Pistol(A, A, A);
        AlyxBulletHopper hopper = Hopper<AlyxBulletHopper>(gun);
        // Capacity 2 against a three-round magazine: for the first ten steps the slide is
        // unlocked, for the next ten it is locked but held, and neither takes a round.
        hopper.HopperCapacity = 2;
        hopper.full = new AudioEvent();
        Host.Step(10);
        gun.IsSlideLockUp = true;
        gun.Slide.m_hand = Left;
        Host.Step(10);
        Assert.Equal(0, hopper.curNumber);
        gun.Slide.m_hand = null;
        Host.Step(20);
        // With the slide locked and free, the hopper fills to 2 and stops, leaving 1 in the
        // magazine; the full sound must play exactly once, not on every step at capacity.
        Assert.Equal(2, hopper.curNumber);
        Assert.Equal(1, gun.Magazine.m_numRounds);
        Assert.Single(SM.Played.FindAll(p => p.ClipSet == hopper.full));
        hopper.AttachmentBase.DetachFromMount();
        // Detaching clears the hopper's Gun within a step and hides ind.
        Host.Step();
        Assert.Null(hopper.Gun);
        Assert.False(hopper.ind.activeSelf);
    }

    [Fact]
    public void MagIndicatorLightsOneLampForTheRoundCount()
    {
        MagIndicator mi = Make<MagIndicator>();
        // Each count lights one lamp: 4 lights ind4, 12 is capped to ind10, and 0 lights ind0
        // rather than nothing.
        mi.mag.m_numRounds = 4;
        Host.Step();
        Assert.Equal("ind4", Lit(mi, "ind", 0, 10));
        mi.mag.m_numRounds = 12;
        Host.Step();
        Assert.Equal("ind10", Lit(mi, "ind", 0, 10));
        mi.mag.m_numRounds = 0;
        Host.Step();
        Assert.Equal("ind0", Lit(mi, "ind", 0, 10));
    }

    [Fact]
    public void PixelShotGunMovesTheFakesInWholeStepsAndShowsTheMatchingModel()
    {
        PixelShotGun px = Make<PixelShotGun>();
        px.boltFake.transform.localPosition = new Vector3(0f, 0f, 7f);
        px.boltReal.transform.position = new Vector3(0f, 0f, 7.9f);
        px.handleReal.transform.position = new Vector3(0f, 0f, 4.2f);
        px.boltReal.transform.eulerAngles = new Vector3(0f, 30f, 0f);
        Host.Step();
        Assert.Equal("m5", Lit(px, "m", 0, 5));
        // The handle at 4.2 puts handleFake at 4, and the bolt at 2.5 later puts boltFake at 2, so
        // the fakes sit on whole units; the bolt's yaw of 30 is copied to boltcon.
        Assert.Equal(4f, px.handleFake.transform.localPosition.z);
        Near(new Vector3(0f, 30f, 0f), px.boltcon.transform.eulerAngles);
        px.boltReal.transform.position = new Vector3(0f, 0f, 2.5f);
        Host.Step();
        Assert.Equal(2f, px.boltFake.transform.localPosition.z);
        // The fake moves to 2 at once, but the shown model still reads m5 and switches to m2 one
        // step later.
        Assert.Equal("m5", Lit(px, "m", 0, 5));
        Host.Step();
        Assert.Equal("m2", Lit(px, "m", 0, 5));
    }

    [Fact]
    public void Scale16muzzleShrinksTheGunWithTheTwist()
    {
        Scale16muzzle s = Make<Scale16muzzle>();
        FVRFireArm gun = s.firearm;
        gun.transform.localScale = new Vector3(2f, 2f, 2f);
        FVRFireArmAttachmentMount mount = gun.gameObject.AddComponent<FVRFireArmAttachmentMount>();
        mount.Parent = mount.MyObject = gun;
        s.muzzledevice.AttachToMount(mount, false);
        s.muzzledevice.CatchRot = 180f;
        // CatchRot 180 scales the doubled gun to 2 × 7/12 and keeps Size Medium; 450 makes it
        // Tiny; 0 restores scale 2 and Medium.
        Host.Step();
        Near(new Vector3(1f, 1f, 1f) * (2f * 7f / 12f), gun.transform.localScale);
        Assert.Equal(FVRPhysicalObject.FVRPhysicalObjectSize.Medium, gun.Size);
        s.muzzledevice.CatchRot = 450f;
        Host.Step();
        Assert.Equal(FVRPhysicalObject.FVRPhysicalObjectSize.Tiny, gun.Size);
        s.muzzledevice.CatchRot = 0f;
        Host.Step();
        Near(new Vector3(2f, 2f, 2f), gun.transform.localScale);
        Assert.Equal(FVRPhysicalObject.FVRPhysicalObjectSize.Medium, gun.Size);
        // Taken off, it gives the gun back; put on again, it takes the gun afresh.
        s.muzzledevice.CatchRot = 450f;
        Host.Step();
        // Detaching while at 450 must put back the scale and size the gun had before.
        s.muzzledevice.DetachFromMount();
        Host.Step();
        Near(new Vector3(2f, 2f, 2f), gun.transform.localScale);
        Assert.Equal(FVRPhysicalObject.FVRPhysicalObjectSize.Medium, gun.Size);
        s.muzzledevice.CatchRot = 180f;
        s.muzzledevice.AttachToMount(mount, false);
        Host.Step(2);
        // Reattaching at 180 scales again to 2 × 7/12 within two steps.
        Near(new Vector3(1f, 1f, 1f) * (2f * 7f / 12f), gun.transform.localScale);
        s.muzzledevice.DetachFromMount();
        // A mount whose Parent is a different physical object must be handled without anything
        // being logged.
        mount.Parent = new GameObject("stock").AddComponent<FVRPhysicalObject>();
        s.muzzledevice.AttachToMount(mount, false);
        Host.Step();
        Assert.Empty(Host.Log);
    }

    [Fact]
    public void MagphysShowsThePhysicsPartOnlyOutOfAGun()
    {
        magphys mp = Make<magphys>();
        FVRFireArm gun = new GameObject("gun").AddComponent<FVRFireArm>();
        gun.LoadMag(mp.mag);
        Host.Step();
        // phys is hidden while the magazine is in a gun and shown again one step after EjectMag.
        Assert.False(mp.phys.activeSelf);
        gun.EjectMag();
        Host.Step();
        Assert.True(mp.phys.activeSelf);
    }

    private static void Shoot(FVRFireArm gun, FVRFireArmChamber chamber)
    {
        // The round is chambered just before Fire so each call has a live round; the chamber
        // passed in need not belong to gun.
        chamber.Autochamber(A);
        gun.Fire(chamber, gun.transform, true, 1f, -1f);
    }

    [Fact]
    public void UpperLauncherLaunchesTheUpperAndSeatsTheCaughtProp()
    {
        UpperLauncher ul = Make<UpperLauncher>();
        ul.uppernew = null;
        // col starts disabled and uppernew is null; the grip is held so the test can check that
        // the launcher lets go of it.
        ul.col.enabled = false;
        ul.main.LoadMag(Mag(A));
        ul.grip.BeginInteraction(Left);
        Host.Step();
        Assert.True(ul.muzzleblock.activeSelf);
        Assert.False(ul.shot);
        Shoot(ul.main, ul.chamber);
        // col is enabled by the Fire call itself, before any step.
        Assert.True(ul.col.enabled);
        Host.Step();
        // One step after the shot the launcher empties the chamber, drops the magazine, releases
        // the grip, hides upperold and spawns upper and explosion clones.
        Assert.False(ul.chamber.IsFull);
        Assert.Null(ul.main.Magazine);
        Assert.False(ul.grip.IsHeld);
        Assert.False(ul.upperold.activeSelf);
        Assert.NotNull(GameObject.Find("upper(Clone)"));
        Assert.NotNull(GameObject.Find("explosion(Clone)"));
        // A held object named uppername entering the trigger is taken from the right hand and
        // parented to shootpos within a step; 120 steps later it is destroyed and the launcher
        // resets.
        GameObject prop = new GameObject(ul.uppername);
        prop.AddComponent<FVRPhysicalObject>().BeginInteraction(Right);
        prop.transform.position = new Vector3(0f, 0.5f, 0f);
        Host.Send(ul.gameObject, "OnTriggerEnter", prop.AddComponent<BoxCollider>());
        Host.Step();
        Assert.False(Right.m_currentInteractable);
        Assert.Same(ul.shootpos, prop.transform.parent);
        Host.Step(120);
        Assert.False(prop);
        Assert.True(ul.upperold.activeSelf);
        Assert.False(ul.shot);
        Assert.False(ul.col.enabled);
    }

    [Fact]
    public void UpperLauncherArmsOnlyOnItsOwnShotWithBothPinsClosed()
    {
        UpperLauncher ul = Make<UpperLauncher>();
        ul.uppernew = null;
        FVRFireArmAttachmentMount mount = ul.main.gameObject.AddComponent<FVRFireArmAttachmentMount>();
        mount.MyObject = ul.main;
        FVRFireArmAttachment scope = new GameObject("scope").AddComponent<FVRFireArmAttachment>();
        scope.AttachToMount(mount, false);
        // This uses ul.chamber, so the other gun's shot checks that the launcher filters on the
        // firing gun, not on the chamber.
        Shoot(new GameObject("other").AddComponent<FVRFireArm>(), ul.chamber);
        // An open forepin blocks arming even for the launcher's own gun, and the scope stays on
        // its mount.
        ul.forepin.m_isLargeAperture = true;
        Shoot(ul.main, ul.chamber);
        Host.Step();
        Assert.False(ul.shot);
        Assert.False(ul.muzzleblock.activeSelf);
        Assert.True(ul.upperold.activeSelf);
        Assert.Same(mount, scope.curMount);
        ul.forepin.m_isLargeAperture = false;
        // With the pin closed the shot arms the launcher and detaches the scope from the main
        // gun's mount.
        Shoot(ul.main, ul.chamber);
        Host.Step();
        Assert.True(ul.shot);
        Assert.Null(scope.curMount);
    }

    [Fact]
    public void FakeForeGripCarriesTheRigWithTheHandThenHandsOverToTheRealGrip()
    {
        FakeForeGrip f = Make<FakeForeGrip>();
        // FJ is cleared so that grabbing must create the joint; the fake grip is moved to a known
        // spot first.
        f.FJ = null;
        Rigidbody body = f.mainGrip.gameObject.AddComponent<Rigidbody>();
        f.fakeForeGrip.transform.position = new Vector3(0f, 1f, 0.5f);
        Host.Step();
        f.fakeForeGrip.BeginInteraction(Left);
        Host.Step();
        Assert.Same(body, f.FJ.connectedBody);
        Assert.False(f.col.enabled);
        // Raising the left hand by 0.2 raises the rig by the same amount, and the held steps never
        // add a second FixedJoint.
        Left.transform.position += new Vector3(0f, 0.2f, 0f);
        Host.Step();
        Near(new Vector3(0f, 1.2f, 0.5f), f.Rig.transform.position);
        Assert.Single(f.Rig.GetComponents<FixedJoint>());
        // Grabbing the main grip moves the left hand over to realForeGrip, releases the fake,
        // destroys FJ and hides the rig.
        f.mainGrip.BeginInteraction(Right);
        Host.Step();
        Assert.Same(f.realForeGrip, Left.m_currentInteractable);
        Assert.True(f.realForeGrip.IsHeld);
        Assert.False(f.fakeForeGrip.IsHeld);
        Assert.False(f.FJ);
        Assert.False(f.Rig.gameObject.activeSelf);
        GameObject refPoint = f.refPoint;
        // Destroying the component's object is expected to take refPoint with it within two steps.
        UObject.Destroy(f.gameObject);
        Host.Step(2);
        Assert.False(refPoint);
    }

    [Fact]
    public void MuzzleFlashandEjectSmokeSpawnsEffectsForItsOwnGunOnly()
    {
        MuzzleFlashandEjectSmoke m = Make<MuzzleFlashandEjectSmoke>();
        m.muzzle.position = new Vector3(0f, 0f, 1f);
        m.eject.position = new Vector3(0.1f, 0f, 0f);
        FVRFireArmChamber chamber = m.gun.gameObject.AddComponent<FVRFireArmChamber>();
        Host.Step();
        // Both shots use a chamber on m.gun, so the first shot, from another gun, checks that the
        // filter is on the gun argument.
        Shoot(new GameObject("other").AddComponent<FVRFireArm>(), chamber);
        Assert.Null(GameObject.Find("flash(Clone)"));
        Shoot(m.gun, chamber);
        // The flash clone appears at muzzle and the smoke clone at eject during Fire, before any
        // step.
        Near(m.muzzle.position, GameObject.Find("flash(Clone)").transform.position);
        Near(m.eject.position, GameObject.Find("smoke(Clone)").transform.position);
    }

    [Fact]
    public void ShotListenersStopListeningWhenDestroyed()
    {
        MuzzleFlashandEjectSmoke m = Make<MuzzleFlashandEjectSmoke>();
        UpperLauncher ul = Make<UpperLauncher>();
        ul.uppernew = null;
        Host.Step();
        // After both listeners are destroyed and a step passes, shots from their own guns must
        // spawn nothing and leave shot false, so neither keeps reacting.
        UObject.Destroy(m.gameObject);
        UObject.Destroy(ul.gameObject);
        Host.Step();
        FVRFireArmChamber chamber = m.gun.gameObject.AddComponent<FVRFireArmChamber>();
        Shoot(m.gun, chamber);
        Shoot(ul.main, chamber);
        Assert.Null(GameObject.Find("flash(Clone)"));
        Assert.False(ul.shot);
    }

    // A RollAndLock well on a held gun, a held magazine of its type tilted 30 degrees off the
    // magazine point, and the well told the magazine is in its trigger.
    private RollAndLock Well(out FVRFireArmMagazine mag)
    {
        RollAndLock r = Make<RollAndLock>();
        // The well starts empty; lockangle 5 is the tilt below which the magazine locks, and
        // upperlimit 30 becomes the hinge's max limit.
        r.Magazine = null;
        r.hold = ScriptableObject.CreateInstance<FVRFireArmRecoilProfile>();
        r.unhold = ScriptableObject.CreateInstance<FVRFireArmRecoilProfile>();
        r.lockangle = 5f;
        r.upperlimit = 30f;
        r.colliders = new Collider[] { r.Gun.gameObject.AddComponent<BoxCollider>() };
        mag = Mag(A);
        mag.m_colliders = new Collider[] { mag.gameObject.AddComponent<BoxCollider>() };
        // A kinematic body lets the magazine be the hinge's connected body without falling.
        mag.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        mag.transform.rotation = Quaternion.Euler(30f, 0f, 0f);
        FVRFireArmReloadTriggerMag trigger = new GameObject("trigger").AddComponent<FVRFireArmReloadTriggerMag>();
        trigger.Magazine = mag;
        r.Gun.BeginInteraction(Left);
        mag.BeginInteraction(Right);
        // This first OnTriggerStay starts the roll; the tests send another to check that it is not
        // repeated.
        Host.Send(r.gameObject, "OnTriggerStay", trigger.gameObject.AddComponent<BoxCollider>());
        return r;
    }

    [Fact]
    public void RollAndLockRocksTheMagazineInLocksItAndReleasesIt()
    {
        FVRFireArmMagazine mag;
        RollAndLock r = Well(out mag);
        // A second OnTriggerStay leaves a single HingeJoint with max 30, connected to the
        // magazine, ignores collisions between well and magazine, and keeps the 30 degree tilt.
        Host.Send(r.gameObject, "OnTriggerStay", GameObject.Find("trigger").GetComponent<Collider>());
        Assert.Single(r.Gun.GetComponents<HingeJoint>());
        HingeJoint joint = r.Gun.GetComponent<HingeJoint>();
        Assert.Equal(30f, joint.limits.max);
        Assert.Same(mag.GetComponent<Rigidbody>(), joint.connectedBody);
        Assert.True(Physics.GetIgnoreCollision(r.colliders[0], mag.m_colliders[0]));
        Near(30f, Quaternion.Angle(Quaternion.identity, mag.transform.rotation));
        // At 30 degrees, above lockangle, the magazine is not loaded yet, though the gun already
        // uses the hold profile.
        Host.Step();
        Assert.Null(r.Gun.Magazine);
        Assert.Same(r.hold, r.Gun.RecoilProfile);
        // Tilted to 3 degrees, under lockangle, the magazine is loaded and the hinge max drops to
        // 0.
        mag.transform.rotation = Quaternion.Euler(3f, 0f, 0f);
        Host.Step();
        Assert.Same(mag, r.Gun.Magazine);
        Assert.Same(r.Gun, mag.FireArm);
        Assert.Equal(0f, joint.limits.max);
        // Once locked, a magazine moved away is pulled back to MagazinePoint, and MagWellCol stays
        // off.
        mag.transform.position = new Vector3(5f, 5f, 5f);
        Host.Step();
        Near(r.MagazinePoint.position, mag.transform.position);
        Assert.False(r.MagWellCol.enabled);
        // Touchpad south releases it: gun and well both drop it, the joint is destroyed and
        // collisions resume; MagWellCol comes back only later, within 13 steps here.
        Right.Input.TouchpadSouthPressed = true;
        Host.Step();
        Assert.Null(r.Gun.Magazine);
        Assert.Null(r.Magazine);
        Assert.False(joint);
        Assert.False(Physics.GetIgnoreCollision(r.colliders[0], mag.m_colliders[0]));
        Host.Step(13);
        Assert.True(r.MagWellCol.enabled);
        // Let go after the gun's own release has emptied it, the well lets the magazine go too.
        Right.Input.TouchpadSouthPressed = false;
        r = Well(out mag);
        mag.transform.rotation = Quaternion.identity;
        Host.Step();
        // The gun ejects first, so the press finds the gun already empty and must still clear the
        // well's Magazine.
        r.Gun.EjectMag();
        Right.Input.TouchpadSouthPressed = true;
        Host.Step();
        Assert.Null(r.Magazine);
    }

    [Fact]
    public void RollAndLockReleasesByAxInStreamlinedModeOrByTheLatch()
    {
        FVRFireArmMagazine mag;
        RollAndLock r = Well(out mag);
        mag.transform.rotation = Quaternion.identity;
        // In streamlined mode touchpad south must not release over two steps; AX does.
        Right.IsInStreamlinedMode = true;
        Right.Input.TouchpadSouthPressed = true;
        Host.Step(2);
        Assert.Same(mag, r.Gun.Magazine);
        Right.Input.AXButtonPressed = true;
        Host.Step();
        Assert.Null(r.Gun.Magazine);
        Right.Input.AXButtonPressed = false;
        r = Well(out mag);
        mag.transform.rotation = Quaternion.identity;
        // The latch at -20 degrees holds the magazine, and at -30 it releases it.
        r.maglatch.transform.localEulerAngles = new Vector3(-20f, 0f, 0f);
        Host.Step(2);
        Assert.Same(mag, r.Gun.Magazine);
        r.maglatch.transform.localEulerAngles = new Vector3(-30f, 0f, 0f);
        Host.Step();
        Assert.Null(r.Gun.Magazine);
    }

    // A rangefinder held in the right hand, aimed down +z at a wall whose face is 250.4 away,
    // with a live round of its own projectile in the chamber.
    private T Finder<T>(out FVRFireArmRound round) where T : MonoBehaviour
    {
        T rf = Make<T>();
        // lm set to all layers makes the raycast able to hit the wall.
        Set(rf, "lm", (LayerMask)~0);
        // A default BoxCollider is one unit deep, so centring it at 250.9 puts its near face at
        // 250.4.
        new GameObject("wall").AddComponent<BoxCollider>().transform.position = new Vector3(0f, 0f, 250.9f);
        round = Round();
        Get<FVRFireArmChamber>(rf, "chamber").SetRound(round, false);
        Get<FVRInteractiveObject>(rf, "grip").BeginInteraction(Right);
        return rf;
    }

    [Fact]
    public void RangeFinderChamberMeasuresWhileTheTriggerIsHeldAndSetsTheRoundsRange()
    {
        FVRFireArmRound round;
        RangeFinderChamber rf = Finder<RangeFinderChamber>(out round);
        Host.Step();
        // Before the trigger is pulled the display reads 999 and range 1000; at 0.6 it measures
        // 250 and range 251.4, while the round's range stays 0 until the trigger drops to 0.4 and
        // the reading is written.
        Assert.Equal("999", rf.rangedisplay.text);
        Assert.Equal(1000f, rf.range);
        Right.Input.TriggerFloat = 0.6f;
        Host.Step();
        Assert.Equal("250", rf.rangedisplay.text);
        Near(251.4f, rf.range);
        Assert.Equal(0f, MaxRange(round));
        Right.Input.TriggerFloat = 0.4f;
        Host.Step();
        Near(251.4f, MaxRange(round));
        // Two Generic sounds play over the measure-and-write cycle.
        Assert.Equal(2, SM.Played.FindAll(p => p.Type == FVRPooledAudioType.Generic).Count);
    }

    [Fact]
    public void RangeFinderChamberTriggerMeasuresWithAxOrTheTouchpad()
    {
        FVRFireArmRound round;
        RangeFinderChamberTrigger rf = Finder<RangeFinderChamberTrigger>(out round);
        Right.IsInStreamlinedMode = true;
        Right.Input.AXButtonPressed = true;
        Host.Step();
        Assert.Equal("250", rf.rangedisplay.text);
        // AX in streamlined mode gives 250.9 here, not the 251.4 that RangeFinderChamber gives for
        // the same wall.
        Near(250.9f, rf.range);
        Right.Input.AXButtonPressed = false;
        Host.Step();
        Near(250.9f, MaxRange(round));
        Right.IsInStreamlinedMode = false;
        // At z 100, pressing the touchpad down to -0.8 measures 150 but leaves the round's range
        // as it was; letting go writes 150.9.
        rf.transform.position = rf.aperture.position = new Vector3(0f, 0f, 100f);
        Right.Input.TouchpadAxes = new Vector2(0f, -0.8f);
        Host.Step();
        Assert.Equal("150", rf.rangedisplay.text);
        Near(250.9f, MaxRange(round));
        Right.Input.TouchpadAxes = new Vector2(0f, 0f);
        Host.Step();
        Near(150.9f, MaxRange(round));
        // Four GenericClose sounds play over the two measure-and-write cycles.
        Assert.Equal(4, SM.Played.FindAll(p => p.Type == FVRPooledAudioType.GenericClose).Count);
    }

    [Fact]
    public void RangeFindersCapTheReadingAndLeaveSpentRoundsAlone()
    {
        FVRFireArmRound round;
        RangeFinderChamber rf = Finder<RangeFinderChamber>(out round);
        // From z -900 the wall lies beyond the cap, so the display shows 999 and range 1000.
        rf.aperture.position = new Vector3(0f, 0f, -900f);
        Right.Input.TriggerFloat = 1f;
        Host.Step();
        Assert.Equal("999", rf.rangedisplay.text);
        Assert.Equal(1000f, rf.range);
        rf.aperture.position = new Vector3(0f, 0f, 200f);
        Host.Step();
        // From z 200 the range is 51.4, exactly 200 less than the 251.4 read from the origin.
        Near(51.4f, rf.range);
        // Turned away from the wall, nothing is hit and the display goes back to 999.
        rf.aperture.forward = new Vector3(0f, 0f, -1f);
        Host.Step();
        Assert.Equal("999", rf.rangedisplay.text);
        // A spent round in the chamber gets no range when the trigger is released, so its MaxRange
        // stays 0.
        rf.chamber.IsSpent = true;
        Right.Input.TriggerFloat = 0f;
        Host.Step();
        Assert.Equal(0f, MaxRange(round));
    }
}
