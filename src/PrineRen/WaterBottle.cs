/*
 * Simulates a bottle whose level, shake sound, pouring and drinking are driven each frame by the
 * local z of weightInWater. lquidLeft starts at 100 and scales the LVA level. While dis is active
 * and the weight sits at 0.05 or more, a muzzle within 0.25 of a point below the player's head
 * calls Drink. Otherwise the bottle pours, unless hasMouth is set. When the liquid runs out, the
 * liquid and thisStuff are hidden.
 */
using FistVR;
using UnityEngine;
using UnityEngine.UI;

namespace PrineRen
{
    public class WaterBottle : MonoBehaviour
    {
        /// <summary>
        /// Each call takes 0.5 from lquidLeft, and raises levelOfThirsty by one only when hAt
        /// exists and the drinker is the player. Update calls it every frame at the mouth, so a
        /// full bottle drains in 200 frames.
        /// </summary>
        public void Drink(bool isPlayer)
        {
            lquidLeft -= 0.5f;
            audioDrink.SetActive(true);
            if (hAt != null)
            {
                if (isPlayer)
                {
                    hAt.levelOfThirsty++;
                    return;
                }
            }
        }

        private void Start()
        {
            // hAt stays null when no HungryAndThirsty exists, and Drink then still drains liquid.
            hAt = FindObjectOfType<HungryAndThirsty>();
        }

        private void Update()
        {
            // Example: lquidLeft 100 gives level 0.9 and 50 gives 0.45. Drains of 0.5 or 1 can
            // leave lquidLeft slightly below zero.
            LVA.level = 0.009f * lquidLeft;
            if (weightInWater.transform.localPosition.z < 0.08f)
            {
                // isShaked makes the shake fire once per crossing above 0.08, with a sound only
                // when liquid is left and mainobj is in a hand. A value of exactly 0.08 changes
                // nothing.
                isShaked = false;
            }
            else if (weightInWater.transform.localPosition.z > 0.08f && !isShaked)
            {
                if (lquidLeft > 0f)
                {
                    if (mainobj.m_hand != null)
                    {
                        SM.PlayCoreSound(FVRPooledAudioType.Generic, audEvent_Shake, transform.position);
                    }
                }
                isShaked = true;
            }
            // While dis is inactive, pouring and both sounds are stopped every frame.
            if (!dis.activeInHierarchy)
            {
                IsPouring = false;
                psWater.Stop();
                audioPour.SetActive(false);
                audioDrink.SetActive(false);
            }
            if (dis.activeInHierarchy)
            {
                // The mouth point lies 0.2 below the head along the head's own up axis.
                var mouthPos = GM.CurrentPlayerBody.Head.transform.position + GM.CurrentPlayerBody.Head.transform.up * -0.2f;
                if (weightInWater.transform.localPosition.z < 0.05f)
                {
                    IsPouring = false;
                    psWater.Stop();
                    audioPour.SetActive(false);
                    audioDrink.SetActive(false);
                    return;
                }
                if (weightInWater.transform.localPosition.z >= 0.05f)
                {
                    if (Vector3.Distance(bottleMuzzle.position, mouthPos) <= 0.25f)
                    {
                        if (lquidLeft > 0f)
                        {
                            Drink(true);
                            return;
                        }
                        if (lquidLeft <= 0f)
                        {
                            // An empty bottle at the mouth hides the liquid and thisStuff, but
                            // leaves IsPouring and the pour effect as they were.
                            audioDrink.SetActive(false);
                            LVA.gameObject.SetActive(false);
                            thisStuff.SetActive(false);
                        }
                    }
                    else if (Vector3.Distance(bottleMuzzle.position, mouthPos) > 0.25f)
                    {
                        if (lquidLeft > 0f)
                        {
                            if (!hasMouth)
                            {
                                // Pouring drains 1 per frame, twice the drinking rate.
                                lquidLeft -= 1f;
                                IsPouring = true;
                                psWater.Play();
                                audioPour.SetActive(true);
                                audioDrink.SetActive(false);
                            }
                            // With hasMouth set, the bottle never pours and only drains by
                            // drinking at the mouth.
                            if (hasMouth)
                            {
                                IsPouring = false;
                                psWater.Stop();
                                audioPour.SetActive(false);
                                return;
                            }
                        }
                        else if (lquidLeft <= 0f)
                        {
                            IsPouring = false;
                            psWater.Stop();
                            audioPour.SetActive(false);
                            LVA.gameObject.SetActive(false);
                            thisStuff.SetActive(false);
                        }
                    }
                }
            }
        }

        public LiquidVolumeAnimator LVA;

        public FVRPhysicalObject mainobj;

        public GameObject thisStuff;

        public float lquidLeft = 100f;

        public bool IsPouring;

        public bool isShaked = false;

        public ParticleSystem psWater;

        public HungryAndThirsty hAt;

        public Transform bottleMuzzle;

        public FVRPhysicalObject thisOBJ;

        public GameObject dis;

        public Rigidbody watterBottle;

        public AudioEvent audEvent_Shake;

        public GameObject audioPour;

        public GameObject audioDrink;

        public GameObject weightInWater;

        public bool spawned;

        public bool hasMouth;
    }
}
