/*
 * Turns a flip-sight component into a momentary button for a shot-clock device. While a power
 * switch is tilted past 45 degrees, the collider is on, and moving the flipper to its end position
 * sets one of four button flags on ShotClockMP2; the mode bools pick which one. The bools are
 * tested in the order SecMinusAndStart, SecPlus, MenuMinus, MenuPlus, so only the first one that
 * is set is acted on. With the switch below 45 degrees, the collider is off and the aperture flag
 * is held true.
 */
using FistVR;
using HarmonyLib;
using UnityEngine;
using BepInEx;
using BepInEx.Configuration;
using wind;

namespace PrineRen
{
    public class SCshutDown : UnityEngine.MonoBehaviour
    {
        public Collider col;

        public GameObject powersw;

        public AR15HandleSightFlipper but;

        public ShotClockMP2 SCMP2;

        /// <summary>
        /// These four bools select which button flag this instance drives.
        /// </summary>
        public bool isMenuPlus = false;

        public bool isMenuMinus = false;

        public bool isSecPlus = false;

        public bool isSecMinusAndStart = false;
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            // localEulerAngles.x lies between 0 and 360, so a switch tilted to -10 degrees reads
            // as 350 and counts as on.
            if (powersw.transform.localEulerAngles.x > 45f)
            {
                col.enabled = true;
                if (isSecMinusAndStart)
                {
                    // A gap under 1 degree between the flipper's end rotation and its current
                    // rotation counts as a press. Setting m_isLargeAperture afterwards keeps the
                    // press from being handled again until that flag is cleared.
                    if (but.m_flipsightEndRotX - but.m_flipsightCurRotX < 1f)
                    {
                        if (!but.m_isLargeAperture)
                        {
                            SCMP2.but4P = true;

                            // Unlike the other buttons, the aperture flag is latched only when
                            // menu is nonzero; with menu at 0, but4P is set again on every frame
                            // the flipper sits at its end.
                            if (SCMP2.menu != 0)
                            {
                                but.m_isLargeAperture = true;
                            }
                        }
                    }

                    else if (but.m_flipsightEndRotX - but.m_flipsightCurRotX > 1f)
                    {
                        // On release, a gap over 1 degree, the button flag is cleared only while
                        // the aperture flag is still true.
                        if (but.m_isLargeAperture)
                        {
                            SCMP2.but4P = false;
                        }
                    }
                }
                else if (isSecPlus)
                {

                    if (but.m_flipsightEndRotX - but.m_flipsightCurRotX < 1f)
                    {
                        if (!but.m_isLargeAperture)
                        {
                            SCMP2.but3P = true;
                            but.m_isLargeAperture = true;
                        }
                    }
                    else if (but.m_flipsightEndRotX - but.m_flipsightCurRotX > 1f)
                    {
                        if (but.m_isLargeAperture)
                        {
                            SCMP2.but3P = false;
                        }
                    }
                }
                else if (isMenuMinus)
                {
                    if (but.m_flipsightEndRotX - but.m_flipsightCurRotX < 1f)
                    {

                        if (!but.m_isLargeAperture)
                        {
                            SCMP2.but2P = true;
                            but.m_isLargeAperture = true;
                        }
                    }
                    else if (but.m_flipsightEndRotX - but.m_flipsightCurRotX > 1f)
                    {
                        if (but.m_isLargeAperture)
                        {
                            SCMP2.but2P = false;
                        }
                    }
                }
                else if (isMenuPlus)
                {
                    if (but.m_flipsightEndRotX - but.m_flipsightCurRotX < 1f)
                    {
                        if (!but.m_isLargeAperture)
                        {
                            SCMP2.but1P = true;
                            but.m_isLargeAperture = true;
                        }
                    }
                    else if (but.m_flipsightEndRotX - but.m_flipsightCurRotX > 1f)
                    {
                        if (but.m_isLargeAperture)
                        {
                            SCMP2.but1P = false;
                        }
                    }
                }
               }
            else
            if (powersw.transform.localEulerAngles.x < 45f)
            {
                // At exactly 45 degrees neither branch runs, and the collider keeps its last
                // state.
                col.enabled = false;
                // Holding the aperture flag true while powered off means no press is detected
                // after power-on until that flag is cleared.
                but.m_isLargeAperture = true;
            }
             }
    }
}
