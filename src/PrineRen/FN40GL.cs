/*
 * Runs a sliding forehand for a closed-bolt weapon in FixedUpdate. Flipping the sight past 15
 * degrees opens the action. The forehand then springs back to a stop and cocks the hammer, and
 * pulling it further back exposes the chamber and ejects a loaded round once per opening. Pushing
 * the forehand near home closes the action and moves the holding hand onto the alternate grip.
 * Every step, the bolt's local z follows the forehandle and a waggle joint's limits follow two
 * reference rotations.
 */
using UnityEngine;
using FistVR;
using Valve.VR;
using RootMotion;

namespace PrineRen
{
    public class FN40GL : MonoBehaviour
    {
        public FVRInteractiveObject forehandle;
        public FVRFireArmChamber chamber;
        public bool isOpen = false;
        public bool springed = false;
        public bool ejected = false;
        public Collider forehandlecol;
        public Collider chambercol;
        public FVRAlternateGrip foregrip;
        public Collider foregripcol;
        public AR15HandleSightFlipper button;
        public AudioEvent click;
        public float Zaxisref;
        public WaggleJoint wag;
        public GameObject wagjointlimitrot;
        public GameObject wagjointlimitrot2;
        public ClosedBoltWeapon gun;
        public ClosedBolt bolt;


        void FixedUpdate()
        {
            // Both limits come from the x angles of the two reference objects as x/10*8.5 plus
            // x2/10*21.5, so 10 and 20 degrees give 8.5 + 43 = 51.5.
            wag.angleLimitLeft = ((wagjointlimitrot.transform.localEulerAngles.x / 10f) * 8.5f) + (wagjointlimitrot2.transform.localEulerAngles.x / 10f) * 21.5f;
            wag.angleLimitRight = ((wagjointlimitrot.transform.localEulerAngles.x / 10f) * 8.5f) + (wagjointlimitrot2.transform.localEulerAngles.x / 10f) * 21.5f;
            //--composite sight angle flap-//
            if (button.Flipsight.transform.localEulerAngles.z > 15 && !button.m_isLargeAperture)
            {
                SM.PlayCoreSound(FVRPooledAudioType.Generic, click, button.Flipsight.transform.position);
                button.m_isLargeAperture = true;
                isOpen = true;
            }

            if (isOpen == true)
            {
                foregrip.enabled = false;
                foregripcol.enabled = false;
                forehandlecol.enabled = true;
                if (!springed)
                {
                    if (forehandle.gameObject.transform.localPosition.z > -0.0175f)
                    {
                        // SmoothDamp aims at -0.02, past the -0.0175 stop, because it only
                        // approaches its target and would never reach it exactly. Zaxisref carries
                        // its velocity between steps, and x and y are reset to 0.
                        forehandle.gameObject.transform.localPosition = new Vector3(0, 0, Mathf.SmoothDamp(forehandle.gameObject.transform.localPosition.z, -0.02f, ref Zaxisref, 0.15f));
                    }
                    else if (forehandle.gameObject.transform.localPosition.z <= -0.0175f)
                    {
                        springed = true;
                        gun.CockHammer(true);
                    }
                }

                if (forehandle.IsHeld)
                {
                    if (forehandle.gameObject.transform.localPosition.z > -0.005f)
                    {
                        // Closing snaps the forehand home and clears ejected so the next opening
                        // can eject again.
                        isOpen = false;
                        forehandle.gameObject.transform.localPosition = new Vector3(0, 0, 0);
                        ejected = false;
                    }
                }

            }
            else if (isOpen == false)
            {
                springed = false;
                if (forehandle.IsHeld)
                {
                    foregrip.enabled = true;
                    foregripcol.enabled = true;
                    // The hand is taken before the forehandle's interaction is broken and is then
                    // given to the foregrip, so the player keeps hold of the weapon by the
                    // alternate grip.
                    FVRViveHand h = forehandle.m_hand;
                    forehandle.ForceBreakInteraction();
                    foregrip.BeginInteraction(h);
                    h.ForceSetInteractable(foregrip);
                    forehandlecol.enabled = false;
                }
            }

            if (forehandle.gameObject.transform.localPosition.z > -0.1f)
            {
                chambercol.enabled = false;
                chamber.IsManuallyChamberable = false;
            }
            else if (forehandle.gameObject.transform.localPosition.z <= -0.1f)
            {
                chambercol.enabled = true;
                chamber.IsManuallyChamberable = true;
                // ejected limits ejection to once per opening, and an empty chamber still sets it.
                // The round leaves at the ejection point with zero velocity and spin.
                if (!ejected)
                {
                    if (chamber.IsFull)
                    {
                        chamber.EjectRound(gun.RoundPos_Ejection.position, new Vector3(0, 0, 0), new Vector3(0, 0, 0), false);
                    }
                    ejected = true;
                }
            }

            bolt.gameObject.transform.localPosition = new Vector3(0, 0, forehandle.gameObject.transform.localPosition.z);
        }
    }
}
