/*
 * Links a folding magazine part, rot, to a firearm. While a magazine is seated and the part is
 * turned less than 30 degrees, a grabbing off hand is given the fold interactable. If the off hand
 * lets go, or nobody holds the gun, the magazine is ejected instead. Once the part reaches 30
 * degrees while the off hand holds the fold, the fold's limits are pinned at 30. With no magazine,
 * the limits go back to 0–30 and the part snaps back to zero.
 */
using UnityEngine;
using FistVR;

namespace PrineRen
{
    public class MagRotate : MonoBehaviour
    {
        public GameObject rot;
        public FistVR.FVRFireArm gun;
        public MagFold fold;
        private void Awake()
        {
            
        }

        void Start()
        {
        }

        void Update()
        {
            if (gun.Magazine)
            {
                if (gun.m_hand != null)
                {
                    if (gun.m_hand.OtherHand.Input.IsGrabbing)
                    {
                        // localEulerAngles.y is read in the 0–360 range, so a small negative turn
                        // reads as about 350 and counts as 30 or more.
                        if (rot.transform.localEulerAngles.y < 30)
                        {
                            // If the off hand already holds something, it is left alone and the
                            // rest of this frame is skipped.
                            if (gun.m_hand.OtherHand.CurrentInteractable != null)
                            {
                                return;
                            }
                            gun.m_hand.OtherHand.ForceSetInteractable(fold);
                            this.fold.BeginInteraction(gun.m_hand.OtherHand);
                        }
                    }
                    else if (gun.m_hand.OtherHand.Input.IsGrabbing == false)
                    {
                        if (rot.transform.localEulerAngles.y < 30)
                        {
                            // A released off hand with the part still short of 30 degrees drops
                            // the magazine.
                            gun.EjectMag();
                        }
                    }
                    if (rot.transform.localEulerAngles.y >= 30)
                    {
                        if (gun.m_hand.OtherHand.m_currentInteractable == fold)
                        {
                            // Setting both limits to 30 locks the fold where it is for as long as
                            // it stays held.
                            fold.MinRot = 30f;
                            fold.MaxRot = 30f;
                        }
                    }
                }
                else if (gun.m_hand == null)
                {
                    if (rot.transform.localEulerAngles.y < 30)
                    {
                        gun.EjectMag();
                    }
                }
            }
            else if (gun.Magazine == false)
            {
                // Resets the range that the locked state narrowed, and puts the part back to its
                // start angle.
                fold.MinRot = 0;
                fold.MaxRot = 30f;
                rot.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
            }
        }

    }
}
