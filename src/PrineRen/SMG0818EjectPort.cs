/*
 * Each physics step sets a cover's angle and the magazine eject point for an open-bolt gun. A
 * loaded magazine closes the cover and uses the left point; an empty one switches to the right
 * point and is ejected; with no magazine the cover turns 90 degrees.
 */
using FistVR;
using HarmonyLib;
using UnityEngine;
using BepInEx;
using BepInEx.Configuration;

namespace PrineRen
{
    public class SMG0818EjectPort : MonoBehaviour
    {
        public OpenBoltReceiver gun;
        public Transform leftpos;

        public Transform rightpos;
        public GameObject coverrot;


        void Start()
        {

        }

        private void FixedUpdate()
        {
            if (gun.Magazine != null)
            {
                coverrot.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
                if (gun.Magazine.m_numRounds > 0)
                {

                    gun.MagazineEjectPos = leftpos;
                }
                else if (gun.Magazine.m_numRounds <= 0)
                {

                    gun.MagazineEjectPos = rightpos;
                    // This ejects on the first physics step that finds zero rounds, including a
                    // magazine that was inserted empty.
                    gun.EjectMag();
                }
            }
            else if (gun.Magazine == null)
            {
                gun.MagazineEjectPos = leftpos;
                coverrot.transform.localEulerAngles = new Vector3(90f, 0f, 0f);
            }
        }
    }
}
