/*
 * Exercises the gun add-on scripts by building each one with Make or New, wiring in the parts it
 * reads, and then driving hand input, collisions and shots through Host before asserting on the
 * resulting state. Most tests rely on how many Host.Step calls pass between an input change and an
 * assert, because several scripts react one or more steps after the input. Small helpers make
 * fresh components, loaded chambers, mounts and shots so that each test can set only the fields
 * its script reads. Where a test needs a random roll, Host.Seed is set first so the outcome is
 * fixed.
 */
using FistVR;
using PrineRen;
using UnityEngine;
using Xunit;

// Tests of the trigger, launcher and self-firing gun scripts.
public class TriggersAndLaunchersTests : Scene
{
    private static T New<T>() where T : Component
    {
        // Creates a new GameObject named after the component type and adds that one component, so
        // every part starts bare with nothing else attached.
        return new GameObject(typeof(T).Name).AddComponent<T>();
    }

    private static FVRFireArmChamber Live()
    {
        // Autochamber(0) loads the chamber so that a test can tell whether a shot happened by
        // reading IsSpent.
        FVRFireArmChamber c = New<FVRFireArmChamber>();
        c.Autochamber(0);
        return c;
    }

    private static Vector3 Z(float z)
    {
        // Only the z axis is used, because the barrels, bolts and triggers in these tests are
        // positioned along their local z.
        return new Vector3(0f, 0f, z);
    }

    private static void Shoot(FVRFireArm gun)
    {
        // Each call fires a freshly loaded chamber of its own, so the gun's own chamber is left as
        // it was.
        gun.Fire(Live(), gun.transform, true, 1f, -1f);
    }

    private static void Mount(FVRFireArmAttachment a, FVRPhysicalObject on)
    {
        // The mount is a bare object whose only setting is MyObject, which is enough for the
        // attachment to find the weapon it is on.
        FVRFireArmAttachmentMount m = New<FVRFireArmAttachmentMount>();
        m.MyObject = on;
        a.AttachToMount(m, false);
    }

    [Fact]
    public void AttachableClosedBoltWeaponBoltReleaseFreesTheBoltOrTogglesOncePerPress()
    {
        AttachableClosedBoltWeaponBoltRelease r = Make<AttachableClosedBoltWeaponBoltRelease>();
        r.weapon.Interface = New<FVRFireArmAttachmentInterface>();
        // Three selector modes give the toggle room to step from index 0 to 1 to 2, which the
        // asserts below check.
        r.weapon.FireSelector_Modes = new AttachableClosedBoltWeapon.FireSelectorMode[3];
        // The chained assignment sets all three flags to true in one line, so the button is
        // already down before the interaction begins.
        r.weapon.HasBoltReleaseButton = r.bolt.m_isBoltLocked = Right.Input.BYButtonPressed = true;
        Host.Step();
        // Holding the weapon does not free the bolt while Right is not in streamlined mode, even
        // though the button is down.
        r.weapon.Interface.BeginInteraction(Right);
        Host.Step();
        Assert.True(r.bolt.m_isBoltLocked);
        Right.IsInStreamlinedMode = true;
        // Once streamlined mode is on, the press that is still held frees the bolt, and the
        // selector stays at 0.
        Host.Step(4);
        Assert.False(r.bolt.m_isBoltLocked || r.weapon.m_fireSelectorMode != 0);
        Right.Input.BYButtonPressed = false;
        Host.Step();
        Right.Input.BYButtonPressed = true;
        // After a release and a new press the selector moves to 1, and keeping the button down for
        // three steps does not move it again.
        Host.Step(3);
        Assert.Equal(1, r.weapon.m_fireSelectorMode);
        Right.Input.BYButtonPressed = false;
        Host.Step();
        Right.Input.BYButtonPressed = true;
        Host.Step();
        Assert.Equal(2, r.weapon.m_fireSelectorMode);
        // After EndInteraction the button no longer affects the bolt, so the lock set by the test
        // holds.
        r.weapon.Interface.EndInteraction(Right);
        r.bolt.m_isBoltLocked = true;
        Host.Step();
        Assert.True(r.bolt.m_isBoltLocked);
    }

    private Forwardassistslap Assist()
    {
        Forwardassistslap f = Make<Forwardassistslap>();
        f.gun.Bolt = New<ClosedBolt>();
        f.forwardValue = 0.02f;
        // Right holds the gun, which leaves Left as the free hand, and the slap point is placed on
        // Left's palm so that reach is met.
        f.gun.BeginInteraction(Right);
        f.slapDir.position = Left.PalmTransform.position;
        return f;
    }

    private void Slap(Forwardassistslap f)
    {
        // A speed of 2 along slapDir.forward is held for one step only, and the eight quiet steps
        // after it let the assist and bolt motion settle.
        Left.Input.VelLinearWorld = f.slapDir.forward * 2f;
        Host.Step();
        Left.Input.VelLinearWorld = Vector3.zero;
        Host.Step(8);
    }

    [Fact]
    public void ForwardassistslapDrivesTheAssistInAndStepsTheBolt()
    {
        Forwardassistslap f = Assist();
        f.haveboltgeo = true;
        f.boltmoveamount = 0.01f;
        // Worked number: a start of -0.015 plus a boltmoveamount of 0.01 gives the -0.005 asserted
        // after the slap.
        f.boltgeo.transform.localPosition = Z(-0.015f);
        Slap(f);
        Assert.Same(f.slap, Assert.Single(SM.Played).ClipSet);
        Near(-0.005f, f.boltgeo.transform.localPosition.z);
        float z = f.assistGeo.transform.localPosition.z;
        Host.Step(5);
        // Five more steps move the assist geometry back toward 0 by at least 0.001, without going
        // past 0.
        Assert.InRange(f.assistGeo.transform.localPosition.z, 0f, z - 0.001f);
    }

    [Fact]
    public void ForwardassistslapFreesABoltStuckAtTheRear()
    {
        Forwardassistslap f = Assist();
        f.havemalfunction = true;
        f.boltmalpoint = -0.05f;
        f.Speed_Forward = f.gun.Bolt.Speed_Forward = 3f;
        f.gun.Bolt.CurPos = ClosedBolt.BoltPos.Rear;
        // The loop is capped at 2000 steps so that a bolt that never sticks makes the test fail
        // instead of hanging.
        for (int i = 0; i < 2000 && !f.isStuck; i++)
            Host.Step();
        Assert.True(f.isStuck && f.gun.Bolt.Speed_Forward == 0f);
        // The bolt is held at boltmalpoint (-0.05), and its forward speed is cut to 0 while it is
        // stuck.
        Near(-0.05f, f.gun.Bolt.transform.localPosition.z);
        // Moving the bolt to Forward before the slap is part of what lets the slap clear the stick
        // and restore the speed of 3.
        f.gun.Bolt.CurPos = ClosedBolt.BoltPos.Forward;
        Slap(f);
        Assert.True(!f.isStuck && f.gun.Bolt.Speed_Forward == 3f);
    }

    [Fact]
    public void ForwardassistslapNeedsSpeedDirectionReachAndTheFreeHand()
    {
        Forwardassistslap f = Assist();
        Vector3 fwd = f.slapDir.forward;
        // A speed of 0.5 is too slow, a speed of 2 backward is the wrong way, and Left raised by
        // 0.2 is out of reach, so none of these steps plays anything.
        Left.Input.VelLinearWorld = fwd * 0.5f;
        Host.Step();
        Left.Input.VelLinearWorld = -fwd * 2f;
        Host.Step();
        Left.Input.VelLinearWorld = fwd * 2f;
        Left.transform.position += Vector3.up * 0.2f;
        // Right sits on the slap point with the right speed, but it is the hand holding the gun.
        Right.transform.position = f.slapDir.position;
        Right.Input.VelLinearWorld = fwd * 2f;
        Host.Step();
        Assert.Empty(SM.Played);
        // The input is left unchanged, and clearing haveGun alone turns that same motion into one
        // played slap.
        f.haveGun = false;
        Host.Step();
        Assert.Single(SM.Played);
    }

    [Fact]
    public void FN40GLOpensSpringsEjectsOnceAndRelocks()
    {
        FN40GL g = Make<FN40GL>();
        g.button.Flipsight = new GameObject().transform;
        g.gun.RoundPos_Ejection = g.gun.transform;
        g.chamber.Autochamber(0);
        // Both joints are set to 10 degrees, and after one step the asserted angle limits are 30
        // on each side.
        g.wagjointlimitrot.transform.localEulerAngles = new Vector3(10f, 0f, 0f);
        g.wagjointlimitrot2.transform.localEulerAngles = new Vector3(10f, 0f, 0f);
        // A flip sight angle of 10 leaves the launcher closed, while the 20 set below opens it
        // with a single click.
        g.button.Flipsight.localEulerAngles = Z(10f);
        Host.Step();
        Near(new Vector3(30f, 30f, 0f), new Vector3(g.wag.angleLimitLeft, g.wag.angleLimitRight, 0f));
        Assert.False(g.isOpen);
        g.button.Flipsight.localEulerAngles = Z(20f);
        Host.Step();
        Assert.Same(g.click, Assert.Single(SM.Played).ClipSet);
        Assert.True(g.isOpen && g.forehandlecol.enabled);
        Assert.False(g.foregrip.enabled || g.gun.m_isHammerCocked);
        // Thirty steps let the opened forehandle spring out to a rest between -0.02 and -0.0175,
        // and the hammer is cocked on the way.
        Host.Step(30);
        Assert.True(g.springed && g.gun.m_isHammerCocked);
        Transform barrel = g.forehandle.transform;
        Assert.InRange(barrel.localPosition.z, -0.02f, -0.0175f);
        g.forehandle.BeginInteraction(Right);
        // Pulling the barrel to -0.1 ejects the round, lets the bolt follow to -0.1, and makes the
        // chamber open for manual loading.
        barrel.localPosition = Z(-0.1f);
        Host.Step();
        Assert.False(g.chamber.IsFull);
        Assert.True(g.chamber.IsManuallyChamberable && g.chambercol.enabled);
        Near(-0.1f, g.bolt.transform.localPosition.z);
        g.chamber.Autochamber(0);
        Host.Step();
        Assert.True(g.chamber.IsFull);
        // Pushing the barrel to -0.004 is close enough to relock it: the barrel snaps to 0 and the
        // ejected and open flags clear.
        barrel.localPosition = Z(-0.004f);
        Host.Step();
        Assert.False(g.isOpen || g.ejected || g.chambercol.enabled);
        Assert.Equal(0f, barrel.localPosition.z);
        // One step later the held grip passes from the forehandle to the foregrip, which becomes
        // Right's current interactable.
        Host.Step();
        Assert.Same(g.foregrip, Right.CurrentInteractable);
        Assert.True(g.foregrip.IsHeld && g.foregrip.enabled && !g.forehandlecol.enabled);
        Assert.False(g.forehandle.IsHeld);
    }

    private BS1 Bs1()
    {
        BS1 b = Make<BS1>();
        b.bbb1.Trigger_Display = new GameObject().transform;
        b.bbb1.Chamber = Live();
        b.bbb1.m_isHammerCocked = true;
        // The threshold of 0.8 means a pull of 0.5 moves the trigger display without firing, while
        // a pull of 1 fires.
        b.bbb1.TriggerFiringThreshold = 0.8f;
        b.bb1.Chamber = Live();
        return b;
    }

    [Fact]
    public void BS1TriggerFiresTheRifleAndItsShotTheLauncher()
    {
        BS1 b = Bs1();
        b.Attachment.BeginInteraction(Right);
        Right.Input.TriggerFloat = 0.5f;
        Host.Step();
        // Worked number: a pull of 0.5 gives a trigger display angle of 7.5 degrees.
        Near(7.5f, b.bbb1.Trigger_Display.localEulerAngles.x);
        Assert.False(b.grip.gameObject.activeSelf);
        Assert.False(b.bbb1.Chamber.IsSpent || b.bb1.Chamber.IsSpent);
        Right.Input.TriggerFloat = 1f;
        Host.Step();
        // A single pull spends both chambers: the rifle (bbb1) fires, and its shot fires the
        // launcher (bb1).
        Assert.True(b.bbb1.Chamber.IsSpent && b.bb1.Chamber.IsSpent);
    }

    [Fact]
    public void BS1FiresFromTheHostGripOffSafeOnlyForItsOwnShots()
    {
        BS1 b = Bs1();
        FVRFireArm host = New<FVRFireArm>();
        FVRAlternateGrip alt = New<FVRAlternateGrip>();
        alt.transform.SetParent(host.transform);
        Mount(b.Attachment, host);
        // Left pulls the trigger through the host's alternate grip, which also makes the BS1 grip
        // object active.
        alt.BeginInteraction(Left);
        Left.Input.TriggerFloat = 1f;
        // While m_isLargeAperture is true nothing fires, and a shot from the host rifle does not
        // fire bb1 either.
        b.safety.m_isLargeAperture = true;
        Host.Step();
        Assert.True(b.grip.gameObject.activeSelf);
        Assert.False(b.bbb1.Chamber.IsSpent);
        Shoot(host);
        Assert.False(b.bb1.Chamber.IsSpent);
        // Clearing m_isLargeAperture with the trigger still at 1 fires bb1 on the next step.
        b.safety.m_isLargeAperture = false;
        Host.Step();
        Assert.True(b.bb1.Chamber.IsSpent);
        b.bb1.Chamber = Live();
        // After the component's object is destroyed, a shot from bbb1 no longer reaches bb1.
        Object.Destroy(b.gameObject);
        Host.Step();
        Shoot(b.bbb1);
        Assert.False(b.bb1.Chamber.IsSpent);
    }

    private OTSGLTrigger Ots(out ClosedBoltWeapon rifle)
    {
        OTSGLTrigger t = Make<OTSGLTrigger>();
        t.GLitself.Chamber = Live();
        t.GLitself.Trigger = new GameObject().transform;
        // Worked number: a pull of 0.5 over the range 0 to 0.02 puts the trigger at z 0.01, as the
        // OTSGLTrigger tests check.
        t.GLitself.TriggerRange = new Vector2(0f, 0.02f);
        rifle = New<ClosedBoltWeapon>();
        rifle.FireSelector_Modes = new ClosedBoltWeapon.FireSelectorMode[3];
        // Mode 1 is the value that gets stored and later put back, while mounting parks the
        // selector at 2 for one step and then at 0.
        rifle.m_fireSelectorMode = 1;
        rifle.TriggerFiringThreshold = 0.8f;
        Mount(t.AFPO, rifle);
        Host.Step();
        Assert.Equal(2, rifle.m_fireSelectorMode);
        Host.Step();
        Assert.Equal(0, rifle.m_fireSelectorMode);
        return t;
    }

    [Fact]
    public void OTSGLTriggerParksTheSelectorFiresTheGLAndRestores()
    {
        OTSGLTrigger t = Ots(out ClosedBoltWeapon rifle);
        rifle.BeginInteraction(Right);
        Right.Input.TriggerFloat = 0.5f;
        Host.Step();
        Assert.False(t.GLitself.Chamber.IsSpent);
        Near(0.01f, t.GLitself.Trigger.localPosition.z);
        Right.Input.TriggerFloat = 1f;
        Host.Step();
        Assert.True(t.GLitself.Chamber.IsSpent);
        // Setting the launcher's safety puts the rifle's selector back to the stored mode 1.
        t.GLitself.m_safetyEngaged = true;
        Host.Step();
        Assert.Equal(1, rifle.m_fireSelectorMode);
    }

    [Fact]
    public void OTSGLTriggerRestoresTheSelectorAfterRemoval()
    {
        OTSGLTrigger t = Ots(out ClosedBoltWeapon rifle);
        rifle.BeginInteraction(Right);
        Right.Input.TriggerFloat = 0.5f;
        Host.Step();
        // Detaching while the trigger is half pulled resets the trigger to 0 and puts the selector
        // back to 1 on the next step.
        t.AFPO.DetachFromMount();
        Host.Step();
        Assert.Equal(0f, t.GLitself.Trigger.localPosition.z);
        Assert.Equal(1, rifle.m_fireSelectorMode);
        Host.Step();
        // gun and stored are cleared one step after the selector is restored.
        Assert.False(t.gun || t.stored);
    }

    [Fact]
    public void FireSCAVMayPlayAClipAfterAShot()
    {
        FireSCAV s = Make<FireSCAV>();
        // 44100 samples at 44100 Hz on one channel make a one second clip, so isPlaying can be
        // checked right after the shot.
        s.clips = new[] { AudioClip.Create("voice", 44100, 1, 44100, false) };
        Shoot(s.gun);
        Shoot(s.gun);
        Shoot(New<BoltActionRifle>());
        // Two shots from s.gun and one from an unrelated rifle leave limit at 97.
        Assert.Equal(97, s.limit);
        s.limit = 0;
        // With limit at 0 the shot plays clips[0], and the next shot from s.gun leaves limit at
        // 99.
        Shoot(s.gun);
        Assert.True(s.SCAV.isPlaying && s.SCAV.clip == s.clips[0]);
        Shoot(s.gun);
        Assert.Equal(99, s.limit);
    }

    [Fact]
    public void FireSCAVKeepsTheVoiceAtTheHeadAndForcesActionOnlyWhenFolded()
    {
        FireSCAV s = Make<FireSCAV>();
        s.gun.FireSelector_Modes = new BoltActionRifle.FireSelectorMode[3];
        s.gun.m_fireSelectorMode = 1;
        // At 180 degrees the selector stays at 1, and the voice source follows the player's head.
        s.foldingStock.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
        Host.Step(2);
        Assert.Equal(1, s.gun.m_fireSelectorMode);
        Near(Player.Head.position, s.soundsource.transform.position);
        // At 45 degrees the selector is pushed to 2, and two steps later it reaches 0.
        s.foldingStock.transform.localEulerAngles = new Vector3(0f, 45f, 0f);
        Host.Step();
        Assert.Equal(2, s.gun.m_fireSelectorMode);
        Host.Step(2);
        Assert.Equal(0, s.gun.m_fireSelectorMode);
    }

    private CornerShot Corner(out Handgun p)
    {
        CornerShot cs = Make<CornerShot>();
        cs.zoompiece.SightPiece = new GameObject().transform;
        cs.fixpos.transform.position = new Vector3(0f, 1f, 2f);
        p = New<Handgun>();
        p.gameObject.AddComponent<Rigidbody>();
        p.gameObject.AddComponent<BoxCollider>();
        p.Chamber = Live();
        p.FireSelectorModes = new[] { new Handgun.FireSelectorMode(), new Handgun.FireSelectorMode() };
        p.HasTriggerReset = true;
        // gun is cleared first so that the OnTriggerEnter sent below takes the capture path for p.
        cs.gun = null;
        Host.Send(cs.gameObject, "OnTriggerEnter", p.GetComponent<Collider>());
        Host.Step();
        return cs;
    }

    [Fact]
    public void CornerShotCapturesAPistolAndFiresItOncePerPull()
    {
        CornerShot cs = Corner(out Handgun p);
        Assert.Same(p, cs.gun);
        // A captured pistol is made kinematic, moved to layer 8, has its collider and the capture
        // collider turned off, and sits at fixpos.
        Assert.True(p.GetComponent<Rigidbody>().isKinematic && p.gameObject.layer == 8);
        Assert.False(p.GetComponent<Collider>().enabled || cs.col.enabled);
        Near(cs.fixpos.transform.position, p.transform.position);
        cs.main.BeginInteraction(Right);
        Right.Input.TriggerFloat = 1f;
        Host.Step();
        // At a full pull the trigger turns to 15 degrees on the first step, and the shot follows
        // one step later with one recoil.
        Near(15f, cs.trigger.transform.localEulerAngles.x);
        Assert.False(p.Chamber.IsSpent);
        Host.Step();
        Assert.True(p.Chamber.IsSpent && cs.main.RecoilCount == 1);
        // Reloading while the trigger is still held does not fire again, and a release of two
        // steps followed by a new pull does.
        p.Chamber.Autochamber(0);
        Host.Step();
        Assert.False(p.Chamber.IsSpent);
        Right.Input.TriggerFloat = 0f;
        Host.Step(2);
        Right.Input.TriggerFloat = 1f;
        Host.Step(2);
        Assert.True(p.Chamber.IsSpent);
        // A shot from a pistol that has not been captured leaves RecoilCount at the 2 counted from
        // the two pulls.
        Shoot(New<Handgun>());
        Assert.Equal(2, cs.main.RecoilCount);
    }

    [Fact]
    public void CornerShotButtonsWorkThePistolAndTheKnobLetsItGo()
    {
        CornerShot cs = Corner(out Handgun p);
        FVRFireArmMagazine mag = New<FVRFireArmMagazine>();
        mag.gameObject.AddComponent<BoxCollider>();
        p.LoadMag(mag);
        p.HasSafety = true;
        cs.main.BeginInteraction(Right);
        Right.IsInStreamlinedMode = true;
        // In streamlined mode BY sets the safety, and AX drops the magazine, whose layer goes from
        // 8 back to 0.
        Right.Input.BYButtonPressed = true;
        Host.Step(2);
        Assert.True(p.IsSafetyEngaged);
        Assert.Equal(8, mag.gameObject.layer);
        Right.Input.AXButtonPressed = true;
        Host.Step();
        Assert.Null(p.Magazine);
        Assert.Equal(0, mag.gameObject.layer);
        Right.IsInStreamlinedMode = false;
        p.HasFireSelector = true;
        Host.Step();
        // Out of streamlined mode, touchpad up with a selector present moves the selector to index
        // 1.
        Right.Input.TouchpadAxes = new Vector2(0f, 1f);
        Host.Step(2);
        Assert.Equal(1, p.FireSelectorModeIndex);
        // Setting the power knob releases the pistol, which gets its physics and collider back.
        cs.powerknob.m_isLargeAperture = true;
        Host.Step();
        Assert.Null(cs.gun);
        Assert.False(p.GetComponent<Rigidbody>().isKinematic || cs.col.enabled);
        Assert.True(p.GetComponent<Collider>().enabled);
    }

    [Fact]
    public void CornerShotTurnsTheFrontCameraWithinAQuarterAndZooms()
    {
        CornerShot cs = Make<CornerShot>();
        cs.gun = null;
        cs.zoompiece.SightPiece = new GameObject().transform;
        cs.zoompiece.SightPiece.localPosition = new Vector3(0f, 0.5f, 0f);
        cs.rottarget.transform.position = new Vector3(1f, 0f, 1f);
        Host.Step();
        // With the sight piece at y 0.5 the camera's field of view is 40.
        Near(40f, cs.cam.fieldOfView);
        // The front piece turns toward the target a little at a time, reaching 45 degrees only
        // after 75 more steps.
        Assert.InRange(cs.frontrotgeo.transform.localEulerAngles.y, 0.1f, 5f);
        Host.Step(75);
        Near(45f, cs.frontrotgeo.transform.localEulerAngles.y);
        // A target behind and to the right is held at 90 degrees, and both pieces are there after
        // one step.
        cs.rottarget.transform.position = new Vector3(1f, 0f, -1f);
        Host.Step();
        Near(90f, cs.frontrot.transform.localEulerAngles.y);
        Near(90f, cs.frontrotgeo.transform.localEulerAngles.y);
        // A target to the left returns both pieces to no rotation, so the turn stays between 0 and
        // 90 degrees.
        cs.rottarget.transform.position = new Vector3(-1f, 0f, 1f);
        Host.Step();
        Near(0f, Quaternion.Angle(Quaternion.identity, cs.frontrot.transform.localRotation));
        Near(0f, Quaternion.Angle(Quaternion.identity, cs.frontrotgeo.transform.localRotation));
    }

    private BounceSetOut Cursed()
    {
        BounceSetOut b = Make<BounceSetOut>();
        b.gun.Slide = New<HandgunSlide>();
        b.gun.Chamber = Live();
        Host.Step();
        return b;
    }

    [Fact]
    public void BounceSetOutFiresWhenTheCountdownRunsOut()
    {
        BounceSetOut b = Cursed();
        // Cursed has already taken one step, so the remaining count lies between 499 and 9998.
        int left = (int)b.cd;
        Assert.InRange(left, 499, 9998);
        Host.Step(left - 1);
        // While the slide is at the rear the countdown ends without a shot, and the shot comes on
        // the first step with the slide forward.
        b.gun.Slide.CurPos = HandgunSlide.SlidePos.Rear;
        Host.Step(2);
        Assert.False(b.gun.Chamber.IsSpent);
        b.gun.Slide.CurPos = HandgunSlide.SlidePos.Forward;
        Host.Step();
        Assert.True(b.gun.Chamber.IsSpent);
        // After the shot the countdown starts again within 500 to 9999.
        Assert.InRange(b.cd, 500f, 9999f);
    }

    [Fact]
    public void BounceSetOutFiresOnAHardImpactAndKicks()
    {
        BounceSetOut b = Cursed();
        // Gravity is turned off so that the velocity check reflects only the kick.
        b.rig.useGravity = false;
        b.muzzlepos.position = Z(-0.5f);
        Vector3 v = b.rig.velocity;
        Collider c = New<BoxCollider>();
        // An impact of 0.4 neither fires nor changes the velocity.
        Host.Send(b.gameObject, "OnCollisionEnter", new Collision(c, Vector3.up * 0.4f));
        Host.Step();
        Assert.False(b.gun.Chamber.IsSpent);
        Assert.Equal(v, b.rig.velocity);
        // Each shot chambers the magazine's next round as its own class, until it is empty.
        b.gun.LoadMag(Mag(FireArmRoundClass._127x108, FireArmRoundClass.FMJ30_S, FireArmRoundClass._127x108));
        // Worked sequence: three rounds chamber in turn and the count goes 2, 1, 0; the fourth
        // impact finds the magazine empty, so the last round stays chambered and spent.
        FireArmRoundClass[] next = { FireArmRoundClass._127x108, FireArmRoundClass.FMJ30_S, FireArmRoundClass._127x108, FireArmRoundClass._127x108 };
        for (int i = 0; i < 4; i++)
        {
            Host.Send(b.gameObject, "OnCollisionEnter", new Collision(c, Vector3.up * 3f));
            Assert.Equal(next[i], b.gun.Chamber.m_round.RoundClass);
            Assert.Equal(i == 3, b.gun.Chamber.IsSpent);
            Assert.Equal(System.Math.Max(2 - i, 0), b.gun.Magazine.m_numRounds);
        }
        Host.Step();
        // With the muzzle at z -0.5, the kick gives the body a positive z velocity.
        Assert.True(b.rig.velocity.z > 0f);
    }

    [Fact]
    public void BounceSetOutRollsOnceForEachGrabSlideGrabAndLoad()
    {
        BounceSetOut b = Cursed();
        FVRFireArmChamber c = b.gun.Chamber;
        // Reloads the chamber, fixes the random roll with the given seed, runs one action, takes
        // one step and reports whether a shot happened.
        bool Fires(int seed, System.Action act)
        {
            c.Autochamber(0);
            Host.Seed(seed);
            act();
            Host.Step();
            return c.IsSpent;
        }
        Assert.False(Fires(0, () => b.gun.BeginInteraction(Right)));
        // With seed 10 and no action there is no shot, and releasing the grip does not fire
        // either.
        Assert.False(Fires(10, () => { }));
        Assert.False(Fires(10, () => b.gun.EndInteraction(Right)));
        // Seed 10 fires on a grab, a slide grab and a magazine load, which shows each of these
        // events makes its own roll.
        Assert.True(Fires(10, () => b.gun.BeginInteraction(Right)));
        Assert.True(Fires(10, () => b.gun.Slide.BeginInteraction(Left)));
        Assert.True(Fires(10, () => b.gun.LoadMag(New<FVRFireArmMagazine>())));
    }
}
