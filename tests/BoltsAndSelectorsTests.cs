/*
 * Checks the bolt, selector and attachment scripts. Each script is built with Make, then the test
 * moves bolts, hands and levers by hand, steps the host frame by frame and asserts on the values
 * the script writes back. Bolts and their points all sit on the local z axis with the lock point
 * at -0.1, so moving a bolt to -0.12 takes it behind the lock and 0 returns it forward. Tests tell
 * the script's own shots from those of a second gun made for the purpose. Make, Near and the hands
 * Right and Left come from the Scene base class.
 */
using FistVR;
using PrineRen;
using UnityEngine;
using Xunit;

// Tests of the bolt, selector and shot-event scripts on the game stand-in.
public class BoltsAndSelectorsTests : Scene
{
    /// <summary>
    /// Places a new named object on the local z axis; every point and bolt here is laid out along z
    /// alone.
    /// </summary>
    private static Transform Pt(float z, string name = "point")
    {
        Transform t = new GameObject(name).transform;
        Z(t, z);
        return t;
    }

    /// <summary>
    /// Overwrites the whole local position, so any x or y offset goes back to zero.
    /// </summary>
    private static void Z(Component c, float z)
    {
        c.transform.localPosition = new Vector3(0f, 0f, z);
    }

    /// <summary>
    /// Each call gives a distinct profile, which lets Assert.Same tell norecoil from hasrecoil.
    /// </summary>
    private static FVRFireArmRecoilProfile Profile()
    {
        return ScriptableObject.CreateInstance<FVRFireArmRecoilProfile>();
    }

    // A closed bolt with its points: rear -0.15 < lock -0.1 < safety lock -0.05 < forward 0.
    private static ClosedBolt Bolt()
    {
        // The bolt itself starts at the forward point, 0, so it stays closed until a test moves it
        // with Z.
        ClosedBolt b = Pt(0f, "bolt").gameObject.AddComponent<ClosedBolt>();
        b.Point_Bolt_Rear = Pt(-0.15f);
        b.Point_Bolt_LockPoint = Pt(-0.1f);
        b.Point_Bolt_SafetyLock = Pt(-0.05f);
        b.Point_Bolt_Forward = Pt(0f);
        return b;
    }

    // Fires a live round through the game stand-in, which raises ShotFiredEvent.
    private static void Fire(FVRFireArm gun)
    {
        FVRFireArmChamber c = new GameObject("chamber").AddComponent<FVRFireArmChamber>();
        c.Autochamber(FireArmRoundClass.FMJ30_S);
        Assert.True(gun.Fire(c, gun.transform, false, 1f, -1f));
    }

    private void Pull(FVRInteractiveObject gun, float trigger)
    {
        // Grabs only when the gun is not held yet, so a second Pull, such as a release with 0,
        // changes just the trigger value; two frames then run before the caller checks.
        if (!gun.IsHeld)
            gun.BeginInteraction(Right);
        Right.Input.TriggerFloat = trigger;
        Host.Step(2);
    }

    private static void Speeds(ClosedBolt b, float fwd, float rear, float spring)
    {
        // One array comparison prints all three values on failure; the open-bolt overload reads
        // the same three values under other field names.
        Assert.Equal(new[] { fwd, rear, spring }, new[] { b.Speed_Forward, b.Speed_Rearward, b.SpringStiffness });
    }

    private static void Speeds(OpenBoltReceiverBolt b, float fwd, float rear, float spring)
    {
        Assert.Equal(new[] { fwd, rear, spring }, new[] { b.BoltSpeed_Forward, b.BoltSpeed_Rearward, b.BoltSpringStiffness });
    }

    private static void Rot(float x, float y, float z, Component c)
    {
        // Compares by angle, so Euler triples that name the same rotation, such as -30 and 330,
        // both pass within 0.01 degrees.
        Assert.InRange(Quaternion.Angle(Quaternion.Euler(x, y, z), c.transform.localRotation), 0f, 0.01f);
    }

    // An attachment on m, its interface a child with a collider.
    private static FVRFireArmAttachment Att(FVRFireArmAttachmentMount m)
    {
        FVRFireArmAttachment a = new GameObject("att").AddComponent<FVRFireArmAttachment>();
        // The interface and its collider sit on a child that is parented before AttachToMount
        // runs; Col reads that collider's enabled flag.
        Collider col = new GameObject("interface").AddComponent<Collider>();
        col.transform.SetParent(a.transform);
        a.AttachmentInterface = col.gameObject.AddComponent<FVRFireArmAttachmentInterface>();
        a.AttachToMount(m, false);
        return a;
    }

    private static bool Col(FVRFireArmAttachment a)
    {
        return a.AttachmentInterface.GetComponent<Collider>().enabled;
    }

    private An94Burst An94()
    {
        An94Burst s = Make<An94Burst>();
        s.An94.Bolt = Bolt();
        s.norecoil = Profile();
        s.hasrecoil = Profile();
        // Level with the bolt's own lock point, so -0.12 lies behind both.
        Z(s.fakeLockPoint, -0.1f);
        return s;
    }

    [Fact]
    public void An94BurstRecoilsFromTheFirstShotAndSlowsTheBoltFromTheSecond()
    {
        An94Burst s = An94();
        ClosedBoltWeapon g = s.An94;
        // Pulling alone selects the no-recoil profile and the fast set 5.5, -7.5, 500.
        Pull(g, 1f);
        Assert.Same(s.norecoil, g.RecoilProfile);
        Speeds(g.Bolt, 5.5f, -7.5f, 500f);
        Fire(g);
        Host.Step();
        Assert.Same(s.hasrecoil, g.RecoilProfile);
        // A second shot while the bolt is still at 0 keeps the fast set.
        Fire(g);
        Host.Step();
        Speeds(g.Bolt, 5.5f, -7.5f, 500f);
        // The bolt goes behind the fake lock point and back to 0; only the shot after that cycle
        // gives the slow set 1.5, -2, 50, and releasing the trigger restores everything.
        Z(g.Bolt, -0.12f);
        Host.Step();
        Z(g.Bolt, 0f);
        Fire(g);
        Host.Step();
        Speeds(g.Bolt, 1.5f, -2f, 50f);
        Pull(g, 0f);
        Host.Step();
        Assert.Same(s.norecoil, g.RecoilProfile);
        Speeds(g.Bolt, 5.5f, -7.5f, 500f);
    }

    [Fact]
    public void An94BurstCountsOnlyItsOwnShotsAndStopsListeningWhenDestroyed()
    {
        An94Burst s = An94();
        ClosedBoltWeapon other = Make<ClosedBoltWeapon>();
        Pull(s.An94, 1f);
        // A shot from another gun must not switch this gun to the recoil profile.
        Fire(other);
        Host.Step();
        Assert.Same(s.norecoil, s.An94.RecoilProfile);
        // Once the script is destroyed, its gun's shot must leave one false and put nothing in
        // Host.Log.
        Object.Destroy(s);
        Host.Step();
        Fire(s.An94);
        Assert.False(s.one);
        Assert.Empty(Host.Log);
    }

    [Fact]
    public void An94BurstShowsTheDummyRoundWhileTheBoltFeeds()
    {
        An94Burst s = An94();
        ClosedBoltWeapon g = s.An94;
        FVRFireArmMagazine mag = Make<FVRFireArmMagazine>();
        mag.m_numRounds = 5;
        g.LoadMag(mag);
        s.fakebullet.SetActive(false);
        // One bolt cycle, back to -0.12 and forward again; shown holds the expected flag at the
        // same index, so -0.07 shows the round on the way back and hides it on the way forward.
        float[] zs = { -0.02f, -0.07f, -0.12f, -0.07f, -0.02f };
        bool[] shown = { true, true, true, false, true };
        for (int i = 0; i < zs.Length; i++)
        {
            Z(g.Bolt, zs[i]);
            Host.Step();
            Assert.Equal(shown[i], s.fakebullet.activeSelf);
        }
        // With the bolt left at -0.02, emptying, refilling and ejecting the magazine hide, show
        // and hide the round.
        mag.m_numRounds = 0;
        Host.Step();
        Assert.False(s.fakebullet.activeSelf);
        mag.m_numRounds = 5;
        Host.Step();
        Assert.True(s.fakebullet.activeSelf);
        g.EjectMag();
        Host.Step();
        Assert.False(s.fakebullet.activeSelf);
    }

    private G11HyperBurst G11()
    {
        G11HyperBurst s = Make<G11HyperBurst>();
        OpenBoltReceiver g = s.G11;
        g.Bolt = Pt(0f, "bolt").gameObject.AddComponent<OpenBoltReceiverBolt>();
        g.Bolt.Point_Bolt_LockPoint = Pt(-0.1f);
        g.Bolt.Point_Bolt_Rear = Pt(-0.15f);
        g.Chamber = new GameObject("chamber").AddComponent<FVRFireArmChamber>();
        g.RoundPos_Ejection = Pt(0f);
        // Four default modes with index 2 chosen, the mode these tests watch.
        g.FireSelector_Modes = new OpenBoltReceiver.FireSelectorMode[4];
        for (int i = 0; i < 4; i++)
            g.FireSelector_Modes[i] = new OpenBoltReceiver.FireSelectorMode();
        g.m_fireSelectorMode = 2;
        s.norecoil = Profile();
        s.hasrecoil = Profile();
        return s;
    }

    [Fact]
    public void G11HyperBurstSwitchesToTheFullAutoSetAfterTwoCyclesUntilTheSeerResets()
    {
        G11HyperBurst s = G11();
        OpenBoltReceiver g = s.G11;
        // Pulling without slow motion turns SuperFastBurst into Burst with the set 1, -2, 5.
        g.FireSelector_Modes[2].ModeType = OpenBoltReceiver.FireSelectorModeType.SuperFastBurst;
        Pull(g, 1f);
        Assert.Equal(OpenBoltReceiver.FireSelectorModeType.Burst, g.FireSelector_Modes[2].ModeType);
        Speeds(g.Bolt, 1f, -2f, 5f);
        Assert.Same(s.norecoil, g.RecoilProfile);
        // Two cycles behind the lock and back; isFullAuto is checked before each move, so it stays
        // false until the fourth move, and after one more frame the full-auto set 0.5, -0.5, 0.5
        // and CurveSpeed 2.5 are expected.
        foreach (float z in new[] { -0.12f, 0f, -0.12f, 0f })
        {
            Assert.False(s.isFullAuto);
            Z(g.Bolt, z);
            Host.Step();
        }
        Host.Step();
        Speeds(g.Bolt, 0.5f, -0.5f, 0.5f);
        Assert.Same(s.hasrecoil, g.RecoilProfile);
        Assert.Equal(2.5f, s.recoil.CurveSpeed);
        // Engaging the seer ends full auto: two frames later one recoil is counted and the burst
        // set is back.
        g.m_isSeerEngaged = true;
        Host.Step(2);
        Assert.Equal(1, g.RecoilCount);
        Speeds(g.Bolt, 1f, -2f, 5f);
        // Opening the flipper restores SuperFastBurst with 100, -150, 1000 and doubles CurveSpeed
        // from 2.5 to 5.
        s.slowmo.m_isLargeAperture = true;
        Host.Step();
        Assert.Equal(OpenBoltReceiver.FireSelectorModeType.SuperFastBurst, g.FireSelector_Modes[2].ModeType);
        Speeds(g.Bolt, 100f, -150f, 1000f);
        Assert.Equal(5f, s.recoil.CurveSpeed);
    }

    [Fact]
    public void G11HyperBurstEjectsWithTheBoltBackForcesFullAutoInModesOneAndThreeAndLinksTheLevers()
    {
        G11HyperBurst s = G11();
        OpenBoltReceiver g = s.G11;
        g.Chamber.Autochamber(FireArmRoundClass.FMJ30_S);
        Host.Step();
        Assert.True(g.Chamber.IsFull);
        Z(g.Bolt, -0.12f);
        Host.Step();
        // The chamber is checked empty only after the bolt reaches its rear point, -0.15.
        Z(g.Bolt, -0.15f);
        Host.Step();
        Assert.False(g.Chamber.IsFull);
        // Mode 3 with the flipper open gives the set 1, -1, 25.
        g.m_fireSelectorMode = 3;
        s.slowmo.m_isLargeAperture = true;
        Host.Step();
        Speeds(g.Bolt, 1f, -1f, 25f);
        // RefPF is expected to follow pfb's world point, and the wheel's 30-degree roll to show as
        // -30 roll on wholeF and 30 degrees of yaw on EjectPort.
        s.PF.transform.position = new Vector3(1f, 0f, 0f);
        s.pfb.transform.position = new Vector3(0f, 2f, 0f);
        s.ChargingWheel.transform.localEulerAngles = new Vector3(0f, 0f, 30f);
        Host.Step();
        Near(new Vector3(0f, 2f, 0f), s.RefPF.transform.position);
        Rot(0f, 90f, 0f, s.LeverF.transform);
        Rot(0f, 0f, -30f, s.wholeF.transform);
        Rot(0f, 30f, 0f, s.EjectPort.transform);
    }

    private G11HyperBurstCBW Cbw()
    {
        G11HyperBurstCBW s = Make<G11HyperBurstCBW>();
        ClosedBoltWeapon g = s.G11;
        g.Bolt = Bolt();
        g.FireSelector_Modes = new[] { new ClosedBoltWeapon.FireSelectorMode(), new ClosedBoltWeapon.FireSelectorMode(), new ClosedBoltWeapon.FireSelectorMode() };
        g.m_fireSelectorMode = 2;
        s.norecoil = Profile();
        s.hasrecoil = Profile();
        return s;
    }

    [Fact]
    public void G11HyperBurstCBWSlidesTheBarrelBackAfterEachOwnShotAndTunesTheBolt()
    {
        G11HyperBurstCBW s = Cbw();
        ClosedBoltWeapon g = s.G11;
        // With the flipper open, mode 2 becomes SuperFastBurst with the fast set and the recoil
        // profile, without any trigger pull.
        s.slowmo.m_isLargeAperture = true;
        Host.Step();
        Assert.Equal(ClosedBoltWeapon.FireSelectorModeType.SuperFastBurst, g.FireSelector_Modes[2].ModeType);
        Speeds(g.Bolt, 100f, -150f, 1000f);
        Assert.Same(s.hasrecoil, g.RecoilProfile);
        // Another gun's shot leaves cd at 0; the script's own shot sets it to 0.05 in slow motion
        // and to 0.25 without.
        Fire(Make<ClosedBoltWeapon>());
        Assert.Equal(0f, s.cd);
        Fire(g);
        Assert.Equal(0.05f, s.cd);
        // Three frames after the shot, Zpos is -0.12 and the barrel is behind -0.05; 30 frames
        // later both are back at 0.
        Host.Step(3);
        Assert.Equal(-0.12f, s.Zpos);
        Assert.True(s.Barrel.transform.localPosition.z < -0.05f);
        Host.Step(30);
        Assert.Equal(0f, s.Zpos);
        Near(0f, s.Barrel.transform.localPosition.z, 0.01f);
        s.slowmo.m_isLargeAperture = false;
        Fire(g);
        Assert.Equal(0.25f, s.cd);
        Host.Step();
        Assert.Equal(ClosedBoltWeapon.FireSelectorModeType.Burst, g.FireSelector_Modes[2].ModeType);
        Speeds(g.Bolt, 1f, -2f, 5f);
        Assert.Same(s.norecoil, g.RecoilProfile);
        // Once destroyed, the script ignores its gun's shots, so cd keeps the 0 set just before.
        Object.Destroy(s);
        Host.Step();
        s.cd = 0f;
        Fire(g);
        Assert.Equal(0f, s.cd);
    }

    [Fact]
    public void G11HyperBurstCBWUsesTheFullAutoSetInModesOneAndThreeAndCountsCyclesInTwo()
    {
        G11HyperBurstCBW s = Cbw();
        ClosedBoltWeapon g = s.G11;
        // Mode 1 gives the full-auto set but keeps the no-recoil profile.
        g.m_fireSelectorMode = 1;
        Host.Step();
        Speeds(g.Bolt, 0.5f, -0.5f, 0.5f);
        Assert.Same(s.norecoil, g.RecoilProfile);
        g.m_fireSelectorMode = 2;
        Pull(g, 1f);
        Assert.False(s.four);
        Speeds(g.Bolt, 1f, -2f, 5f);
        // In mode 2, one is set when the bolt goes behind the lock and two when it returns; the
        // second trip back brings the full-auto set, and the return after it clears three and
        // restores 1, -2, 5.
        Z(g.Bolt, -0.12f);
        Host.Step();
        Assert.True(s.one);
        Z(g.Bolt, 0f);
        Host.Step();
        Assert.True(s.two);
        Z(g.Bolt, -0.12f);
        Host.Step(2);
        Speeds(g.Bolt, 0.5f, -0.5f, 0.5f);
        Z(g.Bolt, 0f);
        Host.Step(2);
        Assert.False(s.three);
        Speeds(g.Bolt, 1f, -2f, 5f);
    }

    [Fact]
    public void AKActionsCocksTheHammerAndSnapsTheSelectorToThreeDetentsWithOneClick()
    {
        AKActions s = Make<AKActions>();
        MagFold sel = s.selector;
        // Limits of 40 to 75 degrees; two frames later the selector has snapped to the 48-degree
        // detent, mode 2, with one click.
        sel.MinRot = 40f;
        sel.MaxRot = 75f;
        Host.Step(2);
        Assert.True(s.gun.m_isHammerCocked);
        Assert.False(s.HammerMani.enabled);
        Rot(0f, 48f, 0f, sel);
        Assert.Equal(2, s.gun.m_fireSelectorMode);
        Assert.Single(SM.Played);
        Assert.Same(s.click, SM.Played[0].ClipSet);
        // The hand lies along (0.866, 0, 0.5) from the selector, a yaw of 60 degrees since sin 60
        // = 0.866 and cos 60 = 0.5; on release the selector gives mode 1 and a second click.
        Right.transform.position = sel.transform.position + new Vector3(0.866f, 0f, 0.5f);
        sel.BeginInteraction(Right);
        Host.Step();
        Rot(0f, 60f, 0f, sel);
        sel.EndInteraction(Right);
        Host.Step(2);
        Assert.Equal(1, s.gun.m_fireSelectorMode);
        Assert.Equal(2, SM.Played.Count);
        // Uncocking swings the hammer to 90 and enables HammerMani; a hand-set 40 is kept until
        // cocking returns it to 0.
        s.gun.m_isHammerCocked = false;
        Host.Step();
        Rot(90f, 0f, 0f, s.Hammer.transform);
        Assert.True(s.HammerMani.enabled);
        s.Hammer.transform.localEulerAngles = new Vector3(40f, 0f, 0f);
        Host.Step();
        Rot(40f, 0f, 0f, s.Hammer.transform);
        s.gun.m_isHammerCocked = true;
        Host.Step();
        Rot(0f, 0f, 0f, s.Hammer.transform);
    }

    [Fact]
    public void AKActionsSnapsAboveSixtyFourToModeZero()
    {
        AKActions s = Make<AKActions>();
        // 66 lies above 64, so the selector snaps to the 68-degree detent, mode 0.
        s.selector.transform.localEulerAngles = new Vector3(0f, 66f, 0f);
        Host.Step();
        Rot(0f, 68f, 0f, s.selector);
        Assert.Equal(0, s.gun.m_fireSelectorMode);
    }

    private AKS74NDis Aks()
    {
        AKS74NDis s = Make<AKS74NDis>();
        // Cleared so that any bolt or head held afterwards was recorded by the script.
        s.bolt = null;
        s.bolthead = null;
        return s;
    }

    [Fact]
    public void AKS74NDisKeepsTheStripOrder()
    {
        AKS74NDis s = Aks();
        FVRFireArmAttachment hg = Att(s.HandGuard);
        FVRFireArmAttachment bolt = Att(s.Bolt);
        FVRFireArmAttachment spring = Att(s.RecoilSpring);
        FVRFireArmAttachment cover = Att(s.DustCover);
        // With the cover fitted, the flipper is forced shut, the spring, bolt and hand guard parts
        // are off, and the bolt runs at 2 with stiffness 200.
        s.flipper.m_isLargeAperture = true;
        Host.Step();
        Assert.False(s.flipper.m_isLargeAperture);
        Assert.False(Col(spring) || Col(bolt) || s.Bolt.enabled || s.BC.enabled);
        Assert.False(s.HandGuard.enabled || s.HGC.enabled || Col(hg));
        Assert.Equal(2f, s.closedbolt.Speed_Forward);
        Assert.Equal(200f, s.closedbolt.SpringStiffness);
        s.flipper.m_isLargeAperture = true;
        // Each part removed in order (cover, spring, bolt) frees the next; once the spring is
        // gone, the bolt's speed and stiffness drop to 0.
        cover.DetachFromMount();
        Host.Step();
        Assert.True(s.flipper.m_isLargeAperture);
        Assert.True(Col(spring) && s.RecoilSpring.enabled);
        Assert.False(Col(bolt));
        spring.DetachFromMount();
        Host.Step();
        Assert.True(Col(bolt));
        Assert.Equal(0f, s.closedbolt.Speed_Forward);
        Assert.Equal(0f, s.closedbolt.SpringStiffness);
        bolt.DetachFromMount();
        Host.Step();
        Assert.False(s.HandGuard.enabled || s.RecoilSpring.enabled || s.boltbrab.enabled);
        // A latch pitched to 60 frees the hand guard and its collider.
        s.HandGuardLatch.transform.localEulerAngles = new Vector3(60f, 0f, 0f);
        Host.Step();
        Assert.True(s.HandGuard.enabled && s.HGC.enabled && Col(hg));
        // The Bolt mount stays enabled until the next frame, after which it and BC are off.
        Z(s.closedbolt, 0.2f);
        Assert.True(s.Bolt.enabled);
        Host.Step();
        Assert.False(s.Bolt.enabled || s.BC.enabled);
    }

    [Fact]
    public void AKS74NDisKeepsTheBoltHeadWithTheBolt()
    {
        AKS74NDis s = Aks();
        FVRFireArmAttachment bolt = Att(s.Bolt);
        // Only first is listed in AttachmentMounts; the head goes on the unlisted second and is
        // expected on first once the bolt is off.
        FVRFireArmAttachmentMount first = bolt.gameObject.AddComponent<FVRFireArmAttachmentMount>();
        FVRFireArmAttachmentMount second = bolt.gameObject.AddComponent<FVRFireArmAttachmentMount>();
        first.MyObject = second.MyObject = bolt;
        bolt.AttachmentMounts.Add(first);
        FVRFireArmAttachment head = Att(second);
        Host.Step();
        Assert.Same(bolt, s.bolt);
        Assert.Same(head, s.bolthead);
        Assert.Contains(head, s.gun.AttachmentsList);
        bolt.DetachFromMount();
        Host.Step();
        Assert.Null(s.bolt);
        Assert.Null(s.bolthead);
        Assert.Same(first, head.curMount);
        Rot(0f, 68f, 0f, s.selector);
        // A bolt fitted without a head is forgotten when it leaves, so the next one is taken.
        FVRFireArmAttachment bare = Att(s.Bolt);
        Host.Step();
        bare.DetachFromMount();
        Host.Step();
        bolt.AttachToMount(s.Bolt, false);
        Host.Step();
        Assert.Same(head, s.bolthead);
    }

    [Fact]
    public void AKboltUsesTheLooseManipulatorsOffTheGunAndFollowsTheGunBoltOnIt()
    {
        AKbolt s = Make<AKbolt>();
        // Off the gun, the B manipulators run, the inner interface stays active, the holder rolls
        // to 30 and BoltRef rests at z 0.19.
        FVRFireArmAttachment inner = Att(s.mount);
        Host.Step();
        Assert.True(s.TransB.enabled && s.RotsB.enabled && inner.AttachmentInterface.gameObject.activeSelf);
        Assert.False(s.Trans.enabled || s.Rots.enabled);
        Rot(0f, 0f, 30f, s.boltHolder.transform);
        Near(new Vector3(0f, 0f, 0.19f), s.BoltRef.transform.localPosition);
        // A holder reset to zero by hand is not turned back to 30.
        s.boltHolder.transform.localEulerAngles = Vector3.zero;
        Host.Step();
        Rot(0f, 0f, 0f, s.boltHolder.transform);
        ClosedBoltWeapon gun = Make<ClosedBoltWeapon>();
        gun.Bolt = Bolt();
        Z(gun.Bolt, -0.07f);
        FVRFireArmAttachmentMount m = gun.gameObject.AddComponent<FVRFireArmAttachmentMount>();
        // On a mount whose Parent is a gun, the plain manipulators take over and BoltRef copies
        // the gun bolt's -0.07.
        m.Parent = gun;
        s.att.AttachToMount(m, false);
        Host.Step();
        Assert.True(s.Trans.enabled && s.Rots.enabled);
        Assert.False(s.TransB.enabled || s.RotsB.enabled || s.Detached || inner.AttachmentInterface.gameObject.activeSelf);
        Near(new Vector3(0f, 0f, -0.07f), s.BoltRef.transform.localPosition);
    }

    [Fact]
    public void AKRecoilspringSwingsOffTheGunAndLocksOnIt()
    {
        AKRecoilspring s = Make<AKRecoilspring>();
        Host.Step();
        // Off the gun both wag joints may swing 2 each way; on any mount the limits close to 0.
        Assert.Equal(new[] { 2f, 2f, 2f, 2f }, new[] { s.wag1.angleLimitLeft, s.wag1.angleLimitRight, s.wag2.angleLimitLeft, s.wag2.angleLimitRight });
        s.att.AttachToMount(Make<FVRFireArmAttachmentMount>(), false);
        Host.Step();
        Assert.Equal(new[] { 0f, 0f, 0f, 0f }, new[] { s.wag1.angleLimitLeft, s.wag1.angleLimitRight, s.wag2.angleLimitLeft, s.wag2.angleLimitRight });
    }

    [Fact]
    public void ARChargeHandleStaysBackWhileTheBoltIsLocked()
    {
        ARChargeHandle s = Make<ARChargeHandle>();
        // Forward speed follows handle1ForwardValue until the bolt locks, then holds at 0.
        s.handle1ForwardValue = 3f;
        Host.Step();
        Assert.Equal(3f, s.handle1.Speed_Forward);
        s.bolt.m_isBoltLocked = true;
        Host.Step();
        Assert.Equal(0f, s.handle1.Speed_Forward);
    }

    private MagRotate Mag()
    {
        MagRotate s = Make<MagRotate>();
        // The fold gets a 30 maximum, and the gun is loaded and held in the right hand before
        // either test starts.
        s.fold = s.rot.AddComponent<MagFold>();
        s.fold.MaxRot = 30f;
        s.gun.LoadMag(Make<FVRFireArmMagazine>());
        s.gun.BeginInteraction(Right);
        return s;
    }

    [Fact]
    public void MagRotateKeepsTheMagazineOnceTheOffHandFoldsTheHolder()
    {
        MagRotate s = Mag();
        Left.Input.IsGrabbing = true;
        Host.Step();
        Assert.Same(s.fold, Left.CurrentInteractable);
        Assert.True(s.fold.IsHeld);
        // Two frames with the left hand at (1, 0, 0.5) pin the fold, raising MinRot to MaxRot, 30.
        Left.transform.position = new Vector3(1f, 0f, 0.5f);
        Host.Step(2);
        Assert.Equal(30f, s.fold.MinRot);
        Assert.Equal(30f, s.fold.MaxRot);
        Left.Input.IsGrabbing = false;
        s.fold.EndInteraction(Left);
        s.gun.EndInteraction(Right);
        Host.Step();
        Assert.NotNull(s.gun.Magazine);
        // Ejecting resets MinRot to 0 and rot to no rotation.
        s.gun.EjectMag();
        Host.Step();
        Assert.Equal(0f, s.fold.MinRot);
        Rot(0f, 0f, 0f, s.rot.transform);
    }

    [Fact]
    public void MagRotateDropsTheUnfoldedMagazineUnlessTheOffHandIsBusy()
    {
        MagRotate s = Mag();
        FVRInteractiveObject other = Make<FVRInteractiveObject>();
        // The busy left hand cannot take the fold, so letting go of the grab drops the unfolded
        // magazine.
        other.BeginInteraction(Left);
        Left.Input.IsGrabbing = true;
        Host.Step();
        Assert.NotNull(s.gun.Magazine);
        Assert.False(s.fold.IsHeld);
        Left.Input.IsGrabbing = false;
        Host.Step();
        Assert.Null(s.gun.Magazine);
        s.gun.LoadMag(Make<FVRFireArmMagazine>());
        s.gun.EndInteraction(Right);
        Host.Step();
        Assert.Null(s.gun.Magazine);
    }

    [Fact]
    public void UpperBoltGeoLetsTheHeldHandleLeadAndTheReleasedHandleFollow()
    {
        UpperBoltGeo s = Make<UpperBoltGeo>();
        Z(s.handle.transform, 0.05f);
        Z(s.bolt.transform, 0.1f);
        // While the handle is held, the bolt jumps to the handle's 0.05 and cannot drag the
        // handle; after release, the handle follows the bolt.
        s.handleGrab.BeginInteraction(Right);
        Host.Step();
        Assert.Equal(0.05f, s.bolt.transform.localPosition.z);
        Z(s.bolt.transform, 0.02f);
        Host.Step();
        Assert.Equal(0.05f, s.handle.transform.localPosition.z);
        s.handleGrab.EndInteraction(Right);
        Z(s.bolt.transform, 0.08f);
        Host.Step();
        Assert.Equal(0.08f, s.handle.transform.localPosition.z);
        Assert.Equal(0.08f, s.bolt.transform.localPosition.z);
    }

    [Fact]
    public void GunpodtriggerTurnsTheTriggerWhileTheHoldingHandPresses()
    {
        gunpodtrigger s = Make<gunpodtrigger>();
        // The trigger pitches to 90 only while the holding hand presses; once the object is let
        // go, it returns to 0 even if the hand still presses.
        Right.Input.TriggerPressed = true;
        s.obj.BeginInteraction(Right);
        Host.Step();
        Rot(90f, 0f, 0f, s.trigger.transform);
        Right.Input.TriggerPressed = false;
        Host.Step();
        Rot(0f, 0f, 0f, s.trigger.transform);
        Right.Input.TriggerPressed = true;
        Host.Step();
        s.obj.EndInteraction(Right);
        Host.Step();
        Rot(0f, 0f, 0f, s.trigger.transform);
    }
}
