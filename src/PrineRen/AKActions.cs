/*
 * Drives a closed-bolt rifle's hammer and fire selector every physics step. It mirrors the gun's
 * hammer-cocked flag onto the Hammer transform and its manipulator. When the selector part is let
 * go, it snaps the selector to one of three detents and writes the matching fire selector mode.
 */
using FistVR;
using H3VRUtils.Flags;
using RootMotion;
using UnityEngine;
using UnityEngine.Events;

namespace PrineRen
{
    public class AKActions : MonoBehaviour
    {

        public GameObject Hammer;
        public H3VRUtils.MonoScripts.VisualModifiers.ManipulateObject HammerMani;
        public ClosedBolt closedbolt;
        public ClosedBoltWeapon gun;
        public MagFold selector;
        public bool ishammerready = false;
        public AudioEvent click;
        public bool clicked = false;



        void Start()
        {

            // Starts with the hammer cocked, so the first FixedUpdate pins the hammer at rest and
            // keeps its manipulator off.
            gun.m_isHammerCocked = true;

        }


        void FixedUpdate()
        {

            if (gun.m_isHammerCocked)
            {
                HammerMani.enabled = false;
                Hammer.transform.localEulerAngles = new Vector3(0, 0, 0);
                ishammerready = true;
            }
            else if (!gun.m_isHammerCocked)
            {
                // ishammerready makes the 90 degree pose a one-time reset on the step the hammer
                // drops; after that, the re-enabled manipulator moves the hammer.
                if (ishammerready)
                {
                    Hammer.transform.localEulerAngles = new Vector3(90, 0, 0);
                    ishammerready = false;
                }
                
                HammerMani.enabled = true;

            }


            if (!selector.m_isHeld)
            {
                // Unity reports angles from 0 to 360, and the bands go by y: up to 54 snaps to 48
                // and mode 2, above 54 up to 64 snaps to 60 and mode 1, and above 64 snaps to 68
                // and mode 0. A release at 57 lands on 60 with mode 1.
                if (selector.gameObject.transform.localEulerAngles.y <= 54f)
                {
                   
                    // clicked allows one click per release; it is cleared only while the selector
                    // is held.
                    if (!clicked)
                    {
                        SM.PlayCoreSound(FVRPooledAudioType.Generic, click, base.gameObject.transform.position);
                        clicked = true;
                    }
                    selector.gameObject.transform.localEulerAngles = new Vector3(0, 48, 0);
                    gun.m_fireSelectorMode = 2;
                }
                else if (selector.gameObject.transform.localEulerAngles.y > 54f && selector.gameObject.transform.localEulerAngles.y <= 64f)
                {
                    
                    if (!clicked)
                    {
                        SM.PlayCoreSound(FVRPooledAudioType.Generic, click, base.gameObject.transform.position);
                        clicked = true;
                    }
                    selector.gameObject.transform.localEulerAngles = new Vector3(0, 60, 0);
                    gun.m_fireSelectorMode = 1;
                }
                else if (selector.gameObject.transform.localEulerAngles.y > 64f)
                {
                    if (!clicked)
                    {
                        SM.PlayCoreSound(FVRPooledAudioType.Generic, click, base.gameObject.transform.position);
                        clicked = true;
                    }
                    selector.gameObject.transform.localEulerAngles = new Vector3(0, 68, 0);
                    gun.m_fireSelectorMode = 0;
                }


            }

            else
            {
                if (selector.IsHeld)
                {
                    clicked = false;
                }
            }
        }
    }
}
