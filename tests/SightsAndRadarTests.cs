/*
 * Drives each sight, radar, launcher, missile, tool gun and turret script through scripted scenes
 * and checks what it shows or does step by step. The small helpers build the pieces: bare
 * components at set points, collider-backed torsos and gravity-free bodies, trigger contacts, and
 * local pitches that stand for trigger, selector and lever angles. Each test first clears the
 * script's stored target or slots. It then places targets, touches them into the script's lists
 * and steps the host. It asserts on marks, lasers, aims, lists, joints and counters.
 */
using System.Collections.Generic;
using FistVR;
using PrineRen;
using UnityEngine;
using Xunit;

// Tests of the sights, radar, the 2K11 launcher and the tool gun.
public class SightsAndRadarTests : Scene
{
    /// <summary>
    /// Builds a new object with one added component of type T at a world position, so every target,
    /// wall and ground piece starts from a bare object.
    /// </summary>
    private static T At<T>(string name, Vector3 position) where T : Component
    {
        T c = new GameObject(name).AddComponent<T>();
        c.transform.position = position;
        return c;
    }

    /// <summary>
    /// The torso carries a BoxCollider so that Touch has a collider to pass; without it
    /// GetComponent&lt;Collider&gt; would hand the script null.
    /// </summary>
    private static SosigLink Torso(float x, float y, float z)
    {
        SosigLink link = At<SosigLink>("Sosig_Torso", new Vector3(x, y, z));
        link.gameObject.AddComponent<BoxCollider>();
        return link;
    }

    /// <summary>
    /// Gravity is turned off so the body stays where it is placed between steps; the name lets
    /// tests make bodies the radar accepts or rejects.
    /// </summary>
    private static Rigidbody Body(float x, float y, float z, string name = "Body")
    {
        Rigidbody rb = At<Rigidbody>(name, new Vector3(x, y, z));
        rb.useGravity = false;
        rb.gameObject.AddComponent<BoxCollider>();
        return rb;
    }

    // The host's contact: the component's collider touches the object of the script.
    private static void Touch(Component script, Component other, string message = "OnTriggerEnter")
    {
        Host.Send(script.gameObject, message, other.GetComponent<Collider>());
    }

    /// <summary>
    /// Passes when the object's forward axis is within half a degree of the line to the target.
    /// </summary>
    private static void Aimed(GameObject g, Component target)
    {
        Assert.InRange(Vector3.Angle(g.transform.forward, target.transform.position - g.transform.position), 0f, 0.5f);
    }

    /// <summary>
    /// Replaces the whole local rotation with a pitch about x, zeroing y and z, so triggers,
    /// selectors and frames are read by one angle only.
    /// </summary>
    private static void Pitch(GameObject g, float x)
    {
        g.transform.localEulerAngles = new Vector3(x, 0f, 0f);
    }

    [Fact]
    public void Lookat()
    {
        Lookat s = Make<Lookat>();
        s.nearestAI = null;
        // Torsos are found without Touch here; the test expects near first and far only once near
        // is gone.
        SosigLink near = Torso(2, 1, 10), far = Torso(-3, 0, 30);
        Host.Step();
        Assert.False(s.laser.IsOn);
        Assert.False(s.mark.activeSelf);
        Host.Step(30);
        Assert.True(s.laser.IsOn);
        Assert.True(s.mark.activeSelf);
        Near(near.transform.position, s.mark.transform.position, 0.01f);
        Aimed(s.lookAtObj, near);
        Object.Destroy(near.gameObject);
        Host.Step(40);
        Near(far.transform.position, s.mark.transform.position, 0.01f);
        Aimed(s.lookAtObj, far);
        // At z 1200 the last torso is far enough away that mark and laser both go off within two
        // steps.
        far.transform.position = new Vector3(0, 0, 1200);
        Host.Step(2);
        Assert.False(s.mark.activeSelf);
        Assert.False(s.laser.IsOn);
    }

    [Fact]
    public void Lookat2()
    {
        Lookat2 s = Make<Lookat2>();
        s.nearestAI = null;
        SosigLink torso = Torso(2, 1, 10);
        Touch(s, torso);
        // A plain body named "Body" has no SosigLink, so the list is expected to hold only the
        // torso.
        Touch(s, Body(0, 0, 3));
        Assert.Equal(new List<SosigLink> { torso }, s.currentAI);
        Host.Step(30);
        Assert.True(s.laser.IsOn);
        Near(torso.transform.position, s.mark.transform.position, 0.01f);
        Aimed(s.lookAtObj, torso);
        // Destroying the torso must clear it from currentAI and turn the laser and mark off within
        // two steps.
        Object.Destroy(torso.gameObject);
        Host.Step(2);
        Assert.Empty(s.currentAI);
        Assert.False(s.laser.IsOn);
        Assert.False(s.mark.activeSelf);
    }

    [Fact]
    public void SPMK6()
    {
        SPMK6 s = Make<SPMK6>();
        s.nearestAI = null;
        SosigLink torso = Torso(1, 0, 20);
        Touch(s, torso);
        // While the sight is not held the mark stays hidden even with a torso in the list.
        Host.Step(5);
        Assert.False(s.mark.activeSelf);
        s.obj.BeginInteraction(Right);
        Host.Step(5);
        Assert.True(s.mark.activeSelf);
        Near(torso.transform.position, s.mark.transform.position, 0.01f);
        Aimed(s.lookAtObj, torso);
        s.obj.EndInteraction(Right);
        Host.Step();
        Assert.False(s.mark.activeSelf);
        // On release the mark is hidden and parked back at its local origin.
        Near(Vector3.zero, s.mark.transform.localPosition);
    }

    [Fact]
    public void SPMK6MarksOnlyATargetWithin30AndTheCone()
    {
        SPMK6 s = Make<SPMK6>();
        s.nearestAI = null;
        s.obj.BeginInteraction(Right);
        // wide sits 45 degrees off the z axis; far is about 1.4 degrees off but about 40 away,
        // beyond the 30 in the test name.
        SosigLink wide = Torso(10, 0, 10), far = Torso(1, 0, 40);
        Touch(s, wide);
        Touch(s, far);
        Host.Step(10);
        Assert.Equal(new List<SosigLink> { far }, s.linkInAngle);
        Assert.Same(far.transform, s.nearestAI);
        // far is in the cone and is nearestAI, yet its distance keeps the mark hidden.
        Assert.False(s.mark.activeSelf);
        // An exit contact removes wide from currentAI, leaving only far.
        Touch(s, wide, "OnTriggerExit");
        Assert.Equal(new List<SosigLink> { far }, s.currentAI);
    }

    // A held pistol with a live round, two more in its magazine, the selector off 0 and n marks.
    private SPMK6Upgraded Sight(int marks)
    {
        SPMK6Upgraded s = Make<SPMK6Upgraded>();
        s.nearestAI = null;
        Handgun gun = s.gunitself;
        // Points the sight's held object at the pistol itself, so holding the gun counts as
        // holding the sight.
        s.obj = gun;
        gun.Trigger = new GameObject("Trigger").transform;
        gun.Chamber = gun.gameObject.AddComponent<FVRFireArmChamber>();
        gun.Chamber.IsFull = true;
        gun.LoadMag(Mag(0, 0));
        for (int i = 0; i < marks; i++)
            s.marks.Add(new GameObject("Mark"));
        Pitch(s.selector, 30f);
        gun.BeginInteraction(Right);
        return s;
    }

    [Fact]
    public void SPMK6Upgraded()
    {
        SPMK6Upgraded s = Sight(2);
        SosigLink a = Torso(1, 0, 10), b = Torso(-1, 1, 20);
        Touch(s, a);
        Touch(s, b);
        int shots = 0;
        // Counts each fired shot through the scene's event.
        GM.CurrentSceneSettings.ShotFiredEvent += gun => shots++;
        Host.Step();
        // With the trigger at rest nothing is locked.
        Assert.Empty(s.linkInAngle);
        Assert.False(s.marks[1].activeSelf);
        // A pitched trigger gathers locks in touch order, a then b, with one mark per lock;
        // nothing fires while it is held.
        Pitch(s.gunitself.Trigger.gameObject, 20f);
        Host.Step(2);
        Assert.Equal(new List<SosigLink> { a, b }, s.linkInAngle);
        Assert.True(s.marks[1].activeSelf);
        Near(b.transform.position, s.marks[1].transform.position);
        Assert.Equal(0, shots);
        // Releasing the trigger fires the first shot at a; three more steps fire the second,
        // emptying the magazine and clearing ready and the marks.
        Pitch(s.gunitself.Trigger.gameObject, 0f);
        Host.Step();
        Assert.Equal(1, shots);
        Aimed(s.lookAtObj, a);
        Host.Step(3);
        Assert.Equal(2, shots);
        Assert.Equal(0, s.gunitself.Magazine.m_numRounds);
        Assert.False(s.ready);
        Assert.False(s.marks[0].activeSelf);
    }

    [Fact]
    public void SPMK6UpgradedFiresAtNoLockLostBeforeTheRelease()
    {
        SPMK6Upgraded s = Sight(1);
        SosigLink a = Torso(1, 0, 10);
        Touch(s, a);
        int shots = 0;
        GM.CurrentSceneSettings.ShotFiredEvent += gun => shots++;
        Pitch(s.gunitself.Trigger.gameObject, 20f);
        Host.Step(2);
        Assert.Equal(new List<SosigLink> { a }, s.linkInAngle);
        // Moving a to (10, 0, 10) puts it 45 degrees off axis, out of the cone, before the trigger
        // is released.
        a.transform.position = new Vector3(10, 0, 10);
        Host.Step();
        Pitch(s.gunitself.Trigger.gameObject, 0f);
        Host.Step(2);
        Assert.Equal(0, shots);
        // Losing the lock means the release fires nothing and still clears ready.
        Assert.False(s.ready);
    }

    [Fact]
    public void SPMK6UpgradedLocksOnlyClearTargetsInTheConeWithTheSelectorOn()
    {
        SPMK6Upgraded s = Sight(3);
        // The mask holds only layer 9, the wall's layer, so only the wall can block a line of
        // sight.
        s.lm = 1 << 9;
        // The wall's default unit box spans x −0.5 to 0.5 at z 5. Seen from the origin, the line
        // to (0, 0, 15) hits it, while the line to open at (2, 0, 12) crosses z 5 at x ≈ 0.83 and
        // passes.
        At<BoxCollider>("Wall", new Vector3(0, 0, 5)).gameObject.layer = 9;
        SosigLink open = Torso(2, 0, 12);
        Touch(s, open);
        Touch(s, Torso(0, 0, 15));
        // This torso is 45 degrees off axis, outside the cone.
        Touch(s, Torso(10, 0, 10));
        Pitch(s.gunitself.Trigger.gameObject, 20f);
        // With the selector back at 0 nothing locks and the laser point stays on; at 30 only open
        // locks and the laser point goes off.
        Pitch(s.selector, 0f);
        Host.Step(2);
        Assert.Empty(s.linkInAngle);
        Assert.True(s.laserpoint.activeSelf);
        Pitch(s.selector, 30f);
        Host.Step(2);
        Assert.Equal(new List<SosigLink> { open }, s.linkInAngle);
        Assert.False(s.laserpoint.activeSelf);
    }

    // A radar with nothing yet to mark; its mark is the one the missiles look for.
    private static Radar1S91 Radar()
    {
        // The launcher accepts a radar only under this object name, as the countdown test shows.
        Radar1S91 r = Make<Radar1S91>("RadarTriggerTrue");
        r.airtarg = null;
        r.pointing.transform.position = new Vector3(0, 0, 10);
        r.mark.name = "2k11Mark";
        return r;
    }

    [Fact]
    public void Radar1S91()
    {
        Radar1S91 r = Radar();
        r.rotbase.transform.localPosition = new Vector3(0, 0.01f, 0);
        Rigidbody jet = Body(100, 300, 200, "MIG29ATar");
        Host.Step();
        Assert.False(r.mark.activeSelf);
        Assert.False(r.rot.enabled);
        // Before the stay contact the mark is hidden and rot is disabled; six steps after it the
        // mark sits on the jet and rot is on.
        Touch(r, jet, "OnTriggerStay");
        Host.Step(6);
        Assert.True(r.mark.activeSelf);
        Near(jet.transform.position, r.mark.transform.position);
        Aimed(r.lookAtObj, jet);
        Assert.True(r.rot.enabled);
    }

    [Fact]
    public void Radar1S91TracksOnlyHighAirTargetsAndFallsBackToAnF18()
    {
        Radar1S91 r = Radar();
        Rigidbody jet = Body(0, 300, 60, "MIG29ATar");
        // A MIG29ATar at height 100 and a body at 300 with the wrong name are both rejected.
        Touch(r, Body(0, 100, 50, "MIG29ATar"), "OnTriggerStay");
        Touch(r, Body(0, 300, 50), "OnTriggerStay");
        Touch(r, jet, "OnTriggerStay");
        // Touching the same jet twice must leave a single entry.
        Touch(r, jet, "OnTriggerStay");
        Assert.Equal(new List<Rigidbody> { jet }, r.currentAI);
        F18Steak f18 = At<F18Steak>("F18", new Vector3(50, 400, 300));
        // Dropping the jet to height 5 clears the list, and the mark falls back to the F18Steak.
        jet.transform.position = new Vector3(0, 5, 60);
        Host.Step();
        Assert.Empty(r.currentAI);
        Assert.True(r.mark.activeSelf);
        Near(f18.transform.position, r.mark.transform.position);
        f18.transform.position = new Vector3(0, 400, 2500);
        Host.Step(2);
        // The step sits in the loop's increment, so each of twelve checks runs before its own
        // step; the mark must stay hidden all that time.
        for (int i = 0; i < 12; i++, Host.Step())
            Assert.False(r.mark.activeSelf);
    }

    private static Launcher2k11 Launcher()
    {
        Launcher2k11 l = Make<Launcher2k11>();
        // DestroyImmediate removes the radar at once, so no later lookup in the same step can find
        // it; the tests supply their own radar.
        Object.DestroyImmediate(l.radar.gameObject);
        l.radar = null;
        l.missileCurL = l.missileCurR = null;
        l.launchposL.transform.position = new Vector3(-1, 2, 0);
        return l;
    }

    [Fact]
    public void Launcher2k11()
    {
        Launcher2k11 l = Launcher();
        Radar1S91 r = Radar();
        // Gives the radar something to mark through its F18 fallback.
        At<F18Steak>("F18", new Vector3(0, 400, 800));
        Touch(l, r.gameObject.AddComponent<BoxCollider>(), "OnTriggerStay");
        Assert.Same(r, l.radar);
        // After 440 steps the launcher aims at the radar's mark but has not yet launched; 20 more
        // steps spawn a missile clone at the left rail and hide the left geometry.
        Host.Step(440);
        Aimed(l.lookatobj, r.mark.transform);
        Assert.Null(l.missileCurL);
        Assert.True(l.missileGeoL.activeSelf);
        Host.Step(20);
        Assert.Equal("missileprefab(Clone)", l.missileCurL.name);
        Near(new Vector3(-1, 2, 0), l.missileCurL.transform.position);
        Assert.False(l.missileGeoL.activeSelf);
        // cd sits between 9 and 10 just after the launch, and the right slot stays empty.
        Assert.InRange(l.cd, 9f, 10f);
        Assert.Null(l.missileCurR);
    }

    [Fact]
    public void Launcher2k11CountsDownOnlyWhileTheRadarMarks()
    {
        Launcher2k11 l = Launcher();
        Radar1S91 r = Radar();
        r.gameObject.name = "Radar";
        Collider c = r.gameObject.AddComponent<BoxCollider>();
        // A radar under the name "Radar" is not taken, and cd stays at 10.
        Touch(l, c, "OnTriggerStay");
        Assert.Null(l.radar);
        Host.Step(10);
        Assert.Equal(10f, l.cd);
        // The expected pitch is 30·(1 − 0.9^10) = 30 − 30·0.9^10 ≈ 30 − 10.46 = 19.54 degrees.
        Near(30f * (1f - Mathf.Pow(0.9f, 10)), l.frameX.transform.localEulerAngles.x, 0.01f);
        r.gameObject.name = "RadarTriggerTrue";
        Touch(l, c, "OnTriggerStay");
        Host.Step(10);
        // Once renamed the radar is accepted, but with nothing to mark cd still does not move.
        Assert.Same(r, l.radar);
        Assert.False(r.mark.activeSelf);
        Assert.Equal(10f, l.cd);
    }

    // A missile body as the launcher spawns it, with an explosion to leave behind.
    private static Missile2k11 Missile(float countdown)
    {
        GameObject go = new GameObject("Missile");
        // Components added to an inactive object do not run Awake until it is activated, so
        // countdown and explode are set before the missile's own startup runs.
        go.SetActive(false);
        go.AddComponent<Rigidbody>().useGravity = false;
        Missile2k11 m = go.AddComponent<Missile2k11>();
        m.countdown = countdown;
        m.explode = new GameObject("Blast");
        go.SetActive(true);
        return m;
    }

    [Fact]
    public void Missile2k11()
    {
        // The missile is expected to find its target through this object's name.
        GameObject mark = new GameObject("2k11Mark");
        mark.transform.position = new Vector3(20, 5, 60);
        Missile2k11 m = Missile(25f);
        Host.Step(10);
        // Unity's bool conversion is false for a destroyed object, so these checks follow the
        // missile's lifetime.
        Assert.True(m);
        Assert.True(m.locked);
        Assert.True(m.rb.isKinematic);
        Host.Step(100);
        // After 110 steps in all the missile is gone, leaving a blast clone within 2 units of the
        // mark.
        Assert.False(m);
        Near(mark.transform.position, GameObject.Find("Blast(Clone)").transform.position, 2f);
    }

    [Fact]
    public void Missile2k11KicksOffTheRailAndExplodesOnContact()
    {
        Missile2k11 m = Missile(30f);
        Host.Step(3);
        // The missile keeps zero velocity for its first three steps and gains forward z speed by
        // the sixth.
        Assert.Equal(Vector3.zero, m.rb.velocity);
        Host.Step(3);
        Assert.True(m.rb.velocity.z > 0f);
        // Any collision, here with a ground box, destroys the missile and leaves a blast.
        Host.Send(m.gameObject, "OnCollisionEnter", new Collision(At<BoxCollider>("Ground", Vector3.zero), Vector3.zero));
        Host.Step();
        Assert.False(m);
        Assert.NotNull(GameObject.Find("Blast(Clone)"));
    }

    private static ToolGun Gun(float mode)
    {
        ToolGun g = Make<ToolGun>();
        g.objA = g.objB = null;
        // ~0 sets every bit, so the mask covers all layers.
        g.lm = ~0;
        // The lever's local y chooses the mode in these tests: 0 does nothing, 1 hinges, 2 fixes,
        // 3 springs and 4 pushes.
        g.togglelever.transform.localPosition = new Vector3(0, mode, 0);
        return g;
    }

    // One trigger pull from the muzzle at (x, 0, 0), then the trigger back.
    private static void Pull(ToolGun g, float x)
    {
        g.muzzle.position = new Vector3(x, 0, 0);
        Pitch(g.trigger, 20f);
        Host.Step();
        Pitch(g.trigger, 0f);
        Host.Step();
    }

    [Fact]
    public void ToolGun()
    {
        ToolGun g = Gun(1f);
        Rigidbody a = Body(0, 0, 5), b = Body(3, 0, 5);
        // The first pull only stores a as objA; the second, from x 3, hits b and joins b to a.
        Pull(g, 0);
        Assert.Same(a.gameObject, g.objA);
        Assert.Null(b.GetComponent<ConfigurableJoint>());
        Pull(g, 3);
        ConfigurableJoint hinge = b.GetComponent<ConfigurableJoint>();
        Assert.Same(a, hinge.connectedBody);
        Assert.Equal(ConfigurableJointMotion.Locked, hinge.xMotion);
        Assert.Equal(ConfigurableJointMotion.Locked, hinge.zMotion);
        Assert.Same(g.mathinge, b.GetComponent<ToolGunLine>().mat);
        Assert.Null(g.objA);
        Assert.False(g.fix.activeSelf);
        g.togglelever.transform.localPosition = new Vector3(0, 2, 0);
        Pull(g, 0);
        Pull(g, 3);
        Assert.Same(a, b.GetComponent<FixedJoint>().connectedBody);
        g.togglelever.transform.localPosition = new Vector3(0, 3, 0);
        Pull(g, 0);
        Pull(g, 3);
        SpringJoint spring = b.GetComponent<SpringJoint>();
        Assert.Same(a, spring.connectedBody);
        Assert.Equal(25f, spring.spring);
        Assert.Equal(5f, spring.damper);
        g.togglelever.transform.localPosition = new Vector3(0, 4, 0);
        Pull(g, 0);
        // In push mode one pull sets a's velocity to (0, 0, 20).
        Near(new Vector3(0, 0, 20), a.velocity);
        Assert.False(g.spring.activeSelf);
        // Seven equals the pulls made in modes 1 to 4: two, two, two and one.
        Assert.Equal(7, SM.Played.Count);
    }

    [Fact]
    public void ToolGunFiresOncePerPullAndJoinsNothingToItself()
    {
        ToolGun g = Gun(0f);
        Rigidbody a = Body(0, 0, 5);
        Pull(g, 0);
        // In mode 0 a pull leaves SM.Played empty.
        Assert.Empty(SM.Played);
        Assert.False(g.hinge.activeSelf);
        g.togglelever.transform.localPosition = new Vector3(0, 2, 0);
        Pitch(g.trigger, 20f);
        Host.Step(3);
        // Easing the trigger to 7 and back to 20 does not count as a fresh pull, so only one entry
        // is added.
        Pitch(g.trigger, 7f);
        Host.Step();
        Pitch(g.trigger, 20f);
        Host.Step();
        Assert.Single(SM.Played);
        Assert.Same(a.gameObject, g.objA);
        Pitch(g.trigger, 0f);
        Host.Step();
        // Picking a again as the second object must add no joint to itself and clear objA.
        Pull(g, 0);
        Assert.Null(a.GetComponent<FixedJoint>());
        Assert.Null(g.objA);
        // A pull at x 9 hits no body, yet it still brings the count to three.
        Pull(g, 9);
        Assert.Equal(3, SM.Played.Count);
        g.mainobj.BeginInteraction(Right);
        // Holding the gun with the hand trigger pressed drives the trigger model to a pitch of
        // about 90.
        Right.Input.TriggerPressed = true;
        Host.Step();
        Near(90f, g.triggergeo.transform.localEulerAngles.x, 0.1f);
    }

    [Fact]
    public void ToolGunLine()
    {
        Rigidbody a = Body(0, 0, 5), b = Body(3, 0, 5);
        ToolGunLine line = b.gameObject.AddComponent<ToolGunLine>();
        line.objA = a.gameObject;
        line.objB = b.gameObject;
        line.mat = new Material(null);
        // After a step the line renderer carries the given material and an end width of 0.01.
        Host.Step();
        LineRenderer lr = b.GetComponent<LineRenderer>();
        Assert.Same(line.mat, lr.material);
        Assert.Equal(0.01f, lr.endWidth);
        a.transform.position = new Vector3(0, 2, 5);
        Host.Step();
        Near(a.transform.position, lr.GetPosition(0));
        Near(b.transform.position, lr.GetPosition(1));
        // Stepping again must not add a second LineRenderer.
        Assert.Single(b.GetComponents<LineRenderer>());
        Object.Destroy(a.gameObject);
        Host.Step(2);
        // Once objA is destroyed, LR is null within two steps.
        Assert.Null(line.LR);
    }

    [Fact]
    public void FrankenTurret()
    {
        FrankenTurret t = Make<FrankenTurret>();
        // Mask 1 is layer 0, the layer a new GameObject gets, so the ground box counts.
        t.lm = 1;
        t.top.position = new Vector3(0, 1, 0);
        Host.Step();
        Assert.True(t.ani.GetBool("InTheAir"));
        // Ground at z 0.8 clears InTheAir without FallOver.
        BoxCollider ground = At<BoxCollider>("Ground", new Vector3(0, 0, 0.8f));
        Host.Step();
        Assert.False(t.ani.GetBool("InTheAir"));
        Assert.False(t.ani.GetBool("FallOver"));
        // Moving the ground up near top at y 1 sets FallOver; grabbing then sets Grabbed and
        // clears FallOver.
        ground.transform.position = new Vector3(0, 1.2f, 0.53f);
        Host.Step();
        Assert.True(t.ani.GetBool("FallOver"));
        t.obj.BeginInteraction(Right);
        Host.Step();
        Assert.True(t.ani.GetBool("Grabbed"));
        Assert.False(t.ani.GetBool("FallOver"));
    }
}
