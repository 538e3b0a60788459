using EvviLia;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

// Tests of the plain Unity sample scripts: camera, key toggle, scenes, rotation, wheels, forces.
public class PlainUnityScriptsTests : Scene
{
    [Fact]
    public void CameraControllerLooksAtTheTargetAndClosesPartOfTheGap()
    {
        CameraController cam = Make<CameraController>();
        cam.gameObject.AddComponent<Camera>();
        // Each frame the camera closes a tenth of the gap to target + mDistance, (10, 0, -5). One
        // step gives (1, 0, -0.5).
        cam.mTarget.transform.position = new Vector3(10f, 0f, 0f);
        cam.mDistance = new Vector3(0f, 0f, -5f);
        Host.Step();
        Near(new Vector3(1f, 0f, -0.5f), cam.transform.position);
        // It yaws 90° to look along +x at the target.
        Near(new Vector3(0f, 90f, 0f), cam.transform.eulerAngles);
    }

    [Fact]
    public void GameObjectByButtonFlipsTheTargetOncePerPress()
    {
        GameObjectByButton button = Make<GameObjectByButton>();
        Set(button, "key", KeyCode.UpArrow);
        GameObject target = new GameObject("target");
        Set(button, "target", target);
        // Holding the key for three frames toggles once. A new press toggles again.
        Host.Press(KeyCode.UpArrow);
        Host.Step(3);
        Assert.False(target.activeSelf);
        Host.Release(KeyCode.UpArrow);
        Host.Press(KeyCode.UpArrow);
        Host.Step();
        Assert.True(target.activeSelf);
    }

    private static int LoadWith(string label)
    {
        // Loading a scene removes the loader (checked at 630), so each click needs a new one.
        new GameObject("loader").AddComponent<SceneLoader>();
        Host.Click(label);
        Host.Step();
        return Application.loadedLevel;
    }

    [Fact]
    public void SceneLoaderCyclesTheScenesAfterTheFirst()
    {
        // Scene 0 is skipped: with four scenes, Next goes 1→2→3→1 and Back goes 2→1→3.
        Application.levelCount = 4;
        Assert.Equal(1, LoadWith("Next"));
        Assert.Equal(2, LoadWith("Next"));
        Assert.Equal(1, LoadWith("Back"));
        Assert.Equal(3, LoadWith("Back"));
        Assert.Equal(1, LoadWith("Next"));
        Assert.Null(GameObject.Find("loader"));
    }

    [Fact]
    public void ResetReloadsTheFirstScene()
    {
        Application.levelCount = 3;
        Application.LoadLevel(2);
        Host.Step();
        Reset reset = Make<Reset>();
        reset.ResetScene();
        Host.Step();
        Assert.Equal(0, Application.loadedLevel);
        // Loading scene 0 also destroys the Reset object.
        Assert.False(reset);
    }

    [Fact]
    public void RotateTurnsTheChosenAxesEachPhysicsStep()
    {
        Rotate rotate = Make<Rotate>();
        rotate.Speed = 2f;
        // At Speed 2 over five physics steps, z turns 10°.
        Host.Step(5);
        Near(new Vector3(0f, 0f, 10f), rotate.transform.localEulerAngles);
        rotate.Forward = false;
        rotate.Up = true;
        Host.Step(5);
        // Yaw is now applied on top of the existing 10° roll, about the local up axis.
        Near(Quaternion.Euler(0f, 0f, 10f) * Quaternion.AngleAxis(10f, Vector3.up) * Vector3.forward, rotate.transform.forward);
    }

    [Fact]
    public void MoveTracksScrollsTheTextureOnlyWhileMovingAlongX()
    {
        move_tracks tracks = Make<move_tracks>();
        tracks.root = tracks.gameObject.AddComponent<Rigidbody>();
        tracks.root.useGravity = false;
        Host.Step(3);
        // While still, the offset stays 0.
        Assert.Equal(0f, tracks.rend.material.GetTextureOffset("_MainTex").y);
        tracks.root.velocity = new Vector3(-1f, 0f, 0f);
        Host.Step();
        // Moving along x, the offset is Time.time × 0.5.
        Near(Time.time * 0.5f, tracks.rend.material.GetTextureOffset("_MainTex").y);
    }

    [Fact]
    public void MoveWheelsSpinsTheWheelWhileMovingAlongZ()
    {
        move_wheels wheels = Make<move_wheels>();
        wheels.root = wheels.gameObject.AddComponent<Rigidbody>();
        wheels.root.useGravity = false;
        wheels.root.velocity = new Vector3(0f, 0f, 2f);
        Host.Step(3);
        // 2 m/s along z turns the wheel 10° per step, 30° over three. It stops turning when the
        // body stops.
        Near(new Vector3(30f, 0f, 0f), wheels.rot.transform.localEulerAngles, 0.01f);
        wheels.root.velocity = Vector3.zero;
        Host.Step(3);
        Near(new Vector3(30f, 0f, 0f), wheels.rot.transform.localEulerAngles, 0.01f);
    }

    [Fact]
    public void ExampleWheelControllerFeedsTheSpinToTheBlurClamped()
    {
        ExampleWheelController wheel = Make<ExampleWheelController>();
        Rigidbody rb = wheel.gameObject.AddComponent<Rigidbody>();
        rb.useGravity = false;
        wheel.acceleration = 10f;
        Host.Press(KeyCode.UpArrow);
        Host.Step(2);
        // After two frames the motion amount is 0.002.
        Near(0.002f, wheel.motionVectorRenderer.material.GetFloat("_MotionAmount"), 1e-5f);
        Host.Step(200);
        // The motion amount is clamped to ±0.25 however fast the wheel spins.
        Assert.Equal(0.25f, wheel.motionVectorRenderer.material.GetFloat("_MotionAmount"));
        Assert.True(rb.angularVelocity.x < -25f);
        Host.Release(KeyCode.UpArrow);
        Host.Press(KeyCode.DownArrow);
        Host.Step(400);
        Assert.Equal(-0.25f, wheel.motionVectorRenderer.material.GetFloat("_MotionAmount"));
    }

    [Fact]
    public void ForceOnStartPushesOnceInWorldAndLocalSpace()
    {
        GameObject go = new GameObject("pushed");
        // Built inactive, so the force values are in place before Start runs.
        go.SetActive(false);
        ForceOnStart push = go.AddComponent<ForceOnStart>();
        Rigidbody rb = go.GetComponent<Rigidbody>();
        rb.useGravity = false;
        rb.mass = 2f;
        go.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        Set(push, "force", new Vector3(0f, 10f, 0f));
        Set(push, "relativeForce", new Vector3(0f, 0f, 5f));
        go.SetActive(true);
        Host.Step(3);
        // One push: relative (0, 0, 5) at 90° yaw becomes (5, 0, 0) in world space. (5, 10, 0) / 2
        // kg × 0.02 s = (0.05, 0.1, 0), unchanged after three steps.
        Near(new Vector3(0.05f, 0.1f, 0f), rb.velocity);
    }

    [Fact]
    public void RandomMovementWandersOnTheNavMeshNearTheCentre()
    {
        NavMesh.Walkable.Clear();
        // A 6 × 6 walkable patch keeps the walker within ±3 on x and z at y = 0, even though its
        // range of 10 reaches past it.
        NavMesh.Walkable.Add(new Bounds(Vector3.zero, new Vector3(6f, 0f, 6f)));
        GameObject go = new GameObject("walker");
        NavMeshAgent agent = go.AddComponent<NavMeshAgent>();
        RandomMovement walker = go.AddComponent<RandomMovement>();
        walker.centrePoint = new GameObject("centre").transform;
        walker.range = 10f;
        float moved = 0f;
        Vector3 last = go.transform.position;
        for (int i = 0; i < 300; i++)
        {
            Host.Step();
            Vector3 p = go.transform.position;
            moved += Vector3.Distance(p, last);
            last = p;
            Assert.True(Mathf.Abs(p.x) <= 3f && p.y == 0f && Mathf.Abs(p.z) <= 3f, p.ToString());
        }
        // It must actually wander, more than 10 units over 300 frames.
        Assert.True(moved > 10f);
        // The script picks up the agent on its own object.
        Assert.Same(agent, walker.agent);
    }
}
