/*
 * Runs a refillable water bottle whose lid is tied to it by a spring joint and which pours or
 * heals the player. Each physics step it refills liquid when allowed with the lid on and sets the
 * liquid visual from the fill ratio. While dis is active and the lid is off, it joins the lid to
 * its base. The local z of weightInWater drives the rest: past 0.08 it plays a shake sound once,
 * and from 0.05, while dis is active, it drinks near the head and heals or pours particles
 * elsewhere.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using FistVR;

namespace PrineRen
{
    public class WaterBottleHealing : MonoBehaviour
    {
        /// <summary>
        /// Drinking removes 0.5 and pouring removes 1 per physics step unless isInfinite is set; at
        /// a 0.02 s step, a full 1000 pours out in 20 s.
        /// </summary>
        public float lquidLeft = 1000f;
        public float maxlquid = 1000f;
        /// <summary>
        /// Latch that plays the shake sound once per crossing of 0.08; it clears when the weight
        /// drops back below.
        /// </summary>
        public bool isShaked = false;
        public bool isInfinite = false;
        public LiquidVolumeAnimator LVA;
        public FVRFireArmAttachment Lid;
        public GameObject lidbase;
        public FVRFireArmAttachmentMount Mount;
        public bool hasSling = true;
        [NonSerialized]
        public Rigidbody lidrig;
        public Rigidbody lidbaserig;
        /// <summary>
        /// Added to the lid and destroyed again in FixedUpdate as the lid comes off or goes back
        /// on.
        /// </summary>
        [NonSerialized]
        public SpringJoint sj;
        public FVRPhysicalObject mainobj;
        public GameObject thisStuff;
        public ParticleSystem psWater;
        public Transform bottleMuzzle;
        public FVRPhysicalObject thisOBJ;
        public GameObject dis;

        public Rigidbody watterBottle;

        public AudioEvent audEvent_Shake;

        public GameObject audioPour;

        public GameObject audioDrink;

        public bool canrecover = false;

        public GameObject weightInWater;

        // Start is called before the first frame update
        void Start()
        {
            // Starts full, with the lid registered on and attached to its mount, so the bottle
            // begins closed.
            lquidLeft = maxlquid;
            Mount.RegisterAttachment(Lid);
            Lid.AttachToMount(Mount, false);
        }

        void FixedUpdate()
        {
            if (canrecover && Mount.HasAttachmentsOnIt())
            {
                if (lquidLeft < maxlquid)
                {
                    // Refills at 10 units per second, so an empty 1000-unit bottle takes 100 s;
                    // one step's overshoot past maxlquid is clamped on the next step.
                    lquidLeft += 10 * Time.deltaTime;
                }
                else if (lquidLeft > maxlquid)
                {
                    lquidLeft = maxlquid;
                }
            }
            if (lquidLeft > 0)
            {
                LVA.gameObject.SetActive(true);
            }
            // Scales to 0.9 of the visual's range: half a bottle gives 0.45.
            LVA.level = 0.9f * (lquidLeft / maxlquid);


            // The lid is re-parented to its base every step, whatever attaching or detaching did
            // to its parent.
            Lid.gameObject.transform.SetParent(lidbase.transform);

            if (hasSling)
            {
                // A joint is added only when the lid is off its mount, has a Rigidbody, has no
                // joint yet and dis is active.
                if (Lid.curMount == null && Lid.gameObject.GetComponent<Rigidbody>() != null && Lid.gameObject.GetComponent<SpringJoint>() == null && dis.activeInHierarchy)
                {
                    sj = Lid.gameObject.AddComponent<SpringJoint>();
                }
                // Reconfigured every step: spring 100 pulls the lid toward the base's origin once
                // it is more than 0.1 away, and the joint is destroyed as soon as any condition
                // for adding it fails.
                if (sj != null)
                {
                    sj.connectedBody = lidbaserig;
                    sj.spring = 100f;
                    sj.autoConfigureConnectedAnchor = false;
                    sj.connectedAnchor = new Vector3(0f, 0f, 0f);
                    sj.maxDistance = 0.1f;
                    sj.tolerance = 0.025f;
                    if (Lid.curMount != null || Lid.gameObject.GetComponent<Rigidbody>() == null || !dis.activeInHierarchy)
                    {
                        Destroy(sj);
                    }
                }
            }

            if (weightInWater.transform.localPosition.z < 0.08f)
            {
                isShaked = false;
            }
            else if (weightInWater.transform.localPosition.z > 0.08f)
            {
                if (!isShaked)
                {
                    if (lquidLeft > 0)
                    {
                        // The shake sound also needs a hand holding the main object.
                        if (mainobj.m_hand != null)
                        {
                            SM.PlayCoreSound(FVRPooledAudioType.GenericClose, audEvent_Shake, transform.position);
                        }
                    }
                    else if (lquidLeft <= 0)
                    {

                    }
                    isShaked = true;
                }
                else if (isShaked)
                {

                }
            }

            if (!dis.activeInHierarchy)
            {
                psWater.Stop();
                audioPour.SetActive(false);
                audioDrink.SetActive(false);
            }

            if (dis.activeInHierarchy)
            {
                // The mouth point is 0.2 below the head along its up axis; a muzzle within 0.25 of
                // it counts as drinking.
                Vector3 headPos = GM.CurrentPlayerBody.Head.transform.position + GM.CurrentPlayerBody.Head.transform.up * -0.2f;
                if (weightInWater.transform.localPosition.z < 0.05f)
                {
                    psWater.Stop();
                    audioPour.SetActive(false);
                    audioDrink.SetActive(false);
                }
                else if (weightInWater.transform.localPosition.z >= 0.05f)
                {
                    if (Vector3.Distance(bottleMuzzle.position, headPos) <= 0.25f)
                    {
                        if (lquidLeft > 0)
                        {
                            if (!isInfinite)
                            {
                                lquidLeft -= 0.5f;
                            }


                            audioDrink.SetActive(true);

                            if (GM.CurrentPlayerBody != null)
                            {
                                // Heals 1000 per second while health is below starting health, and
                                // resets health to starting health if above; only drinking steps
                                // apply the clamp.
                                if (GM.CurrentPlayerBody.Health < GM.CurrentPlayerBody.m_startingHealth)
                                {
                                    GM.CurrentPlayerBody.Health += (1000 * Time.deltaTime);
                                }
                                else if (GM.CurrentPlayerBody.Health > GM.CurrentPlayerBody.m_startingHealth)
                                {
                                    GM.CurrentPlayerBody.Health = GM.CurrentPlayerBody.m_startingHealth;
                                }
                            }

                        }
                        else if (lquidLeft <= 0)
                        {
                            audioDrink.SetActive(false);
                            LVA.gameObject.SetActive(false);
                        }
                    }
                    else if (Vector3.Distance(bottleMuzzle.position, headPos) > 0.25f)
                    {
                        // Away from the mouth the bottle pours, draining twice as fast as
                        // drinking.
                        audioDrink.SetActive(false);
                        if (lquidLeft > 0)
                        {
                            if (!isInfinite)
                            {
                                lquidLeft -= 1f;
                            }
                            psWater.Play();
                            audioPour.SetActive(true);
                        }
                        else if (lquidLeft <= 0)
                        {
                            psWater.Stop();
                            audioPour.SetActive(false);
                            LVA.gameObject.SetActive(false);
                        }
                    }
                }
            }

        }
    }
    /// <summary>
    /// Heals the player by healthRecoverPerFrame each frame while the can sprays, if the angle test
    /// passes for the head or the other hand and the muzzle is within maxRange of that target;
    /// health is then capped at the player's raw maximum.
    /// </summary>
    public class HealthSpray : MonoBehaviour
    {


        public HairsprayCan spray;

        private Vector3 muzzlepos;
        public GameObject lookatHead;
        public GameObject lookatOffHand;

        /// <summary>
        /// Degrees and world units; health is added once per frame, so the heal rate follows the
        /// frame rate.
        /// </summary>
        public float muzzleAngleLimit = 30f;
        public float healthRecoverPerFrame = 1f;
        public float maxRange = 0.5f;



        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

            if (GM.CurrentPlayerBody.Head.gameObject != null)
            {
                // Keeps the helper objects facing the head and the other hand so the angle tests
                // below compare against current targets.
                AxisLookAt(lookatHead.transform, GM.CurrentPlayerBody.Head.transform.position,
                            Vector3.forward);
            }

            if (spray.m_hand != null)
            {
                AxisLookAt(lookatOffHand.transform, spray.m_hand.OtherHand.gameObject.transform.position,
                            Vector3.forward);
            }




            if (spray.m_isSpraying)
            {
                // Compares this object's forward as seen in the muzzle's local frame with the same
                // vector in the head helper's frame.
                if (Vector3.Angle(spray.Muzzle.transform.InverseTransformVector(transform.forward),
                                    lookatHead.transform.InverseTransformVector(transform.forward)) < muzzleAngleLimit)
                {
                    if (Vector3.Distance(spray.Muzzle.transform.position, GM.CurrentPlayerBody.Head.transform.position) < maxRange)
                    {
                        GM.CurrentPlayerBody.Health = GM.CurrentPlayerBody.Health + healthRecoverPerFrame;
                    }
                }
                else if (Vector3.Angle(spray.Muzzle.transform.InverseTransformVector(transform.forward),
                                    lookatOffHand.transform.InverseTransformVector(transform.forward)) < muzzleAngleLimit)
                {
                    if (Vector3.Distance(spray.Muzzle.transform.position, spray.m_hand.OtherHand.gameObject.transform.position) < maxRange)
                    {
                        GM.CurrentPlayerBody.Health = GM.CurrentPlayerBody.Health + healthRecoverPerFrame;
                    }
                }
            }
            if (GM.CurrentPlayerBody.Health > GM.CurrentPlayerBody.GetMaxHealthPlayerRaw())
            {
                GM.CurrentPlayerBody.Health = GM.CurrentPlayerBody.GetMaxHealthPlayerRaw();
            }
        }

        /// <summary>
        /// Turns tr_self the shortest way so its directionAxis points at lookPos, about the cross
        /// product of the current and target directions. For example, an axis along +x and a target
        /// along +y give a 90 degree turn about +z.
        /// </summary>
        private void AxisLookAt(Transform tr_self, Vector3 lookPos,
                                    Vector3 directionAxis)
        {
            Quaternion prevRot = tr_self.rotation;

            Vector3 dirVector = lookPos - tr_self.position;

            Vector3 localDirection = tr_self.rotation * directionAxis;

            Vector3 rotAxis = Vector3.Cross(localDirection, dirVector).normalized;

            float angle = Vector3.Angle(localDirection, dirVector);

            tr_self.rotation = Quaternion.AngleAxis(angle, rotAxis) * prevRot;

        }
    }
}
