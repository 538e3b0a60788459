/*
 * Exercises the food, drink, health and prop scripts by building each component with Make,
 * adjusting transforms, fields and audio clips, advancing frames with Host.Step and delivering
 * physics messages with Host.Send, then asserting on the resulting state. The static helpers
 * prepare shared fixtures: Food removes the food's own meter, Meter builds one with preset levels,
 * and Sig wires a single food into a fresh mouth trigger. Clip, Tilt, Child and Contact supply
 * timed clips, absolute rotations, rail points and named colliders. Order matters in most tests: a
 * meter or trigger is created before the Step that first runs the food, and each assertion
 * reflects only the frames stepped before it.
 */
using FistVR;
using PrineRen;
using UnityEngine;
using Xunit;

// Tests of the food, drink, health and prop scripts.
public class FoodAndPropsTests : Scene
{
    // The mouth point the foods use: 0.2 below the head (at 0, 1.7, 0) along its up axis.
    private static readonly Vector3 Mouth = new Vector3(0f, 1.5f, 0f);

    // A food as it comes into the scene: it finds the meter itself at Start, so the filler goes.
    private static T Food<T>() where T : Component
    {
        // Reflection reads the public field named hAt on whatever T is; GetField returns null for
        // a type without that field, so the GetValue call would throw and this helper only suits
        // food types that declare it.
        T food = Make<T>();
        Object.DestroyImmediate(((Component)typeof(T).GetField("hAt").GetValue(food)).gameObject);
        return food;
    }

    /// <summary>
    /// Presetting both levels to a known value, 50 in the tests, lets a test read exactly how much
    /// one bite or sip moved them.
    /// </summary>
    private static HungryAndThirsty Meter(float hunger, float thirst)
    {
        HungryAndThirsty meter = Make<HungryAndThirsty>();
        meter.levelOfHungry = hunger;
        meter.levelOfThirsty = thirst;
        return meter;
    }

    // The mouth-side trigger for one food, its other food slots empty.
    private static FoodSig Sig(Component food)
    {
        FoodSig sig = Make<FoodSig>();
        // Each of the four slots starts with its own filler component; only the slot whose filler
        // has exactly the food's runtime type receives the food, and the others are nulled, so a
        // Kolbasa fills just the slot that held a Kolbasa.
        foreach (string name in new[] { "BC", "BC2", "K", "WB" })
        {
            System.Reflection.FieldInfo f = typeof(FoodSig).GetField(name);
            Component filler = (Component)f.GetValue(sig);
            Object.DestroyImmediate(filler.gameObject);
            f.SetValue(sig, filler.GetType() == food.GetType() ? food : null);
        }
        // With mouthDistance at 0.1, the tracking test's move of the mouth to (1, 1, 1), about
        // 1.73 from the origin, is far outside reach.
        sig.tempTarg = null;
        sig.mouthDistance = 0.1f;
        return sig;
    }

    /// <summary>
    /// The new GameObject's name is all that tells these colliders apart, so tests can send a
    /// MouthSingal, Hand or Wall contact.
    /// </summary>
    private static Collider Contact(string name)
    {
        return new GameObject(name).AddComponent<SphereCollider>();
    }

    // A clip of one second, 50 frames.
    private static void Clip(AudioSource source)
    {
        // Mono, 44100 samples at 44100 Hz, which gives the one-second length that the sound-gated
        // bites in these tests wait out.
        source.clip = AudioClip.Create("clip", 44100, 1, 44100, false);
    }

    private static void Tilt(GameObject go, float x, float y = 0f, float z = 0f)
    {
        // The angles are set absolutely rather than added, so each call replaces the previous
        // tilt; the y and z defaults let a call turn only about x.
        go.transform.localEulerAngles = new Vector3(x, y, z);
    }

    private static Transform Child(Transform parent, string name, float z)
    {
        // Only local z is set, so the two rail points built in Train lie on the rail's axis at
        // -0.2 and 0.2, 0.4 apart.
        Transform t = new GameObject(name).transform;
        t.SetParent(parent);
        t.localPosition = new Vector3(0f, 0f, z);
        return t;
    }

    [Fact]
    public void BeefCan()
    {
        BeefCan can = Food<BeefCan>();
        HungryAndThirsty meter = Meter(50f, 50f);
        // Giving canOpen a clip lets the test see the opening sound actually playing.
        Clip(can.canOpen);
        // With refill 10 and dry 2, one bite from 50/50 is expected to give hunger 60 and thirst
        // 48.
        can.refill = 10f;
        can.dry = 2f;
        // With the ring untouched, a frame leaves the can shut.
        Host.Step();
        Assert.False(can.isCanOpened);
        // A 90-degree turn of the ring about z opens the can, plays the sound and hides ringMani.
        Tilt(can.ring, 0f, 0f, 90f);
        Host.Step();
        Assert.True(can.isCanOpened && can.canOpen.isPlaying);
        Assert.False(can.ringMani.activeSelf);
        // Lid at 50 degrees and the held ration brought to the mouth by the right hand: one frame
        // takes a bite, times goes from 3 to 2, and the ration is released.
        Tilt(can.canLid, 50f);
        can.ration.BeginInteraction(Right);
        Right.transform.position = Mouth;
        Host.Step();
        Assert.Equal(2, can.times);
        Assert.False(can.ration.m_isHeld);
        Near(60f, meter.levelOfHungry, 0.02f);
        Near(48f, meter.levelOfThirsty, 0.02f);
        // The can itself at the mouth also feeds; two frames give one more bite.
        can.transform.position = Mouth;
        Host.Step(2);
        Assert.Equal(1, can.times);
        // The can goes away for one frame and comes back before the last bite; at times 0 the can,
        // the beef and the ration are all hidden.
        can.transform.position = Vector3.zero;
        Host.Step();
        can.transform.position = Mouth;
        Host.Step(2);
        Assert.Equal(0, can.times);
        Assert.False(can.thisStuff.activeSelf || can.beef.activeSelf || can.ration.gameObject.activeSelf);
    }

    [Fact]
    public void BeefCanEatsOnlyWithTheLidTippedAndOneBiteASound()
    {
        BeefCan can = Food<BeefCan>();
        // Only canEat gets a clip here, so its one-second length is what spaces the bites.
        Clip(can.canEat);
        can.ration.BeginInteraction(Right);
        Right.transform.position = Mouth;
        // At 40 degrees no bite is taken and lidRing stays shown; at 70 the bite happens and
        // lidRing hides.
        Tilt(can.canLid, 40f);
        Host.Step();
        Assert.Equal(3, can.times);
        Assert.True(can.lidRing.activeSelf);
        Tilt(can.canLid, 70f);
        Host.Step();
        Assert.Equal(2, can.times);
        Assert.False(can.lidRing.activeSelf);
        // Grabbing again while the bite sound is still playing: five frames leave times at 2 and
        // the ration held, while fifty more, 55 in total against the 50-frame clip, let the next
        // bite through.
        can.ration.BeginInteraction(Right);
        Host.Step(5);
        Assert.Equal(2, can.times);
        Assert.True(can.ration.m_isHeld);
        Host.Step(50);
        Assert.Equal(1, can.times);
    }

    [Fact]
    public void BeefCan2()
    {
        BeefCan2 can = Food<BeefCan2>();
        HungryAndThirsty meter = Meter(50f, 50f);
        // The tip is parented to the spoon and, once named SpoonTip, its collider is what scoops;
        // the next test shows a tip with another name takes nothing.
        can.spoontip.transform.SetParent(can.spoon.transform);
        can.stew3.transform.localPosition = new Vector3(0f, -0.1f, 0f);
        Collider tip = can.spoontip.AddComponent<SphereCollider>();
        can.spoontip.name = "SpoonTip";
        Tilt(can.ring, 0f, 0f, 90f);
        Tilt(can.canLid, 50f);
        can.spoonhold.BeginInteraction(Right);
        Host.Step();
        // Holding the spoon for a frame leaves all four scoops, remain 4, with nothing on the
        // spoon yet.
        Assert.Equal(4f, can.remain);
        Assert.False(can.stewpiece.activeSelf);
        // One SpoonTip entry takes a scoop: remain falls from 4 to 3, stewpiece and spooncol
        // appear, spoonholder tilts to 45 degrees and StewGeo sits near -0.002.
        Host.Send(can.gameObject, "OnTriggerEnter", tip);
        Host.Step();
        Assert.True(can.isCanOpened && can.stewpiece.activeSelf && can.spooncol.activeSelf);
        Assert.Equal(3f, can.remain);
        Near(45f, can.spoonholder.transform.localEulerAngles.x, 0.01f);
        Near(-0.002f, can.StewGeo.transform.localPosition.y, 1e-4f);
        // Two frames with the spoon hand at the mouth eat the scoop, clear it from the spoon and
        // take hunger from 50 to 100.
        Right.transform.position = Mouth;
        Host.Step(2);
        Assert.False(can.stewed || can.stewpiece.activeSelf);
        Near(100f, meter.levelOfHungry, 0.02f);
    }

    [Fact]
    public void BeefCan2TakesOneScoopAtATimeAndEmptiesInStages()
    {
        BeefCan2 can = Food<BeefCan2>();
        can.spoontip.transform.SetParent(can.spoon.transform);
        // Only stew5 is lowered here, to -0.05.
        can.stew5.transform.localPosition = new Vector3(0f, -0.05f, 0f);
        Collider tip = can.spoontip.AddComponent<SphereCollider>();
        Tilt(can.ring, 0f, 0f, 90f);
        Tilt(can.canLid, 50f);
        can.spoonhold.BeginInteraction(Right);
        Host.Step();
        // Before the rename this contact scoops nothing.
        Host.Send(can.gameObject, "OnTriggerEnter", tip);
        Assert.False(can.stewed);
        can.spoontip.name = "SpoonTip";
        for (int i = 0; i < 4; i++)
        {
            // Two entries per round check that a loaded spoon takes no second scoop: remain falls
            // by one per round, 3, 2, 1, 0, and each round ends with one frame at the mouth and
            // one away.
            Host.Send(can.gameObject, "OnTriggerEnter", tip);
            Host.Send(can.gameObject, "OnTriggerEnter", tip);
            Assert.Equal(3f - i, can.remain);
            Right.transform.position = Mouth;
            Host.Step();
            Right.transform.position = Vector3.zero;
            Host.Step();
        }
        // After the fourth scoop cl and col are off while spoongrabcol stays on; sixty frames
        // after release it is off too and StewGeo has shrunk below 0.05 in x.
        Assert.False(can.cl.enabled || can.col.enabled || can.stewed);
        Assert.True(can.spoongrabcol.enabled);
        can.spoonhold.EndInteraction(Right);
        Host.Step(60);
        Assert.False(can.spoongrabcol.enabled);
        Assert.True(can.StewGeo.transform.localScale.x < 0.05f);
    }

    [Fact]
    public void Kolbasa()
    {
        Kolbasa k = Food<Kolbasa>();
        HungryAndThirsty meter = Meter(50f, 50f);
        // eattime counts the bites left, 2 on the first frame.
        Host.Step();
        Assert.Equal(2f, k.eattime);
        // bite1 at the mouth takes one bite: from 50/50, hunger goes to 70 and thirst to 45.
        k.bite1.position = Mouth;
        Host.Step();
        Assert.Equal(1f, k.eattime);
        Near(70f, meter.levelOfHungry, 0.02f);
        Near(45f, meter.levelOfThirsty, 0.02f);
        // The swap to kolbasa2 and the collider height of 0.25 are checked one frame after the
        // bite.
        Host.Step();
        Assert.True(k.kolbasa2.activeSelf && !k.kolbasa1.activeSelf);
        Near(0.25f, k.col.height, 1e-6f);
        // The second bite uses bite2, gives kolbasa3 and shortens the collider to 0.15.
        k.bite2.position = Mouth;
        Host.Step(2);
        Assert.Equal(0f, k.eattime);
        Assert.True(k.kolbasa3.activeSelf && !k.kolbasa2.activeSelf);
        Near(0.15f, k.col.height, 1e-6f);
    }

    [Fact]
    public void KolbasaFirstBiteWaitsForTheSoundAndTheLastReArmsBeyondFourTenths()
    {
        Kolbasa k = Food<Kolbasa>();
        // canEat already playing makes the first bite wait: one frame does nothing, and fifty
        // more, the clip's full second, let it through.
        Clip(k.canEat);
        k.canEat.Play();
        k.bite1.position = Mouth;
        // bite2 starts 0.3 from the mouth.
        k.bite2.position = Mouth + new Vector3(0f, 0f, 0.3f);
        Host.Step();
        Assert.Equal(2f, k.eattime);
        Host.Step(50);
        Assert.Equal(1f, k.eattime);
        // Moving bite2 straight to the mouth right after the first bite takes nothing; once it has
        // been a full unit away and back, the bite plays canEat and eattime reaches 0.
        k.bite2.position = Mouth;
        Host.Step();
        Assert.Equal(1f, k.eattime);
        k.bite2.position = Mouth + Vector3.forward;
        Host.Step();
        k.bite2.position = Mouth;
        Host.Step();
        Assert.True(k.canEat.isPlaying);
        Assert.Equal(0f, k.eattime);
    }

    [Fact]
    public void WaterBottle()
    {
        WaterBottle wb = Food<WaterBottle>();
        HungryAndThirsty meter = Meter(50f, 50f);
        // The bottle is held and weightInWater placed at z 0.09, the position used here for both
        // drinking and pouring.
        wb.mainobj.BeginInteraction(Right);
        wb.weightInWater.transform.localPosition = new Vector3(0f, 0f, 0.09f);
        // Two frames with the muzzle at the mouth leave lquidLeft at 99, LVA.level at 0.8955 and
        // thirst at 52 from 50, with one shake sound recorded.
        wb.bottleMuzzle.position = Mouth;
        Host.Step(2);
        Near(99f, wb.lquidLeft, 1e-4f);
        Near(0.8955f, wb.LVA.level, 1e-4f);
        Near(52f, meter.levelOfThirsty, 0.02f);
        Assert.True(wb.audioDrink.activeSelf);
        Assert.Single(SM.Played);
        Assert.Same(wb.audEvent_Shake, SM.Played[0].ClipSet);
        // Away from the mouth it pours instead: one frame costs one more unit and starts the
        // particles and the pour audio.
        wb.bottleMuzzle.position = Vector3.zero;
        Host.Step();
        Near(98f, wb.lquidLeft, 1e-4f);
        Assert.True(wb.IsPouring && wb.psWater.isPlaying && wb.audioPour.activeSelf);
        // With weightInWater at z 0.01 the pour stops and no liquid is lost.
        wb.weightInWater.transform.localPosition = new Vector3(0f, 0f, 0.01f);
        Host.Step();
        Near(98f, wb.lquidLeft, 1e-4f);
        Assert.False(wb.IsPouring || wb.psWater.isPlaying || wb.audioPour.activeSelf);
        // With one unit left, two frames at the pouring position empty it, hide LVA and thisStuff,
        // and record a second sound.
        wb.weightInWater.transform.localPosition = new Vector3(0f, 0f, 0.09f);
        wb.lquidLeft = 1f;
        Host.Step(2);
        Assert.False(wb.LVA.gameObject.activeSelf || wb.thisStuff.activeSelf);
        Assert.Equal(2, SM.Played.Count);
    }

    [Fact]
    public void WaterBottleHealing()
    {
        WaterBottleHealing wb = Make<WaterBottleHealing>();
        // sj is cleared before the first frame; later a SpringJoint on the lid is read back with
        // GetComponent.
        wb.sj = null;
        wb.Lid.gameObject.AddComponent<Rigidbody>();
        wb.lquidLeft = 10f;
        Player.Health = 3000f;
        // The first frame mounts the lid on Mount, parents it to lidbase and sets lquidLeft to
        // 1000, so the preset 10 does not survive it.
        Host.Step();
        Assert.Same(wb.Mount, wb.Lid.curMount);
        Assert.Same(wb.lidbase.transform, wb.Lid.transform.parent);
        Assert.Equal(1000f, wb.lquidLeft);
        // weightInWater at z 0.06 and the muzzle at the mouth: two frames drink one unit and heal
        // 40, from 3000 to 3040.
        wb.weightInWater.transform.localPosition = new Vector3(0f, 0f, 0.06f);
        wb.bottleMuzzle.position = Mouth;
        Host.Step(2);
        Near(3040f, Player.Health, 0.01f);
        Near(999f, wb.lquidLeft, 1e-3f);
        Assert.True(wb.audioDrink.activeSelf);
        // Detaching the lid gives it a SpringJoint to lidbaserig with spring 100 and max distance
        // 0.1.
        wb.weightInWater.transform.localPosition = Vector3.zero;
        wb.Lid.DetachFromMount();
        Host.Step();
        SpringJoint joint = wb.Lid.GetComponent<SpringJoint>();
        Assert.Same(wb.lidbaserig, joint.connectedBody);
        Assert.Equal(100f, joint.spring);
        Assert.Equal(0.1f, joint.maxDistance);
        // canrecover alone does not refill while the lid is off: lquidLeft stays at 999 over five
        // frames.
        wb.canrecover = true;
        Host.Step(5);
        Near(999f, wb.lquidLeft, 1e-3f);
        // Remounting removes the joint and, with canrecover still set, refills to 1000 within five
        // frames.
        wb.Lid.AttachToMount(wb.Mount, false);
        Host.Step(5);
        Assert.Null(wb.Lid.GetComponent<SpringJoint>());
        Near(1000f, wb.lquidLeft, 1e-3f);
    }

    [Fact]
    public void WaterBottleHealingCapsHealthPoursElsewhereAndHidesWhenEmpty()
    {
        WaterBottleHealing wb = Make<WaterBottleHealing>();
        wb.sj = null;
        // From 4990 a 40-point drink would reach 5030; Health is held at 5000.
        Player.Health = 4990f;
        wb.weightInWater.transform.localPosition = new Vector3(0f, 0f, 0.06f);
        wb.bottleMuzzle.position = Mouth;
        Host.Step(2);
        Assert.Equal(5000f, Player.Health);
        // Away from the mouth with 1.5 left, one frame pours one unit down to 0.5, with the pour
        // sound on and the drink sound off.
        wb.bottleMuzzle.position = Vector3.zero;
        wb.lquidLeft = 1.5f;
        Host.Step();
        Near(0.5f, wb.lquidLeft, 1e-4f);
        Assert.True(wb.psWater.isPlaying && wb.audioPour.activeSelf);
        Assert.False(wb.audioDrink.activeSelf);
        // Two more frames use the last half unit, hide LVA and stop the particles.
        Host.Step(2);
        Assert.False(wb.LVA.gameObject.activeSelf || wb.psWater.isPlaying);
        // With canrecover set and weightInWater at zero, LVA stays hidden for two frames and is
        // shown on the third.
        wb.canrecover = true;
        wb.weightInWater.transform.localPosition = Vector3.zero;
        Host.Step(2);
        Assert.False(wb.LVA.gameObject.activeSelf);
        Host.Step();
        Assert.True(wb.LVA.gameObject.activeSelf);
    }

    [Fact]
    public void HealthSpray()
    {
        HealthSpray hs = Make<HealthSpray>();
        // A Muzzle transform is supplied before the first frame; muzzle and lookatHead sit 0.3
        // behind the head height point, at (0, 1.7, -0.3).
        hs.spray.Muzzle = new GameObject("Muzzle").transform;
        hs.lookatHead.transform.position = hs.spray.Muzzle.position = new Vector3(0f, 1.7f, -0.3f);
        Player.Health = 4000f;
        // Without m_isSpraying, no health is added.
        Host.Step();
        Assert.Equal(4000f, Player.Health);
        // Spraying adds one point per frame: three frames take 4000 to 4003.
        hs.spray.m_isSpraying = true;
        Host.Step(3);
        Assert.Equal(4003f, Player.Health);
        // From 4999.5, one frame is held at 5000 rather than 5000.5.
        Player.Health = 4999.5f;
        Host.Step();
        Assert.Equal(5000f, Player.Health);
    }

    [Fact]
    public void HealthSprayHealsOnlyInRangeAndAimedAtTheHeadOrTheFreeHand()
    {
        HealthSpray hs = Make<HealthSpray>();
        hs.spray.Muzzle = new GameObject("Muzzle").transform;
        hs.spray.m_isSpraying = true;
        Player.Health = 4000f;
        // At 0.6 from the head, twice the first test's 0.3, nothing is added; back at 0.3 but
        // turned 90 degrees about y, still nothing.
        hs.lookatHead.transform.position = hs.spray.Muzzle.position = new Vector3(0f, 1.7f, -0.6f);
        Host.Step();
        hs.spray.Muzzle.position = new Vector3(0f, 1.7f, -0.3f);
        hs.spray.Muzzle.rotation = Quaternion.Euler(0f, 90f, 0f);
        Host.Step();
        Assert.Equal(4000f, Player.Health);
        // Held in the right hand, at (-0.3, 1.2, 0) with lookatOffHand at the same point and no
        // rotation, the spray heals one per frame: two frames give 4002.
        hs.spray.BeginInteraction(Right);
        hs.lookatHead.transform.position = hs.lookatOffHand.transform.position = hs.spray.Muzzle.position = new Vector3(-0.3f, 1.2f, 0f);
        hs.spray.Muzzle.rotation = Quaternion.identity;
        Host.Step(2);
        Assert.Equal(4002f, Player.Health);
        // With spraying off, a health of 6000 is brought down to 5000 in one frame, so the cap
        // holds whether or not the spray is used.
        hs.spray.m_isSpraying = false;
        Player.Health = 6000f;
        Host.Step();
        Assert.Equal(5000f, Player.Health);
    }

    [Fact]
    public void FoodSig()
    {
        Kolbasa k = Food<Kolbasa>();
        HungryAndThirsty meter = Meter(50f, 50f);
        FoodSig sig = Sig(k);
        // After a frame, the sig's lockPos follows bite1 to (0, 0, 1).
        k.bite1.position = new Vector3(0f, 0f, 1f);
        Host.Step();
        Assert.Equal(k.bite1.position, sig.lockPos.transform.position);
        // A MouthSingal contact makes the sig feed one bite per frame, with no clip on canEat;
        // after the second bite the sig's GameObject and collider are off.
        Host.Send(sig.gameObject, "OnTriggerEnter", Contact("MouthSingal"));
        Host.Step();
        Assert.Equal(1f, k.eattime);
        Host.Step();
        Assert.Equal(0f, k.eattime);
        Assert.False(sig.gameObject.activeSelf || sig.col.enabled);
        // Bites taken through the sig leave this meter at 50.
        Near(50f, meter.levelOfHungry, 0.01f);
    }

    [Fact]
    public void FoodSigTracksOnlyTheMouthWithinReachAndKeepsTheBottleFromPouring()
    {
        WaterBottle wb = Food<WaterBottle>();
        FoodSig sig = Sig(wb);
        // weightInWater at z 0.06: a Hand contact is not tracked, and the frame pours, leaving
        // lquidLeft near 99.
        wb.weightInWater.transform.localPosition = new Vector3(0f, 0f, 0.06f);
        Collider mouth = Contact("MouthSingal");
        Host.Send(sig.gameObject, "OnTriggerEnter", Contact("Hand"));
        Host.Step();
        Assert.Null(sig.tempTarg);
        Near(99f, wb.lquidLeft, 1e-4f);
        // After a MouthSingal contact, each frame drinks 0.5, sets hasMouth and does not pour.
        Host.Send(sig.gameObject, "OnTriggerEnter", mouth);
        Host.Step();
        float left = wb.lquidLeft;
        Host.Step();
        Near(left - 0.5f, wb.lquidLeft, 1e-4f);
        Assert.True(wb.hasMouth && !wb.IsPouring);
        // With the mouth at (1, 1, 1), beyond the 0.1 reach, a frame neither drinks nor pours, and
        // hasMouth stays set.
        mouth.transform.position = Vector3.one;
        Host.Step();
        Near(left - 0.5f, wb.lquidLeft, 1e-4f);
        // The exit message is what clears tempTarg and hasMouth, after which the bottle pours.
        Host.Send(sig.gameObject, "OnTriggerExit", mouth);
        Host.Step(2);
        Assert.Null(sig.tempTarg);
        Assert.False(wb.hasMouth);
        Assert.True(wb.IsPouring);
        // Back at the origin with 0.5 left, two frames drink it out and turn off the sig's
        // GameObject and the drink sound.
        Host.Send(sig.gameObject, "OnTriggerEnter", mouth);
        mouth.transform.position = Vector3.zero;
        wb.lquidLeft = 0.5f;
        Host.Step(2);
        Assert.False(sig.gameObject.activeSelf || wb.audioDrink.activeSelf);
    }

    [Fact]
    public void FoodSigBitesOnceTheLastBiteSoundHasEnded()
    {
        Kolbasa k = Food<Kolbasa>();
        // With a one-second clip on canEat, the first bite comes within two frames and the second
        // only after fifty more.
        Clip(k.canEat);
        FoodSig sig = Sig(k);
        Host.Send(sig.gameObject, "OnTriggerEnter", Contact("MouthSingal"));
        Host.Step(2);
        Assert.Equal(1f, k.eattime);
        Host.Step(50);
        Assert.Equal(0f, k.eattime);
    }

    [Fact]
    public void FoodSigFeedsATinOnlyOnceItIsOpen()
    {
        BeefCan can = Food<BeefCan>();
        FoodSig sig = Sig(can);
        // A shut can is not fed: times stays at 3 and the sig's collider turns off; once the ring
        // is turned, bites follow one per frame and at 0 the sig's GameObject is off.
        Host.Send(sig.gameObject, "OnTriggerEnter", Contact("MouthSingal"));
        Host.Step();
        Assert.Equal(3, can.times);
        Assert.False(sig.col.enabled);
        Tilt(can.ring, 0f, 0f, 90f);
        Host.Step();
        Assert.Equal(2, can.times);
        Host.Step(2);
        Assert.Equal(0, can.times);
        Assert.False(sig.gameObject.activeSelf);
    }

    [Fact]
    public void HungryAndThirsty()
    {
        HungryAndThirsty m = Make<HungryAndThirsty>();
        // put2 set to Regen shows as the second of the three powers activated on the first frame.
        m.put2 = PowerupType.Regen;
        Host.Step();
        // The first frame also leaves hunger near 99.995.
        Near(99.995f, m.levelOfHungry, 1e-4f);
        Assert.Equal(3, Player.ActivatedPowers.Count);
        Assert.Equal(PowerupType.Regen, Player.ActivatedPowers[1].Type);
        // With the left hand at the meter, the texts show H:99 and T:99 and textsRot turns to 90
        // degrees; no more powers are added on that frame.
        Left.transform.position = m.transform.position;
        Host.Step();
        Assert.Equal(3, Player.ActivatedPowers.Count);
        Assert.Equal("H:99", m.textH.text);
        Assert.Equal("T:99", m.textT.text);
        Near(90f, m.textsRot.transform.localEulerAngles.x, 0.01f);
        // One damage event removes a whole number of thirst points between 1 and 4, so the test
        // checks a range and that the loss is integral rather than a fixed value.
        float before = m.levelOfThirsty;
        GM.CurrentSceneSettings.OnPlayerTookDamage(0.1f);
        float lost = before - m.levelOfThirsty;
        Assert.InRange(lost, 0.999f, 4.001f);
        Near(Mathf.Round(lost), lost);
        // A frame at hunger 80 and then one at 95 raise the activated powers from 3 to 6.
        m.levelOfHungry = 80f;
        Host.Step();
        m.levelOfHungry = 95f;
        Host.Step();
        Assert.Equal(6, Player.ActivatedPowers.Count);
        // At zero hunger and thirst, one frame leaves health at 4999.8 and shows the hungry
        // stomach and the heartbeat.
        m.levelOfHungry = m.levelOfThirsty = 0f;
        Host.Step();
        Near(4999.8f, Player.Health, 0.01f);
        Assert.True(m.hungryStomach.activeSelf && m.heartBeat.activeSelf);
        // Two frames after health drops to 0.1, it is back at 5000 with both levels above 99.
        Player.Health = 0.1f;
        Host.Step(2);
        Assert.Equal(5000f, Player.Health);
        Assert.True(m.levelOfHungry > 99f && m.levelOfThirsty > 99f);
    }

    [Fact]
    public void HungryAndThirstyStaysFullWithoutDamageAndStopsListeningWhenGone()
    {
        HungryAndThirsty m = Meter(50f, 50f);
        // With damage not registered, the first frame sets both levels from 50 to 100.
        GM.CurrentSceneSettings.DoesDamageGetRegistered = false;
        Host.Step();
        Assert.Equal(100f, m.levelOfHungry);
        Assert.Equal(100f, m.levelOfThirsty);
        // After the meter is destroyed, a damage event leaves its stored level at 100.
        Object.Destroy(m.gameObject);
        Host.Step();
        GM.CurrentSceneSettings.OnPlayerTookDamage(0.5f);
        Assert.Equal(100f, m.levelOfHungry);
    }

    [Fact]
    public void IgnoreLayer()
    {
        IgnoreLayer il = Make<IgnoreLayer>();
        il.center.localPosition = new Vector3(0f, -0.2f, 0.1f);
        // centerOfMass reads zero until a frame copies center's local position into it.
        Assert.Equal(Vector3.zero, il.rigid.centerOfMass);
        Host.Step();
        Assert.Equal(new Vector3(0f, -0.2f, 0.1f), il.rigid.centerOfMass);
    }

    [Fact]
    public void Unfreeze()
    {
        unfreeze u = Make<unfreeze>();
        // A kinematic rig is made non-kinematic within one frame.
        u.rig.isKinematic = true;
        Host.Step();
        Assert.False(u.rig.isKinematic);
    }

    [Fact]
    public void EnableAndDisable()
    {
        enableanddisable e = Make<enableanddisable>();
        Host.Step();
        // enable stays hidden while disable is active; deactivating a parent of disable, which
        // leaves its own activeSelf true, makes enable show.
        Assert.False(e.enable.activeSelf);
        GameObject holder = new GameObject("holder");
        e.disable.transform.SetParent(holder.transform);
        holder.SetActive(false);
        Host.Step();
        Assert.True(e.enable.activeSelf);
    }

    [Fact]
    public void ControlComponent()
    {
        control_component c = Make<control_component>();
        // At 50 degrees about x, Comp is hidden and Comp2 shown; at 30 they swap.
        Tilt(c.Rot, 50f);
        Host.Step();
        Assert.False(c.Comp.activeSelf);
        Assert.True(c.Comp2.activeSelf);
        Tilt(c.Rot, 30f);
        Host.Step();
        Assert.True(c.Comp.activeSelf);
        Assert.False(c.Comp2.activeSelf);
    }

    [Fact]
    public void ControllComponent()
    {
        controll_component c = Make<controll_component>();
        // A 90-degree turn about y hides Comp; -5 degrees reads back from localEulerAngles as 355,
        // and at that angle Comp shows.
        Tilt(c.Rot, 0f, 90f);
        Host.Step();
        Assert.False(c.Comp.activeSelf);
        Tilt(c.Rot, 0f, -5f);
        Host.Step();
        Assert.True(c.Comp.activeSelf);
    }

    [Fact]
    public void Deleterig()
    {
        deleterig d = Make<deleterig>();
        Host.Step();
        // Unity's overloaded bool conversion makes destroyed objects read as false, so the checks
        // after the two frames confirm that all four rigs went with the object.
        Assert.True(d.rig1 && d.rig4);
        Object.Destroy(d.gameObject);
        Host.Step(2);
        Assert.False(d.rig1 || d.rig2 || d.rig3 || d.rig4);
    }

    [Fact]
    public void Guitarreset()
    {
        guitarreset g = Make<guitarreset>();
        Clip(g.song);
        g.song.Play();
        // At 60 degrees the song keeps playing for 40 frames; dropping to 30 pauses it, so UnPause
        // resumes it for 30 more; after returning to 60, UnPause no longer resumes it.
        Tilt(g.rot, 60f);
        Host.Step(40);
        Tilt(g.rot, 30f);
        Host.Step();
        Assert.False(g.song.isPlaying);
        g.song.UnPause();
        Host.Step(30);
        Assert.True(g.song.isPlaying);
        Tilt(g.rot, 60f);
        Host.Step();
        g.song.UnPause();
        Assert.False(g.song.isPlaying);
    }

    [Fact]
    public void Guitarscript()
    {
        guitarscript g = Make<guitarscript>();
        Clip(g.song);
        g.song.Play();
        g.song.volume = 0.5f;
        // Tilting reset to 40 moves it to 25, stops the song, shows resetvolume and raises volume
        // from 0.5 to 1.
        Tilt(g.reset, 40f);
        Host.Step();
        Near(25f, g.reset.transform.localEulerAngles.x);
        Assert.False(g.song.isPlaying);
        Assert.True(g.resetvolume.activeSelf);
        Assert.Equal(1f, g.song.volume);
        // A Hand contact then, over two frames, returns reset to 0, plays the song again and hides
        // resetvolume.
        Host.Send(g.gameObject, "OnTriggerEnter", Contact("Hand"));
        Host.Step(2);
        Near(0f, g.reset.transform.localEulerAngles.x);
        Assert.True(g.song.isPlaying);
        Assert.False(g.resetvolume.activeSelf);
    }

    [Fact]
    public void Scrach()
    {
        scrach s = Make<scrach>();
        s.DieTime = 0.1f;
        // With Fire inactive, three frames leave Detonate off; with Fire active, four frames show
        // Detonate and spawn Cracker, which is gone three frames later with DieTime at 0.1.
        s.Fire.SetActive(false);
        Host.Step(3);
        Assert.False(s.Detonate.activeSelf);
        s.Fire.SetActive(true);
        Host.Step(4);
        Assert.True(s.Detonate.activeSelf && s.Cracker);
        Host.Step(3);
        Assert.False(s.Cracker);
    }

    [Fact]
    public void Meleewithhealth()
    {
        meleewithhealth a = Make<meleewithhealth>();
        meleewithhealth b = Make<meleewithhealth>();
        // The chained assignment disables a's own next stage, b, and b's next stage, then links b
        // as a's next stage with a's melee shared, so the stage swap shows up on one melee object.
        a.nextmwh.enabled = b.enabled = b.nextmwh.enabled = false;
        a.nextmwh = b;
        a.nextPrefab = b.Prefab;
        b.melee = a.melee;
        a.totalHealth = 3f;
        a.spawnblade = true;
        a.damX = 1f;
        b.damX = 5f;
        a.bladeBreakPos.position = Vector3.one;
        Host.Step();
        // With damX 1, the first frame sets HighDamageBCP to (1, 0, 0) and keeps b's prefab
        // hidden.
        Assert.Equal(new Vector3(1f, 0f, 0f), a.melee.MP.HighDamageBCP);
        Assert.False(b.Prefab.activeSelf);
        Collision hit = new Collision(Contact("Wall"), Vector3.one);
        // Each wall hit costs between 1 and 2 of the 3 health, so three hits are enough to run it
        // out.
        Host.Send(a.gameObject, "OnCollisionEnter", hit);
        Assert.InRange(a.totalHealth, 1f, 2f);
        Host.Send(a.gameObject, "OnCollisionEnter", hit);
        Host.Send(a.gameObject, "OnCollisionEnter", hit);
        // Three frames later a is disabled with its prefab hidden, b is enabled and shown,
        // BaseDamageBCP carries b's damX of 5, and a brokenBlade clone sits at bladeBreakPos, (1,
        // 1, 1).
        Host.Step(3);
        Assert.False(a.enabled || a.Prefab.activeSelf);
        Assert.True(b.enabled && b.Prefab.activeSelf);
        Assert.Equal(new Vector3(5f, 0f, 0f), a.melee.MP.BaseDamageBCP);
        Assert.Equal(Vector3.one, GameObject.Find("brokenBlade(Clone)").transform.position);
    }

    [Fact]
    public void MeleewithhealthLastStageHasNoNext()
    {
        meleewithhealth m = Make<meleewithhealth>();
        // With havenext false and no next stage or prefab, a frame logs nothing.
        m.havenext = m.nextmwh.enabled = false;
        m.nextmwh = null;
        m.nextPrefab = null;
        Host.Step();
        Assert.Empty(Host.Log);
    }

    [Fact]
    public void OnlyOne()
    {
        GameObject first = new GameObject("Crate");
        first.AddComponent<FVRPhysicalObject>();
        first.AddComponent<OnlyOne>();
        GameObject other = new GameObject("Barrel");
        other.AddComponent<FVRPhysicalObject>();
        other.AddComponent<OnlyOne>();
        // The copy shares the name Crate and is built inactive, so both components are in place
        // before it wakes; after a frame only it is destroyed, while the first Crate and the
        // differently named Barrel stay.
        GameObject copy = new GameObject("Crate");
        copy.SetActive(false);
        copy.AddComponent<FVRPhysicalObject>();
        copy.AddComponent<OnlyOne>();
        copy.SetActive(true);
        Host.Step();
        Assert.False(copy);
        Assert.True(first && other);
    }

    [Fact]
    public void Trolly()
    {
        Trolly t = Make<Trolly>();
        GameObject handle = new GameObject("Handle");
        handle.AddComponent<Rigidbody>();
        // The handle prefab is a Rigidbody object; the first frame puts an instance under
        // spawnpos, joined to rig9 with z motion locked and x rotation free.
        t.handlePrefab = ScriptableObject.CreateInstance<FVRObject>();
        t.handlePrefab.Prefab = handle;
        t.maxRot = 30f;
        t.frontMag = 2f;
        t.rig1.isKinematic = true;
        Host.Step();
        Assert.False(t.rig1.isKinematic);
        ConfigurableJoint cfj = t.spawnpos.GetChild(0).GetComponent<ConfigurableJoint>();
        Assert.Same(t.rig9, cfj.connectedBody);
        Assert.Equal(ConfigurableJointMotion.Locked, cfj.zMotion);
        Assert.Equal(ConfigurableJointMotion.Free, cfj.angularXMotion);
        // Ten frames raise the lever 2 degrees each, to 20; with maxRot 30 and frontMag 2,
        // jointR's target becomes 5 and jointF's 2.5.
        for (int i = 1; i <= 10; i++)
        {
            Tilt(t.lever, 2f * i);
            Host.Step();
        }
        Host.Step();
        Near(5f, t.jointR.spring.targetPosition);
        Near(2.5f, t.jointF.spring.targetPosition);
        Assert.Equal(1000000f, t.jointR.spring.spring);
        // Tilting trigger to 60 lowers jointR's target to 3.4 after five frames and to 0 after
        // twenty more.
        Tilt(t.trigger, 60f);
        Host.Step(5);
        Near(3.4f, t.jointR.spring.targetPosition);
        Host.Step(20);
        Assert.Equal(0f, t.jointR.spring.targetPosition);
        GameObject spawned = t.spawnpos.GetChild(0).gameObject;
        // Destroying the trolley also removes the spawned handle, the rigs and parentdetect within
        // two frames.
        Object.Destroy(t.gameObject);
        Host.Step(2);
        Assert.False(spawned || t.rig1 || t.rig13 || t.parentdetect);
    }

    [Fact]
    public void TrollyKeepsTheLiftWithinItsLimits()
    {
        Trolly t = Make<Trolly>();
        t.handlePrefab = ScriptableObject.CreateInstance<FVRObject>();
        t.handlePrefab.Prefab = new GameObject("Handle").AddComponent<Rigidbody>().gameObject;
        // With maxRot 1, the same ten lever steps hold jointR's target at 1; a move from 0 to only
        // 0.4 degrees leaves isPushingDown false.
        t.maxRot = 1f;
        t.frontMag = 1f;
        for (int i = 1; i <= 10; i++)
        {
            Tilt(t.lever, 2f * i);
            Host.Step();
        }
        Assert.Equal(1f, t.jointR.spring.targetPosition);
        Tilt(t.lever, 0f);
        Host.Step();
        Tilt(t.lever, 0.4f);
        Host.Step();
        Assert.False(t.isPushingDown);
    }

    [Fact]
    public void TiltingBarrel()
    {
        TiltingBarrel tb = Make<TiltingBarrel>();
        // A target at (0, 1, 1) points barrelRoot 45 degrees up, at the unit vector (0, 0.7071,
        // 0.7071); at (1, 0, 1) its forward x stays 0 although the target is to the side, and y
        // drops below 0.7.
        tb.targ.position = new Vector3(0f, 1f, 1f);
        Host.Step();
        Near(new Vector3(0f, 0.7071f, 0.7071f), tb.barrelRoot.forward);
        tb.targ.position = new Vector3(1f, 0f, 1f);
        Host.Step();
        Near(0f, tb.barrelRoot.forward.x);
        Assert.True(tb.barrelRoot.forward.y < 0.7f);
    }

    [Fact]
    public void BezierUtils()
    {
        // Points are sampled at t = 1/4 to 4/4, so t = 0 is left out: at t = 0.25, x =
        // 2·0.25·0.75·1 + 0.0625·2 = 0.5 and y = 2·0.25·0.75·1 = 0.375, and at t = 1 the point is
        // the end point; each point is also logged, four entries in all.
        Vector3[] path = PrineRen.BezierUtils.GetBeizerList(Vector3.zero, new Vector3(1f, 1f, 0f), new Vector3(2f, 0f, 0f), 4);
        Assert.Equal(4, path.Length);
        Near(new Vector3(0.5f, 0.375f, 0f), path[0]);
        Near(new Vector3(2f, 0f, 0f), path[3]);
        Assert.Equal(path[1].ToString(), Host.Log[1]);
        Assert.Equal(4, Host.Log.Count);
    }

    private static Vector3[] Attract(ParticleAttractor pa, params float[] xs)
    {
        // One particle is written per x on the x axis, a frame is run, and the particles are read
        // back in the same order, so result[i] is where xs[i] ended.
        ParticleSystem.Particle[] ps = new ParticleSystem.Particle[xs.Length];
        for (int i = 0; i < xs.Length; i++)
            ps[i].position = new Vector3(xs[i], 0f, 0f);
        pa.particleSystem.SetParticles(ps, ps.Length);
        Host.Step();
        pa.particleSystem.GetParticles(ps);
        Vector3[] result = new Vector3[xs.Length];
        for (int i = 0; i < xs.Length; i++)
            result[i] = ps[i].position;
        return result;
    }

    [Fact]
    public void ParticleAttractor()
    {
        ParticleAttractor pa = Make<ParticleAttractor>();
        // Before Play the particle at 0 does not move, and the system runs in world space; after
        // Play, the particles at 0 and 1 each move 0.0126667, in opposite directions.
        Assert.Equal(0f, Attract(pa, 0f, 1f)[0].x);
        Assert.Equal(ParticleSystemSimulationSpace.World, pa.particleSystem.main.simulationSpace);
        pa.particleSystem.Play();
        Vector3[] moved = Attract(pa, 0f, 1f);
        Near(0.0126667f, moved[0].x, 1e-5f);
        Near(0.9873333f, moved[1].x, 1e-5f);
    }

    [Fact]
    public void ParticleAttractorPullsWithinTheRadiusPushesBackInsideHalfAndCapsTheStep()
    {
        ParticleAttractor pa = Make<ParticleAttractor>();
        pa.particleSystem.Play();
        Host.Step();
        // After an extra frame, a particle at 0 moves 0.0221667 with one at 0.5 beside it, while
        // one at 10 is not moved at all; with strength 100, the particle at 0 moves only 0.19.
        Vector3[] moved = Attract(pa, 0f, 0.5f, 10f);
        Near(0.0221667f, moved[0].x, 1e-5f);
        Assert.Equal(10f, moved[2].x);
        pa.attractionStrength = 100f;
        Near(0.19f, Attract(pa, 0f, 1f)[0].x, 1e-5f);
    }

    [Fact]
    public void SnapToPointRigidbody()
    {
        SnapToPointRigidbody s = Make<SnapToPointRigidbody>();
        Rigidbody body = s.gameObject.AddComponent<Rigidbody>();
        s.snapTo.position = new Vector3(1f, 0f, 0f);
        s.snapTo.rotation = Quaternion.Euler(0f, 90f, 0f);
        // After 10 frames the body is partway to snapTo, x between 0.01 and 0.9, and still
        // dynamic; by 60 frames it is kinematic and matches snapTo's position and rotation.
        Host.Step(10);
        Assert.InRange(s.transform.position.x, 0.01f, 0.9f);
        Assert.False(body.isKinematic);
        Host.Step(50);
        Assert.True(body.isKinematic);
        Near(s.snapTo.position, s.transform.position);
        Near(0f, Quaternion.Angle(s.snapTo.rotation, s.transform.rotation), 0.01f);
        // Destroying snapTo takes the snapping object with it within two frames.
        Object.Destroy(s.snapTo.gameObject);
        Host.Step(2);
        Assert.False(s.gameObject);
    }

    [Fact]
    public void RideWhenPlayerIsOn()
    {
        RideWhenPlayerIsOn ride = Make<RideWhenPlayerIsOn>();
        Collider follower = ride.followhead.AddComponent<SphereCollider>();
        Transform rig = GM.CurrentMovementManager.transform;
        // A frame puts followhead at the player's head; a stay from its collider parents the
        // movement rig to ride.parent, so moving that parent to (2, 0, 0) carries the rig along.
        Host.Step();
        Near(Player.Head.position, ride.followhead.transform.position);
        Host.Send(ride.gameObject, "OnTriggerStay", follower);
        Assert.Same(ride.parent, rig.parent);
        ride.parent.position = new Vector3(2f, 0f, 0f);
        ride.parent.rotation = Quaternion.Euler(20f, 90f, 0f);
        Near(new Vector3(2f, 0f, 0f), rig.position);
        // Exiting unparents the rig and keeps only its yaw: the parent's 20-degree pitch is
        // dropped and 90 about y remains.
        Host.Send(ride.gameObject, "OnTriggerExit", follower);
        Assert.Null(rig.parent);
        Near(new Vector3(0f, 90f, 0f), rig.eulerAngles, 0.01f);
    }

    [Fact]
    public void RideWhenPlayerIsOnLetsGoOfThePlayerWhenDisabledOrDestroyed()
    {
        RideWhenPlayerIsOn ride = Make<RideWhenPlayerIsOn>();
        Collider follower = ride.followhead.AddComponent<SphereCollider>();
        Transform rig = GM.CurrentMovementManager.transform;
        // A Hand stay does not parent the rig; disabling the component releases the rig at once,
        // without a frame.
        Host.Send(ride.gameObject, "OnTriggerStay", Contact("Hand"));
        Assert.Null(rig.parent);
        Host.Send(ride.gameObject, "OnTriggerStay", follower);
        ride.enabled = false;
        Assert.Null(rig.parent);
        // A stay sent after disabling still parents the rig; destroying the object then releases
        // it and removes followhead.
        Host.Send(ride.gameObject, "OnTriggerStay", follower);
        Assert.Same(ride.parent, rig.parent);
        Object.Destroy(ride.gameObject);
        Host.Step(2);
        Assert.Null(rig.parent);
        Assert.False(ride.followhead);
    }

    private PicRailTrain Train(out FVRFireArmAttachmentMount rail)
    {
        PicRailTrain train = Make<PicRailTrain>();
        Transform body = train.thisAttachment.transform;
        // The holders sit 0.05 behind and ahead of the attachment body, with rear and fore under
        // them; the rail's points lie at -0.2 and 0.2, and levelbubblething starts at 55 degrees.
        train.rearholder.transform.SetParent(body);
        train.rearholder.transform.localPosition = new Vector3(0f, 0f, -0.05f);
        train.foreholder.transform.SetParent(body);
        train.foreholder.transform.localPosition = new Vector3(0f, 0f, 0.05f);
        train.rear.transform.SetParent(train.rearholder.transform);
        train.fore.transform.SetParent(train.foreholder.transform);
        rail = new GameObject("rail").AddComponent<FVRFireArmAttachmentMount>();
        rail.Point_Rear = Child(rail.transform, "Point_Rear", -0.2f);
        rail.Point_Front = Child(rail.transform, "Point_Front", 0.2f);
        Tilt(train.levelbubblething, 55f);
        return train;
    }

    [Fact]
    public void PicRailTrain()
    {
        FVRFireArmAttachmentMount rail;
        PicRailTrain train = Train(out rail);
        Host.Step();
        // Off the rail nothing runs: amOnRail stays false and there is no smoke.
        Assert.False(train.amOnRail || train.smoke.isPlaying);
        // Attached, one frame parents the train to the rail and moves it 0.002 along z, with pitch
        // 1, volume 0.22 and the animator's Runn at 2.2.
        train.thisAttachment.AttachToMount(rail, false);
        Host.Step();
        Assert.Same(rail.transform, train.thisAttachment.transform.parent);
        Near(0.002f, train.thisAttachment.transform.localPosition.z, 1e-5f);
        Assert.True(train.smoke.isPlaying);
        Assert.Equal(1f, train.running.pitch);
        Near(0.22f, train.running.volume, 1e-4f);
        Near(2.2f, train.ani.GetFloat("Runn"), 1e-4f);
        // At 45 degrees the train stays at z 0.002 and stops: smoke off, volume and Runn at 0.
        Tilt(train.levelbubblething, 45f);
        Host.Step();
        Near(0.002f, train.thisAttachment.transform.localPosition.z, 1e-5f);
        Assert.False(train.smoke.isPlaying);
        Assert.Equal(0f, train.running.volume);
        Assert.Equal(0f, train.ani.GetFloat("Runn"));
    }

    [Fact]
    public void PicRailTrainStopsAtTheEndWithOneClickAndLeavesTheRailWhenDetached()
    {
        FVRFireArmAttachmentMount rail;
        PicRailTrain train = Train(out rail);
        train.thisAttachment.AttachToMount(rail, false);
        Host.Step();
        // Placed at z 0.16, it is pulled back to 0.152 in one frame and stays there for three
        // more, recording one click.
        train.thisAttachment.transform.localPosition = new Vector3(0f, 0f, 0.16f);
        Host.Step();
        Near(0.152f, train.thisAttachment.transform.localPosition.z, 1e-5f);
        Host.Step(3);
        Near(0.152f, train.thisAttachment.transform.localPosition.z, 1e-5f);
        Assert.Single(SM.Played);
        Assert.Same(train.click, SM.Played[0].ClipSet);
        // Detaching unparents the train, returns rear to rearholder, stops the smoke and sets
        // pitch to 0.
        train.thisAttachment.DetachFromMount();
        Host.Step();
        Assert.Null(train.thisAttachment.transform.parent);
        Assert.Same(train.rearholder.transform, train.rear.transform.parent);
        Assert.False(train.amOnRail || train.smoke.isPlaying);
        Assert.Equal(0f, train.running.pitch);
    }

    [Fact]
    public void RotateWith()
    {
        RotateWith rw = Make<RotateWith>();
        // Wind (3, 0, 2) plus gust (0, 0, 2) gives (3, 0, 4), length 5, shown as 5 m/s, and a
        // heading of atan2(3, 4) = 36.87 degrees about y.
        visSpace.WindPlugin.WindVector = new Vector3(3f, 0f, 2f);
        visSpace.WindPlugin.ActiveGustVector = new Vector3(0f, 0f, 2f);
        Tilt(rw.elevobj, -10.5f);
        rw.main.transform.eulerAngles = new Vector3(0f, 90.5f, 0f);
        Host.Step();
        // The texts show the whole-number part: -10.5 reads -10, 90.5 reads 90, and later 20.5
        // reads 20.
        Assert.Equal("-10", rw.elev.text);
        Assert.Equal("90", rw.direction.text);
        Assert.Equal("5 m/s", rw.windSpeedText.text);
        Near(36.87f, rw.dirtrue.transform.eulerAngles.y, 0.01f);
        Near(50f, rw.windwheel.transform.localEulerAngles.x, 0.01f);
        Tilt(rw.elevobj, 20.5f);
        Host.Step();
        Assert.Equal("20", rw.elev.text);
        Near(36.87f, rw.dirdisplay.transform.localEulerAngles.y, 0.01f);
        // The wind vectors are static, so they are zeroed here to keep later tests from seeing
        // this wind.
        visSpace.WindPlugin.WindVector = visSpace.WindPlugin.ActiveGustVector = Vector3.zero;
    }
}
