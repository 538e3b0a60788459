/*
 * Maps the BY button, in streamlined mode, to a bolt-release or fire-selector action on an
 * AttachableClosedBoltWeapon. With the bolt locked, it holds the weapon's release-button flag;
 * otherwise it toggles the selector once per press. Any frame the flag is set on a weapon that has
 * a release button, the bolt is released.
 */
using FistVR;
using UnityEngine;

namespace PrineRen
{
    public class AttachableClosedBoltWeaponBoltRelease : MonoBehaviour
    {
        public AttachableClosedBolt bolt;

        public AttachableClosedBoltWeapon weapon;

        public bool buttonpressed = false;


        public void Update()
        {
            if (weapon.Interface.m_hand != null)
            {
                if (weapon.Interface.m_hand.IsInStreamlinedMode)
                {
                    if (weapon.Interface.m_hand.Input.BYButtonPressed)
                    {
                        if (bolt.m_isBoltLocked)
                        {
                            weapon.IsBoltReleaseButtonHeld = true;
                            // Marking the press here stops the same held press from toggling the
                            // selector once the bolt unlocks.
                            buttonpressed = true;
                        }
                        else if (!bolt.m_isBoltLocked)
                        {
                            if (!buttonpressed)
                            {
                                weapon.ToggleFireSelector();
                                buttonpressed = true;
                            }
                        }
                    }
                    else if (!weapon.Interface.m_hand.Input.BYButtonPressed)
                    {
                        weapon.IsBoltReleaseButtonHeld = false;
                        buttonpressed = false;
                    }
                }
            }
            if (weapon.HasBoltReleaseButton && weapon.IsBoltReleaseButtonHeld)
            {
                bolt.ReleaseBolt();
            }
        }
    }
}
