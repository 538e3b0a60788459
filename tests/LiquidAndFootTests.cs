/*
 * Drives the liquid, bottle, face, foot-placement and post-processing behaviours through the Scene
 * base: Make creates a component, Host.Step advances the simulation one or more steps, and each
 * test then asserts on transforms, materials, animator weights or fields. Animator state
 * behaviours are created with ScriptableObject.CreateInstance and called directly with hand-made
 * AnimatorStateInfo values, so each test picks the normalized time. Walker builds the shared rig
 * that the three foot tests use.
 */
using System;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.PostProcessing.Utilities;
using Xunit;

// Tests of the liquid, bottle, foot-placement and post-processing scripts.
public class LiquidAndFootTests : Scene
{
    /// <summary>
    /// Fully opaque pure colours, so the equality asserts on start colour and bottle colour compare
    /// exact components.
    /// </summary>
    private static readonly Color Red = new Color(1f, 0f, 0f, 1f);
    private static readonly Color Green = new Color(0f, 1f, 0f, 1f);

    [Fact]
    public void PsColorFollowsTheBottleColour()
    {
        BottleSmash bottle = Make<BottleSmash>();
        GameObject piece = new GameObject("piece");
        piece.transform.SetParent(bottle.transform);
        ParticleSystem ps = piece.AddComponent<ParticleSystem>();
        // PS_Color sits on a child of the bottle and is expected to pick up the parent bottle's
        // colour; switching to Green and stepping again checks that the copy repeats every step,
        // not only at start.
        piece.AddComponent<PS_Color>();
        bottle.color = Red;
        Host.Step();
        Assert.Equal(Red, ps.main.startColor.color);
        bottle.color = Green;
        Host.Step();
        Assert.Equal(Green, ps.main.startColor.color);
    }

    [Fact]
    public void DemoRotationTurnsTowardTheBottleDirectionAtItsSpeed()
    {
        BottleSmash bottle = Make<BottleSmash>();
        DemoRotation demo = bottle.gameObject.AddComponent<DemoRotation>();
        Host.Step();
        Vector3 dir = bottle.GetRandomRotation();
        float before = Vector3.Angle(Vector3.forward, dir);
        // After one step the object has turned 0.6 degrees and after ten steps 6, so a fixed 0.6
        // degrees per step is expected, with 0.01 of tolerance for float drift.
        Near(0.6f, Quaternion.Angle(Quaternion.identity, demo.transform.rotation));
        Host.Step(9);
        Near(6f, Quaternion.Angle(Quaternion.identity, demo.transform.rotation), 0.01f);
        // GetRandomRotation must return the same direction across calls, otherwise the angle
        // comparison below would be against a moving target.
        Assert.Equal(dir, bottle.GetRandomRotation());
        // Ending more than 3 degrees closer to dir than at the start, after 6 degrees of turning
        // in all, shows the turn heads toward the bottle's direction.
        Assert.True(Vector3.Angle(demo.transform.forward, dir) < before - 3f);
    }

    [Fact]
    public void ResetColorsSwapsTheColourAndRefillsEachPeriod()
    {
        ResetColors reset = Make<ResetColors>();
        reset.timeout = 0.09f;
        reset.Color1 = Red;
        reset.Color2 = Green;
        reset.LVA.level = 0.3f;
        // With a 0.09 timeout, four steps must not yet trigger a reset, so the level set by hand
        // survives; the fifth step is the one in which the timeout expires.
        Host.Step(4);
        Assert.Equal(0.3f, reset.LVA.level);
        Host.Step();
        Assert.Equal(Red, reset.BS.color);
        Assert.Equal(1f, reset.LVA.level);
        // Draining by hand again and stepping five more times checks a second period: the colour
        // alternates to Color2 and the level is refilled to 1 again.
        reset.LVA.level = 0.3f;
        Host.Step(5);
        Assert.Equal(Green, reset.BS.color);
        Assert.Equal(1f, reset.LVA.level);
    }

    [Fact]
    public void LiquidPoolGrowsFadesOnItsOwnMaterialAndGoes()
    {
        LiquidPool pool = Make<LiquidPool>();
        MeshRenderer mr = pool.gameObject.AddComponent<MeshRenderer>();
        // Captured before the pool runs: later the renderer must hold a different material whose
        // alpha fades while this one keeps alpha 1.
        Material shared = mr.material;
        pool.timeToComplete = 0.09f;
        Host.Step(4);
        float size = pool.transform.localScale.x;
        // The bounds allow the x scale anywhere from half of 8/9 up to 8/9 after four steps, and z
        // must equal x, so the pool grows evenly across the floor plane.
        Assert.InRange(size, 0.5f * 8f / 9f, 8f / 9f);
        Assert.Equal(size, pool.transform.localScale.z);
        Host.Step(2);
        Assert.NotSame(shared, mr.material);
        Assert.InRange(mr.material.color.a, 0.8f, 0.95f);
        Assert.Equal(1f, shared.color.a);
        Host.Step(5);
        // Eleven steps in all past a 0.09 completion time, the pool object is expected destroyed,
        // which Unity's overloaded bool conversion reports as false.
        Assert.False(pool);
    }

    [Fact]
    public void ForceTestPushesTheLiquidOnceAndTheSloshDiesAway()
    {
        ForceTest test = Make<ForceTest>();
        test.gameObject.AddComponent<MeshRenderer>();
        test.gameObject.AddComponent<LiquidVolumeAnimator>();
        // A single push along +x; AddForce reading false within five steps shows the flag is
        // consumed after one use.
        test.force = new Vector3(1f, 0f, 0f);
        test.AddForce = true;
        Host.Step(5);
        Assert.False(test.AddForce);
        Material mat = test.GetComponent<MeshRenderer>().material;
        Assert.True(mat.GetFloat("_SloshX") > 0.05f);
        // 300 more steps must damp _SloshX below 0.001 while _Level stays 1, so the force moves
        // only the slosh and never the fill.
        Host.Step(300);
        Assert.True(Math.Abs(mat.GetFloat("_SloshX")) < 0.001f);
        Assert.Equal(1f, mat.GetFloat("_Level"));
    }

    [Fact]
    public void FaceUpdateHoldsTheFaceLayerWhileTheMouseIsDownThenDecays()
    {
        FaceUpdate face = Make<FaceUpdate>();
        Animator anim = face.gameObject.AddComponent<Animator>();
        // With delayWeight 0.1 the weight is pinned at 1 while button 0 is held; after release,
        // 0.81 is 0.9 × 0.9, what two steps that each keep nine tenths of the weight would leave.
        face.delayWeight = 0.1f;
        Host.PressMouse(0);
        Host.Step();
        Assert.Equal(1f, anim.GetLayerWeight(1));
        Host.ReleaseMouse(0);
        Host.Step(2);
        Near(0.81f, anim.GetLayerWeight(1), 1e-5f);
    }

    /// <summary>
    /// Puts two FootPlacementData on one object: the first keeps its default limb id and the second
    /// is set to RIGHT_FOOT, so tests tell the feet apart by the returned references.
    /// </summary>
    private static Animator Walker(out FootPlacementData left, out FootPlacementData right)
    {
        GameObject go = new GameObject("walker");
        Animator anim = go.AddComponent<Animator>();
        go.AddComponent<MecFootPlacer>();
        left = go.AddComponent<FootPlacementData>();
        right = go.AddComponent<FootPlacementData>();
        right.mFootID = FootPlacementData.LimbID.RIGHT_FOOT;
        return anim;
    }

    [Fact]
    public void IdleUpdateLiftsTheFeetAndLengthensTheRayAfterAQuarter()
    {
        Animator anim = Walker(out FootPlacementData left, out FootPlacementData right);
        // Entering locomotion and stepping 25 times first raises the foot IK weights, so idle
        // starts from raised weights.
        ScriptableObject.CreateInstance<LocomotionUpdate>().OnStateEnter(anim, new AnimatorStateInfo(), 0);
        Host.Step(25);
        IdleUpdate idle = ScriptableObject.CreateInstance<IdleUpdate>();
        idle.OnStateEnter(anim, new AnimatorStateInfo(), 0);
        Host.Step(10);
        // Ten idle steps leave 0.6 and 25 leave the right foot at 0; together with the locomotion
        // test's 0.4 after ten steps, this fits a change of 0.04 per step in each direction.
        Near(0.6f, anim.GetIKPositionWeight(AvatarIKGoal.LeftFoot));
        Host.Step(15);
        Assert.Equal(0f, anim.GetIKPositionWeight(AvatarIKGoal.RightFoot));
        // Normalized time 0.2 leaves the right foot's extra ray length at 0, while 1.2 sets both
        // feet to 0.5.
        idle.OnStateUpdate(anim, new AnimatorStateInfo("idle", 0.2f), 0);
        Assert.Equal(0f, right.mExtraRayDistanceCheck);
        idle.OnStateUpdate(anim, new AnimatorStateInfo("idle", 1.2f), 0);
        Assert.Equal(0.5f, left.mExtraRayDistanceCheck);
        Assert.Equal(0.5f, right.mExtraRayDistanceCheck);
    }

    [Fact]
    public void LocomotionUpdatePlantsEachFootInItsHalfOfTheLoop()
    {
        Animator anim = Walker(out FootPlacementData left, out FootPlacementData right);
        // A LEFT_HAND entry checks that a non-foot limb gets a transition time of 0.05 rather than
        // a ray change.
        FootPlacementData hand = anim.gameObject.AddComponent<FootPlacementData>();
        hand.mFootID = FootPlacementData.LimbID.LEFT_HAND;
        LocomotionUpdate loco = ScriptableObject.CreateInstance<LocomotionUpdate>();
        loco.OnStateEnter(anim, new AnimatorStateInfo(), 0);
        Host.Step(10);
        Near(0.4f, anim.GetIKPositionWeight(AvatarIKGoal.LeftFoot));
        anim.SetFloat("speed", 1f);
        // Time 2.6 has fraction 0.6, in the second half of the loop, giving left 0.7 and right
        // -0.2; at 3.1, fraction 0.1, the two values swap.
        loco.OnStateUpdate(anim, new AnimatorStateInfo("walk", 2.6f), 0);
        Assert.Equal(0.7f, left.mExtraRayDistanceCheck);
        Assert.Equal(-0.2f, right.mExtraRayDistanceCheck);
        Near(0.05f, hand.mTransitionTime, 1e-6f);
        loco.OnStateUpdate(anim, new AnimatorStateInfo("walk", 3.1f), 0);
        Assert.Equal(-0.2f, left.mExtraRayDistanceCheck);
        Assert.Equal(0.7f, right.mExtraRayDistanceCheck);
    }

    [Fact]
    public void PelvisSetAndUnsetSwitchThePelvisAdjustment()
    {
        Animator anim = Walker(out FootPlacementData left, out FootPlacementData right);
        MecFootPlacer placer = anim.GetComponent<MecFootPlacer>();
        // Both behaviours act in OnStateEnter alone, so the flag flips at once with no step
        // between calls.
        ScriptableObject.CreateInstance<PelvisSet>().OnStateEnter(anim, new AnimatorStateInfo(), 0);
        Assert.True(placer.mAdjustPelvisVertically);
        ScriptableObject.CreateInstance<PelvisUnset>().OnStateEnter(anim, new AnimatorStateInfo(), 0);
        Assert.False(placer.mAdjustPelvisVertically);
    }

    [Fact]
    public void MaterialFactoryCachesOneMaterialPerShaderUntilDisposed()
    {
        // Registers the shader name so lookup succeeds; an unregistered name must throw
        // ArgumentException instead of returning null.
        Shader.Available.Add("Hidden/Post FX/Bloom");
        MaterialFactory factory = new MaterialFactory();
        Material bloom = factory.Get("Hidden/Post FX/Bloom");
        // A second Get with the same name returns the cached instance, named with the PostFX
        // prefix and marked DontSave.
        Assert.Same(bloom, factory.Get("Hidden/Post FX/Bloom"));
        Assert.Equal("PostFX - Bloom", bloom.name);
        Assert.Equal(HideFlags.DontSave, bloom.hideFlags);
        Assert.Throws<ArgumentException>(() => factory.Get("Hidden/Post FX/Missing"));
        // Dispose destroys the cached material, which is gone after the next step; Get then builds
        // a fresh one rather than returning the dead reference.
        factory.Dispose();
        Host.Step();
        Assert.False(bloom);
        Assert.NotSame(bloom, factory.Get("Hidden/Post FX/Bloom"));
    }

    [Fact]
    public void FocusPullerSpringsTheFocusToTheTargetDepth()
    {
        FocusPuller puller = Make<FocusPuller>();
        PostProcessingController controller = puller.GetComponent<PostProcessingController>();
        // The focus settles at 5, the target's z, not at the straight-line distance of about 5.83
        // to (3, 0, 5).
        puller.target.position = new Vector3(3f, 0f, 5f);
        Host.Step();
        // After one step the focus has moved only slightly from 10 toward 5, to the value written
        // here, so the change is gradual.
        Near(10f - 0.02f * 10f / 1.44f, controller.depthOfField.focusDistance);
        Host.Step(100);
        Near(5f, controller.depthOfField.focusDistance);
        // offset adds to the target depth: 1 moves the settled focus from 5 to 6.
        puller.offset = 1f;
        Host.Step(100);
        Near(6f, controller.depthOfField.focusDistance);
        // Setting speed to 0 reads back 0.01, so the property keeps speed at a positive floor.
        puller.speed = 0f;
        Assert.Equal(0.01f, puller.speed);
    }
}
