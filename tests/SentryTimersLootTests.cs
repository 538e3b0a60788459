using System.Collections.Generic;
using FistVR;
using PrineRen;
using UnityEngine;
using Xunit;

// Tests of the sentry, shot timers, dice, loot and cargo zones.
public class SentryTimersLootTests : Scene
{
    // Every gun the scene heard fire, in order.
    private readonly List<FVRFireArm> shots = new List<FVRFireArm>();

    public SentryTimersLootTests()
    {
        // xUnit builds a new instance per test, so each test has its own shots list.
        GM.CurrentSceneSettings.ShotFiredEvent += gun => shots.Add(gun);
    }

    // A sentry as its prefab comes: the toolbox out, every level and animation hidden, sosig
    // bodies (layer 10) searched for and solid ground (layer 0) blocking the view.
    private static UpgradeSentry Sentry()
    {
        UpgradeSentry s = Make<UpgradeSentry>();
        foreach (GameObject g in new[] { s.Level1, s.Level2, s.Level3, s.Level1Geo, s.Level2Geo, s.Level3Geo, s.Rev1, s.Rev2, s.Rev3, s.Rev11, s.Rev22, s.Rev33, s.toolboxGeo })
            g.SetActive(false);
        // Layer 10 is where Sausage puts sosig links. Layer 0 is the default layer the walls use.
        s.LatchingMask = 1 << 10;
        s.BlockingMask = 1;
        return s;
    }

    private static void Hit(IFVRDamageable target, Damage.DamageClass c, int iff = 0)
    {
        // The tests use IFF 0 for the player's hits and 1 for other sources.
        target.Damage(new Damage { Class = c, Source_IFF = iff });
    }

    // Wrench strikes by the player, each once the 1.5 s strike window has run out, then frames.
    private static void Strike(UpgradeSentry s, int times, int frames)
    {
        for (int i = 0; i < times; i++)
        {
            // 80 frames × 0.02 s = 1.6 s, past the 1.5 s strike window. Strikes inside the window
            // do nothing.
            Host.Step(80);
            Hit(s, Damage.DamageClass.Melee);
        }
        Host.Step(frames);
    }

    // A sentry built to level 1 and unfolded.
    private static UpgradeSentry Built()
    {
        UpgradeSentry s = Sentry();
        // 450 frames covers the build and the unfold.
        Strike(s, 1, 450);
        return s;
    }

    private static SosigLink Sausage(Vector3 at, int iff = 0)
    {
        Sosig sosig = Make<Sosig>();
        sosig.E.IFFCode = iff;
        SosigLink link = new GameObject("link").AddComponent<SosigLink>();
        link.gameObject.layer = 10;
        link.gameObject.AddComponent<Rigidbody>().useGravity = false;
        // The collider lets the sentry's search and line-of-sight checks find the body.
        link.gameObject.AddComponent<SphereCollider>().radius = 0.3f;
        link.transform.position = at;
        link.S = sosig;
        sosig.Links.Add(link);
        return link;
    }

    [Fact]
    public void UpgradeSentryIsBuiltByStrikesShootsASosigAndDiesIntoGibs()
    {
        SosigLink target = Sausage(new Vector3(0f, 0f, 5f), 7);
        UpgradeSentry s = Sentry();
        Hit(s, Damage.DamageClass.Projectile, 1);
        // A hostile hit before the build leaves life at 5000.
        Assert.Equal(5000f, s.life);
        Strike(s, 1, 110);
        Assert.Equal(1, s.curlevel);
        Assert.True(s.Level1Geo.activeSelf);
        // After one strike the level-1 model shows but the armed part does not. It only comes on
        // after the unfold, 450 frames after the strike.
        Assert.False(s.Level1.activeSelf);
        Assert.Empty(shots);
        Host.Step(340);
        Assert.True(s.Level1.activeSelf);
        Assert.False(s.toolbox.activeSelf);
        Assert.Same(target, s.sosigLink);
        Host.Step(20);
        Assert.NotEmpty(shots);
        Assert.All(shots, gun => Assert.Same(s.cannon, gun));
        // Each cannon shot spends one of 500 rounds.
        Assert.Equal(500f - shots.Count, s.cannonnum);
        for (int i = 0; i < 30 && s; i++)
        {
            // Hostile hits destroy the sentry within 30 frames.
            Hit(s, Damage.DamageClass.Projectile, 1);
            Host.Step();
        }
        Assert.False(s);
        Assert.NotNull(GameObject.Find("gibs4(Clone)"));
        Assert.NotNull(GameObject.Find("explosion(Clone)"));
        Assert.Contains(SM.Played, p => p.ClipSet == s.death);
    }

    [Fact]
    public void UpgradeSentryLevelsUpToTwinGunsAndThenRocketsWhenNothingIsClose()
    {
        Sausage(new Vector3(0f, 0f, 5f));
        UpgradeSentry s = Built();
        Strike(s, 3, 290);
        Assert.Equal(2, s.curlevel);
        Assert.True(s.Level2.activeSelf);
        Assert.False(s.Level1.activeSelf);
        shots.Clear();
        Host.Step(20);
        Assert.Contains(s.lmgL, shots);
        Assert.Contains(s.lmgR, shots);
        Assert.DoesNotContain(s.cannon, shots);
        // With LM seeing the sosig's layer, the target counts as close and the guns fire. With LM
        // 0, all four rocket tubes fire.
        s.LM = 1 << 10;
        Strike(s, 3, 290);
        Assert.Equal(3, s.curlevel);
        shots.Clear();
        Host.Step(60);
        Assert.Contains(s.lmgL2, shots);
        Assert.DoesNotContain(s.rocket1, shots);
        s.LM = 0;
        Host.Step(60);
        foreach (FVRFireArm tube in new[] { s.rocket1, s.rocket2, s.rocket3, s.rocket4 })
            Assert.Contains(tube, shots);
        // Four tubes fired, and rocketnum ends at 9.
        Assert.Equal(9f, s.rocketnum);
    }

    [Fact]
    public void UpgradeSentryTargetsOnlyLivingVisibleBlueSosigsInATeamMatch()
    {
        MF_TeamManager teams = new GameObject("teams").AddComponent<MF_TeamManager>();
        teams.IFFsRed.Add(3);
        teams.IFFsBlue.Add(5);
        Sausage(new Vector3(0f, 0f, 5f), 3);
        UpgradeSentry s = Built();
        // In a team match the sentry takes the red IFF, 3.
        Assert.Equal(3, s.ai1.IFFCode);
        Assert.Equal(3, s.ai3.IFFCode);
        // Red sosigs are not targets.
        Assert.Null(s.sosigLink);
        Assert.Empty(shots);
        SosigLink blue = Sausage(new Vector3(1f, 0f, 5f), 5);
        Host.Step();
        Assert.Same(blue, s.sosigLink);
        blue.S.BodyState = Sosig.SosigBodyState.Dead;
        Host.Step();
        // Dead sosigs are dropped as targets.
        Assert.Null(s.sosigLink);
        blue.S.BodyState = Sosig.SosigBodyState.Alive;
        BoxCollider wall = new GameObject("wall").AddComponent<BoxCollider>();
        // A wall at 2.5 between the sentry and the sosig blocks the view, so there is no target.
        wall.transform.position = new Vector3(0f, 0f, 2.5f);
        wall.size = new Vector3(4f, 4f, 0.2f);
        Host.Step();
        Assert.Null(s.sosigLink);
    }

    [Fact]
    public void UpgradeSentryIsAimedAndFiredByTheRemoteAtTheLaserMark()
    {
        UpgradeSentry s = Built();
        FVRPhysicalObject remote = new GameObject("TF2SentryRemoter(Clone)").AddComponent<FVRPhysicalObject>();
        GrabToEnable pointer = Make<GrabToEnable>();
        pointer.OBJtoEnable2.transform.position = new Vector3(2f, 0f, 4f);
        remote.BeginInteraction(Left);
        Left.Input.TriggerFloat = 1f;
        // The remote's trigger alone does not take control.
        Host.Step(2);
        Assert.False(s.bypassed);
        pointer.BeginInteraction(Right);
        Host.Step(2);
        // The remote's trigger and a held pointer together bypass the AI, use the pointer's mark
        // and switch on the lasers.
        Assert.True(s.bypassed);
        Assert.Same(pointer.OBJtoEnable2, s.laserMark);
        Assert.True(s.laser1.IsActive && s.laser3.IsActive);
        float yaw = s.HX.transform.localEulerAngles.y;
        Host.Step(20);
        // (+360) % 360 keeps the turn positive when the yaw wraps past 0. The head turns 40° in 20
        // frames.
        Near(40f, (s.HX.transform.localEulerAngles.y - yaw + 360f) % 360f, 0.1f);
        Assert.Contains(s.cannon, shots);
        // Releasing the remote's trigger stops the firing.
        Left.Input.TriggerFloat = 0f;
        Host.Step();
        int fired = shots.Count;
        Host.Step(20);
        Assert.Equal(fired, shots.Count);
        remote.EndInteraction(Left);
        pointer.EndInteraction(Right);
        Host.Step();
        Assert.False(s.bypassed);
        Assert.False(s.laser1.IsActive);
    }

    [Fact]
    public void UpgradeSentryPacksIntoItsToolboxWhileHeldAndUnpacksWhenLetGo()
    {
        UpgradeSentry s = Built();
        s.maingrab.BeginInteraction(Right);
        // Held, it plays the pack animation and ends as the toolbox. Let go, it plays the unpack
        // animation and ends back at level 1.
        Host.Step(5);
        Assert.False(s.Level1.activeSelf);
        Assert.True(s.Rev1.activeSelf);
        Host.Step(50);
        Assert.False(s.Rev1.activeSelf);
        Assert.True(s.toolboxGeo.activeSelf);
        s.maingrab.EndInteraction(Right);
        Host.Step(5);
        Assert.True(s.Rev11.activeSelf);
        Assert.False(s.toolboxGeo.activeSelf);
        Host.Step(50);
        Assert.True(s.Level1.activeSelf);
        Assert.False(s.Rev11.activeSelf);
    }

    [Fact]
    public void UpgradeColUpgradesTheSentryOnPlayerBlastsAndWearsItDownOnOtherHits()
    {
        UpgradeSentry s = Sentry();
        UpgradeCol hitbox = new GameObject("hitbox").AddComponent<UpgradeCol>();
        hitbox.sentry = s;
        Hit(hitbox, Damage.DamageClass.Explosive);
        // The first blast is ignored: the strike window from creation has not run out.
        Assert.Equal(0f, s.levelup);
        Assert.Equal(5000f, s.life);
        Host.Step(80);
        Hit(hitbox, Damage.DamageClass.Explosive);
        Assert.InRange(s.levelup, 400f, 499f);
        // A player blast adds 400–499 upgrade progress, 250 life, 250 cannon rounds and 5 rockets.
        Assert.Equal(5250f, s.life);
        Assert.Equal(750f, s.cannonnum);
        Assert.Equal(15f, s.rocketnum);
        Hit(hitbox, Damage.DamageClass.Explosive);
        // A second blast inside the window changes nothing.
        Assert.Equal(5250f, s.life);
        Hit(hitbox, Damage.DamageClass.Explosive, 1);
        // A hostile blast takes up to 399 life.
        Assert.InRange(s.life, 4851f, 5000f);
        Host.Step(110);
        // The progress from blasts completes level 1 within 110 frames.
        Assert.Equal(1, s.curlevel);
    }

    [Fact]
    public void GrabToEnableShowsItsObjectsOnlyWhileHeld()
    {
        GrabToEnable g = Make<GrabToEnable>();
        Host.Step();
        Assert.False(g.OBJtoEnable.activeSelf || g.OBJtoEnable2.activeSelf);
        g.BeginInteraction(Left);
        Host.Step();
        Assert.True(g.OBJtoEnable.activeSelf && g.OBJtoEnable2.activeSelf);
        g.EndInteraction(Left);
        Host.Step();
        Assert.False(g.OBJtoEnable.activeSelf || g.OBJtoEnable2.activeSelf);
    }

    [Fact]
    public void ScopeCreateRendersEachCameraOntoItsOwnScreen()
    {
        // Shader.Find returns only registered shaders.
        Shader.Available.Add("ScopeShader");
        ScopeCreate scope = Make<ScopeCreate>();
        scope.sd = Shader.Find("ScopeShader");
        Host.Step();
        RenderTexture rt1 = scope.Cam1.targetTexture, rt2 = scope.Cam2.targetTexture;
        Assert.True(rt1.created && rt2.created);
        Assert.NotSame(rt1, rt2);
        // Each camera gets its own 2048 × 2048 target.
        Assert.Equal(2048, rt1.width);
        Assert.Equal(2048, rt2.height);
        Material m1 = scope.mr1.material, m2 = scope.mr2.material;
        Assert.Same(scope.sd, m1.shader);
        Assert.Same(scope.sd, m2.shader);
        Assert.Same(rt1, m1.GetTexture("_ZoomTex"));
        Assert.Same(rt2, m2.GetTexture("_ReticleTex"));
        Assert.Equal(30f, m1.GetFloat("_ReticleDistance"));
        Assert.Equal(3.3f, m2.GetFloat("_ReticleDistance"));
        Assert.Equal(1.331f, m2.GetFloat("_VignetteRadius"));
        Object.Destroy(scope.gameObject);
        Host.Step(2);
        // Destroying the scope also destroys both textures and both materials.
        Assert.False(rt1 || rt2 || m1 || m2);
    }

    [Fact]
    public void IsMagShowsTheHintWhileTheHeldGunIsEmptyAndTheOtherHandHasAMagazine()
    {
        IsMag hint = Make<IsMag>();
        FVRFireArmMagazine mag = new GameObject("mag").AddComponent<FVRFireArmMagazine>();
        mag.m_capacity = 50;
        hint.gun.BeginInteraction(Left);
        Host.Step();
        Assert.False(hint.whole.activeSelf);
        mag.BeginInteraction(Right);
        Host.Step();
        Assert.True(hint.whole.activeSelf);
        // The other hand's magazine points the hint to 90° for capacity 50 and 0° for 30.
        Near(90f, hint.isMag.transform.localEulerAngles.x, 0.1f);
        mag.m_capacity = 30;
        Host.Step();
        Near(0f, hint.isMag.transform.localEulerAngles.x);
        hint.gun.EndInteraction(Left);
        Host.Step();
        // The hint hides when the gun is let go.
        Assert.False(hint.whole.activeSelf);
    }

    [Fact]
    public void ProgressivetriggerforOBPicksTheModeByHowFarTheTriggerIsPulled()
    {
        OpenBoltReceiver gun = Make<ProgressivetriggerforOB>().gun;
        gun.m_fireSelectorMode = 2;
        gun.m_hasTriggerCycled = true;
        gun.BeginInteraction(Right);
        Right.Input.TriggerFloat = 0.5f;
        Host.Step(2);
        // A half pull sets mode 1 and leaves the cycle flag alone.
        Assert.Equal(1, gun.m_fireSelectorMode);
        Assert.True(gun.m_hasTriggerCycled);
        Right.Input.TriggerFloat = 0.9f;
        Host.Step(2);
        // Pulled to 0.9, it sets mode 2 and clears m_hasTriggerCycled.
        Assert.Equal(2, gun.m_fireSelectorMode);
        Assert.False(gun.m_hasTriggerCycled);
        Right.Input.TriggerFloat = 0.05f;
        Host.Step(2);
        // Under the half-pull band, the mode is left as it was.
        Assert.Equal(2, gun.m_fireSelectorMode);
        gun.m_fireSelectorMode = 0;
        Right.Input.TriggerFloat = 0.5f;
        Host.Step(2);
        // Mode 0 is never changed by the trigger.
        Assert.Equal(0, gun.m_fireSelectorMode);
    }

    [Fact]
    public void BarrelcShowsTheMountedPartOnlyWhileThePlateIsTurnedUnder45()
    {
        barrelc b = Make<barrelc>();
        FVRFireArmAttachment part = Make<FVRFireArmAttachment>();
        part.AttachToMount(b.mount, false);
        GameObject shown = part.AttachmentInterface.gameObject;
        // At 60° the mounted part's interface is hidden. At 30° it shows.
        b.plate.transform.localEulerAngles = new Vector3(0f, 60f, 0f);
        Host.Step();
        Assert.False(shown.activeSelf);
        b.plate.transform.localEulerAngles = new Vector3(0f, 30f, 0f);
        Host.Step();
        Assert.True(shown.activeSelf);
    }

    [Fact]
    public void BarrelchangeLocksTheGunInModeZeroUnlessTheMG3BarrelIsOn()
    {
        barrelchange b = Make<barrelchange>();
        b.gun.m_fireSelectorMode = 2;
        Host.Step();
        // Without an MG3 barrel the mode is forced to 0 every frame. Only the barrel object's name
        // counts.
        Assert.Equal(0, b.gun.m_fireSelectorMode);
        FVRFireArmAttachment mg3 = new GameObject("MG3Barrel(Clone)").AddComponent<FVRFireArmAttachment>();
        mg3.AttachToMount(b.mount, false);
        b.gun.m_fireSelectorMode = 2;
        Host.Step();
        Assert.Equal(2, b.gun.m_fireSelectorMode);
        mg3.DetachFromMount();
        new GameObject("MP5Barrel(Clone)").AddComponent<FVRFireArmAttachment>().AttachToMount(b.mount, false);
        Host.Step();
        Assert.Equal(0, b.gun.m_fireSelectorMode);
    }

    [Fact]
    public void MP9CaseDropsTheCaseAfterASecondOfFullTriggerAndKeepsTheGunInHand()
    {
        MP9Case grip = Make<MP9Case>();
        FVRFireArm gun = new GameObject("MP9").AddComponent<FVRFireArm>();
        FVRFireArmAttachmentMount rail = gun.gameObject.AddComponent<FVRFireArmAttachmentMount>();
        rail.MyObject = gun;
        grip.casehandle.AttachToMount(grip.casemount, false);
        Host.Step();
        // Attaching the case handle hides the case mount until the grip is on a held gun.
        Assert.False(grip.casemount.gameObject.activeSelf);
        grip.Attachment.AttachToMount(rail, false);
        gun.BeginInteraction(Right);
        Right.Input.TriggerFloat = 0.5f;
        Host.Step();
        Assert.True(grip.casemount.gameObject.activeSelf);
        // A half pull moves the trigger model to y = 0.0025.
        Near(0.0025f, grip.trigger.transform.localPosition.y);
        Right.Input.TriggerFloat = 1f;
        Host.Step(40);
        // Letting off resets the timer. 40 frames of full pull are not kept.
        Right.Input.TriggerFloat = 0.5f;
        Host.Step();
        Right.Input.TriggerFloat = 1f;
        Host.Step(45);
        Assert.True(grip.casemount.HasAttachmentsOnIt());
        Host.Step(10);
        // Between 45 and 55 frames of unbroken full pull, about a second, the case drops. The hand
        // stays on the gun.
        Assert.False(grip.casemount.HasAttachmentsOnIt());
        Assert.Null(grip.casehandle.curMount);
        Assert.Same(Right, gun.m_hand);
        Assert.Same(gun, Right.CurrentInteractable);
    }

    private static void Shot()
    {
        // A null gun still counts as a shot for the clocks.
        GM.CurrentSceneSettings.OnShotFired(null);
    }

    // Pushes a clock button past 1° for a frame, then lets it back.
    private static void Tap(GameObject button)
    {
        // 5° is past the 1° press threshold.
        button.transform.localEulerAngles = new Vector3(0f, 0f, 5f);
        Host.Step();
        button.transform.localEulerAngles = Vector3.zero;
        Host.Step();
    }

    [Fact]
    public void ShotClockMPTimesARunOfSetShots()
    {
        ShotClockMP clock = Make<ShotClockMP>();
        clock.shots = 2;
        clock.seconds = 1;
        Tap(clock.setminusandon);
        Assert.True(clock.startBeepPre.activeSelf);
        // Shots before the start beep are not counted.
        Host.Step(45);
        Assert.False(clock.startBeep.activeSelf);
        Shot();
        Host.Step(10);
        Assert.True(clock.startBeep.activeSelf);
        Assert.False(clock.startBeepPre.activeSelf);
        Host.Step(50);
        // About a second into the run.
        Assert.StartsWith("00:01:", clock.timerText.text);
        Shot();
        Shot();
        Host.Step();
        Assert.True(clock.timerStarted);
        Shot();
        Host.Step();
        // With shots = 2 the run is still on after two shots and stops on the third.
        Assert.False(clock.timerStarted);
        Assert.False(clock.startBeep.activeSelf);
    }

    [Fact]
    public void ShotClockMPStartedAgainDuringARunCountsEachShotOnce()
    {
        ShotClockMP clock = Make<ShotClockMP>();
        clock.shots = 2;
        clock.seconds = 0;
        Tap(clock.setminusandon);
        // A second start during a run must not make a shot count twice.
        Tap(clock.setminusandon);
        Shot();
        Shot();
        Host.Step();
        Assert.True(clock.timerStarted);
        Shot();
        Host.Step();
        Assert.False(clock.timerStarted);
    }

    [Fact]
    public void ShotClockMPButtonsStepOncePerPressWrapAndARunStopsAfterAMinute()
    {
        ShotClockMP clock = Make<ShotClockMP>();
        Tap(clock.menuplus);
        Host.Step();
        Assert.Equal("Shot", clock.modesText.text);
        Assert.True(clock.textmode1.activeSelf);
        clock.setplus.transform.localEulerAngles = new Vector3(0f, 0f, 5f);
        // A button held for three frames steps once: 1→2.
        Host.Step(3);
        Assert.Equal(2f, clock.shots);
        clock.setplus.transform.localEulerAngles = Vector3.zero;
        Tap(clock.setminusandon);
        Tap(clock.setminusandon);
        // Stepping down wraps the count: 2→1→99.
        Assert.Equal(99f, clock.shots);
        Tap(clock.menuminus);
        Tap(clock.menuminus);
        Host.Step();
        Assert.Equal("Secs", clock.modesText.text);
        // Disabling resets the menu to 0.
        clock.enabled = false;
        Assert.Equal(0f, clock.menu);
        clock.enabled = true;
        Tap(clock.setminusandon);
        // 3000 frames × 0.02 s = 60 s: still running. It stops within the next 200.
        Host.Step(3000);
        Assert.True(clock.timerStarted);
        Host.Step(200);
        Assert.False(clock.timerStarted);
    }

    private static SCshutDown Button(ShotClockMP2 clock, string role)
    {
        SCshutDown b = new GameObject(role).AddComponent<SCshutDown>();
        b.col = b.gameObject.AddComponent<BoxCollider>();
        b.powersw = new GameObject("power");
        // A power switch at 60° means powered. At 0° the button is dead.
        b.powersw.transform.localEulerAngles = new Vector3(60f, 0f, 0f);
        b.but = new GameObject("flip").AddComponent<AR15HandleSightFlipper>();
        b.SCMP2 = clock;
        // The role flag is set by name, so role must match a public bool on SCshutDown.
        Set(b, role, true);
        Flip(b, false);
        return b;
    }

    // The flip sight pushed home (at its end rotation, small aperture) or sprung back.
    private static void Flip(SCshutDown b, bool down)
    {
        b.but.m_isLargeAperture = !down;
        // Pushed home, the sight sits at end rotation 0 with the small aperture.
        b.but.m_flipsightEndRotX = down ? 0f : 10f;
    }

    private static void Press(SCshutDown b)
    {
        Flip(b, true);
        // Three frames down and two up make one press.
        Host.Step(3);
        Flip(b, false);
        Host.Step(2);
    }

    [Fact]
    public void ShotClockMP2RecordsASplitPerShotAndItsButtonsBrowseThem()
    {
        ShotClockMP2 clock = Make<ShotClockMP2>();
        clock.seconds = 1;
        SCshutDown menuPlus = Button(clock, "isMenuPlus");
        SCshutDown setPlus = Button(clock, "isSecPlus");
        SCshutDown start = Button(clock, "isSecMinusAndStart");
        Flip(start, true);
        Host.Step(2);
        Assert.True(clock.startBeepPre.activeSelf);
        Host.Step(55);
        Assert.True(clock.startBeep.activeSelf);
        Host.Step(50);
        Shot();
        Host.Step(50);
        Shot();
        // The start beep and each shot roughly a second apart give splits 00, 01 and 02.
        Assert.Equal(new[] { "00", "01", "02" }, clock.secL);
        Flip(start, false);
        Host.Step(2);
        Assert.False(clock.timerStarted);
        Shot();
        // Shots after the run has stopped are not recorded.
        Assert.Equal(3, clock.minL.Count);
        Press(menuPlus);
        Assert.Equal("Sets", clock.modesText.text);
        Assert.Equal("0=00:00:00", clock.setsText.text);
        Press(setPlus);
        // Each press steps the shown set: 0, then 1 and 2.
        Assert.StartsWith("1=00:01:", clock.setsText.text);
        Press(start);
        Press(start);
        Assert.StartsWith("2=00:02:", clock.setsText.text);
    }

    [Fact]
    public void SCshutDownWorksOnlyWhilePoweredAndShotClockMP2StopsAfterFiveMinutes()
    {
        ShotClockMP2 clock = Make<ShotClockMP2>();
        SCshutDown menuMinus = Button(clock, "isMenuMinus");
        SCshutDown start = Button(clock, "isSecMinusAndStart");
        menuMinus.powersw.transform.localEulerAngles = Vector3.zero;
        Press(menuMinus);
        // Unpowered, the collider goes off and presses do nothing.
        Assert.False(menuMinus.col.enabled);
        Assert.Equal(0f, clock.menu);
        menuMinus.powersw.transform.localEulerAngles = new Vector3(60f, 0f, 0f);
        Press(menuMinus);
        Assert.True(menuMinus.col.enabled);
        // From 0, menu minus wraps to 2.
        Assert.Equal(2f, clock.menu);
        Press(menuMinus);
        Press(menuMinus);
        Flip(start, true);
        Host.Step(160);
        Assert.True(clock.startBeep.activeSelf);
        // At a 1 s step, 295 frames are 295 s: still running. By 305 s it has stopped at the
        // five-minute limit.
        Time.fixedDeltaTime = 1f;
        Host.Step(295);
        Assert.True(clock.timerStarted);
        Host.Step(10);
        Assert.False(clock.timerStarted);
        Assert.False(clock.startBeep.activeSelf);
    }

    private static DiceD20 Die(Vector3 at)
    {
        DiceD20 die = Make<DiceD20>();
        die.transform.position = at;
        for (int i = 0; i < 20; i++)
        {
            GameObject face = new GameObject("face" + i);
            face.transform.SetParent(die.transform);
            // Twenty face markers, 18° apart, each 5 cm from the centre. Points[i] is face i + 1.
            face.transform.localPosition = Quaternion.Euler(0f, i * 18f, 0f) * new Vector3(0f, 0f, 0.05f);
            die.Points.Add(face);
        }
        die.gameObject.AddComponent<SphereCollider>();
        return die;
    }

    // The die comes to rest on a face: that face's marker lies 1 mm from the reading point.
    private static void Land(DiceD20 die, int face)
    {
        // Faces are numbered from 1.
        die.PointBase.transform.position = die.Points[face - 1].transform.position + new Vector3(0f, 0.001f, 0f);
    }

    [Fact]
    public void DiceD20ReadsTheFaceOnceItSettlesAndClearsItWhenMoved()
    {
        DiceD20 die = Die(new Vector3(0f, 1f, 0f));
        die.Down.transform.SetParent(die.transform);
        die.transform.rotation = Quaternion.Euler(0f, 40f, 0f);
        Land(die, 7);
        Host.Step();
        // Nothing is read on the first frame at rest. The die must stay still for a frame first.
        Assert.False(die.stay);
        Assert.Equal(0, die.num);
        // Down keeps a world-level rotation while the die is turned 40°.
        Near(Vector3.zero, die.Down.transform.eulerAngles);
        Host.Step();
        Assert.True(die.stay);
        Assert.Equal(7, die.num);
        die.transform.position += new Vector3(0.1f, 0f, 0f);
        // Any movement clears the reading and the settled flag.
        Host.Step();
        Assert.False(die.stay);
        Assert.Equal(0, die.num);
        Host.Step();
        Assert.False(die.stay);
        Land(die, 3);
        Host.Step();
        Assert.True(die.stay);
        Assert.Equal(3, die.num);
    }

    private static DiceTower Tower()
    {
        DiceTower tower = Make<DiceTower>();
        // The large aperture means a tower button is up. Setting it false presses the button.
        tower.nextNum.m_isLargeAperture = tower.prewNum.m_isLargeAperture = tower.clearbutt.m_isLargeAperture = true;
        tower.plate.position = new Vector3(0f, 1f, 0f);
        return tower;
    }

    private static void Drop(DiceTower tower, DiceD20 die)
    {
        Host.Send(tower.gameObject, "OnTriggerEnter", die.GetComponent<Collider>());
    }

    [Fact]
    public void DiceTowerScoresSettledDiceAndBlowsUpAtTheTarget()
    {
        DiceTower tower = Tower();
        tower.nextNum.m_isLargeAperture = false;
        Host.Step();
        tower.nextNum.m_isLargeAperture = false;
        Host.Step();
        // Two presses of next take the target to 3. The button springs back, with one sound per
        // press.
        Assert.Equal("3", tower.tarScore.text);
        Assert.True(tower.nextNum.m_isLargeAperture);
        Assert.Equal(2, SM.Played.Count);
        DiceD20 die = Die(new Vector3(0f, 1f, 0f));
        Land(die, 7);
        Drop(tower, die);
        Host.Step(100);
        // A settled die is scored between 100 and 130 frames after it arrives.
        Assert.Equal(0, tower.score);
        Host.Step(30);
        Assert.Equal(7, tower.score);
        // Reaching the target lights the fuse. The explosion comes between 115 and 130 frames
        // later, and then the score resets.
        Assert.True(tower.fuzesound.activeSelf);
        Object.Destroy(die.gameObject);
        Host.Step(115);
        Assert.Null(GameObject.Find("explode(Clone)"));
        Host.Step(15);
        Assert.NotNull(GameObject.Find("explode(Clone)"));
        Assert.Equal(0, tower.score);
        Assert.False(tower.fuzesound.activeSelf);
    }

    [Fact]
    public void DiceTowerWaitsForTheLastArrivalScoresEachVisitOnceAndKeepsTheTargetIn1To100()
    {
        DiceTower tower = Tower();
        tower.prewNum.m_isLargeAperture = false;
        Host.Step();
        // The target cannot go below 1 or above 100.
        Assert.Equal(1, tower.setNum);
        tower.setNum = 100;
        tower.nextNum.m_isLargeAperture = false;
        Host.Step();
        Assert.Equal(100, tower.setNum);
        DiceD20 a = Die(new Vector3(0f, 1f, 0f)), b = Die(new Vector3(0.05f, 1f, 0f));
        Land(a, 7);
        Land(b, 5);
        Drop(tower, a);
        Host.Step(100);
        Drop(tower, b);
        Host.Step(100);
        // The wait restarts when a later die arrives, so nothing is scored 100 frames after die b.
        Assert.Equal(0, tower.score);
        Host.Step(30);
        // 7 + 5 = 12.
        Assert.Equal(12, tower.score);
        a.transform.position = new Vector3(0f, 1f, 1f);
        Host.Step(2);
        // A die carried out of the tower is dropped from Dices.
        Assert.Single(tower.Dices);
        a.transform.position = new Vector3(0f, 1f, 0f);
        Land(a, 2);
        Drop(tower, a);
        Host.Step(200);
        // Coming back counts as a new visit: 12 + 2 = 14.
        Assert.Equal(14, tower.score);
        tower.clearbutt.m_isLargeAperture = false;
        Host.Step();
        Assert.Equal(0, tower.score);
    }

    private static int Spawned(string name)
    {
        int n = 0;
        // FindObjectsOfType returns active objects only.
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
            if (t.name == name + "(Clone)")
                n++;
        return n;
    }

    // A container on the ground in front of the player, within reach of both hands.
    private static RandomLoot Loot(bool big = false)
    {
        RandomLoot loot = Make<RandomLoot>();
        loot.big = big;
        loot.transform.position = new Vector3(0f, 1f, 0f);
        loot.point.position = new Vector3(0f, 1.5f, 0f);
        // The loot sound starts off, so the test can see when it turns on.
        loot.audiolooting.SetActive(false);
        return loot;
    }

    [Fact]
    public void RandomLootSpawnsItsItemsOneByOneWhileOpenAndAHandIsNear()
    {
        GameObject food = new GameObject("food");
        foreach (string id in new[] { "EFT BeefCan", "EFT MRE", "EFT Kolbasa", "EFT WatterBottle", "EFT JuiceBox Green", "EFT JuiceBox Red", "EFT JuiceBox Yellow" })
            IM.SpawnerPrefabs[id] = food;
        // With seed 20 the roll gives type 1 and three items.
        Host.Seed(20);
        RandomLoot loot = Loot();
        Host.Step(101);
        Assert.Equal(1, loot.type);
        Assert.Equal(3, loot.amont);
        // 60° counts as open.
        loot.rot.transform.localEulerAngles = new Vector3(60f, 0f, 0f);
        Host.Step(95);
        Assert.True(loot.audiolooting.activeSelf);
        Assert.Equal(0, Spawned("food"));
        Host.Step(10);
        // The first item appears between 95 and 105 frames after opening, at point.
        Assert.Equal(1, Spawned("food"));
        Near(loot.point.position, GameObject.Find("food(Clone)").transform.position);
        Host.Step(50);
        // Moving three units from the hands pauses the looting and its sound.
        loot.transform.position = new Vector3(0f, 1f, 3f);
        Host.Step();
        Assert.False(loot.audiolooting.activeSelf);
        loot.transform.position = new Vector3(0f, 1f, 0f);
        Host.Step(95);
        Assert.Equal(1, Spawned("food"));
        Host.Step(120);
        // The remaining two items come after the hands are back, and no more follow.
        Assert.Equal(3, Spawned("food"));
        Assert.False(loot.audiolooting.activeSelf);
        Host.Step(200);
        Assert.Equal(3, Spawned("food"));
    }

    [Fact]
    public void RandomLootIsSpoiledIfOpenedEarlyPicksWholeTablesAndRollsEveryCategory()
    {
        RandomLoot early = Loot(), ammo = Loot();
        early.rot.transform.localEulerAngles = new Vector3(60f, 0f, 0f);
        Host.Step();
        string[] ids = { "545x39mmCartridgeAP", "556x45mmCartridgeAP", "762x54mmRCartridgeAP", "9x39mmCartridgeAP", "23x75mmR_Buckshot", "23x75mmR_Flash", "12GaugeShellDragonsBreath" };
        foreach (string id in ids)
            IM.SpawnerPrefabs[id] = new GameObject(id);
        // A container opened before its roll is marked looted, and its count stays as set.
        early.amont = 3;
        ammo.type = 3;
        // An opened container spends its whole count. Over 3100 frames all 30 ammo items have
        // appeared.
        ammo.amont = 30;
        Host.Step(100);
        ammo.rot.transform.localEulerAngles = new Vector3(60f, 0f, 0f);
        Host.Step(3100);
        Assert.True(early.isalreadylooted);
        Assert.Equal(3, early.amont);
        Assert.Equal(0, ammo.amont);
        Assert.True(Spawned(ids[6]) > 0);
        List<RandomLoot> small = new List<RandomLoot>(), big = new List<RandomLoot>();
        // Forty of each, so every type is likely to turn up: small containers roll 1–4, big ones
        // 1–7.
        for (int i = 0; i < 40; i++)
        {
            small.Add(Loot());
            big.Add(Loot(true));
        }
        Host.Step();
        Assert.All(small, l => Assert.InRange(l.type, 1, 4));
        Assert.All(big, l => Assert.InRange(l.type, 1, 7));
        Assert.Contains(small, l => l.type == 4);
        Assert.Contains(big, l => l.type == 7);
    }

    private static FVRPhysicalObject Loose(Vector3 at)
    {
        FVRPhysicalObject item = new GameObject("item").AddComponent<FVRPhysicalObject>();
        item.gameObject.AddComponent<Rigidbody>();
        item.gameObject.AddComponent<BoxCollider>();
        item.transform.position = at;
        return item;
    }

    private static void Touch(Component zone, FVRPhysicalObject item, string message)
    {
        Host.Send(zone.gameObject, message, item.GetComponent<Collider>());
    }

    [Fact]
    public void SlotareaHoldsWhatIsLetGoNearAHandAndFreesWhatIsCarriedOut()
    {
        Slotarea zone = Make<Slotarea>();
        Vector3 hand = Right.transform.position;
        // Let go 0.1 from the hand, an object is held in place. At 0.5 it falls.
        FVRPhysicalObject near = Loose(hand + new Vector3(0f, 0f, 0.1f)), away = Loose(hand + new Vector3(0f, 0f, 0.5f));
        Touch(zone, near, "OnTriggerStay");
        Touch(zone, away, "OnTriggerStay");
        Host.Step(10);
        Rigidbody rb = near.GetComponent<Rigidbody>();
        Assert.Same(zone.parent.transform, near.transform.parent);
        Assert.True(rb.isKinematic);
        Assert.False(rb.useGravity);
        Near(hand.y, near.transform.position.y);
        Assert.Null(away.transform.parent);
        Assert.True(away.transform.position.y < hand.y - 0.01f);
        near.BeginInteraction(Right);
        Touch(zone, near, "OnTriggerExit");
        // Carried out, it is unparented and given gravity and a non-kinematic body again.
        Assert.Null(near.transform.parent);
        Assert.False(rb.isKinematic);
        Assert.True(rb.useGravity);
    }

    [Fact]
    public void SlotareaLeavesHeldAndSlottedObjectsAndKeepsAFrozenOneThatIsPushedOut()
    {
        Slotarea zone = Make<Slotarea>();
        FVRPhysicalObject held = Loose(Right.transform.position), slotted = Loose(Left.transform.position);
        held.BeginInteraction(Right);
        slotted.BeginInteraction(Left);
        slotted.EndInteractionIntoInventorySlot(Left, new GameObject("slot").AddComponent<FVRQuickBeltSlot>());
        Touch(zone, held, "OnTriggerStay");
        Touch(zone, slotted, "OnTriggerStay");
        // Held or slotted objects are never taken.
        Assert.Null(held.transform.parent);
        Assert.Null(slotted.transform.parent);
        held.EndInteraction(Right);
        Touch(zone, held, "OnTriggerStay");
        Touch(zone, held, "OnTriggerExit");
        // Pushed out without being held, a frozen object stays kinematic.
        Assert.True(held.GetComponent<Rigidbody>().isKinematic);
    }

    [Fact]
    public void Slotarea1HoldsAnyLooseObjectInsideAndFreesWhatIsCarriedOut()
    {
        Slotarea1 zone = Make<Slotarea1>();
        FVRPhysicalObject item = Loose(new Vector3(0f, 1f, 3f));
        Rigidbody rb = item.GetComponent<Rigidbody>();
        // Slotarea1 takes any loose object inside, with no hand nearby needed.
        Touch(zone, item, "OnTriggerStay");
        Assert.Same(zone.parent.transform, item.transform.parent);
        Assert.True(rb.isKinematic);
        Assert.False(rb.useGravity);
        zone.parent.transform.position += Vector3.right;
        Host.Step(10);
        // Held objects ride along with parent.
        Near(new Vector3(1f, 1f, 3f), item.transform.position);
        item.BeginInteraction(Left);
        Touch(zone, item, "OnTriggerExit");
        Assert.Null(item.transform.parent);
        Assert.False(rb.isKinematic);
        Assert.True(rb.useGravity);
    }
}
