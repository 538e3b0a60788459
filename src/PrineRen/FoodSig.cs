/*
 * Links a mouth trigger on a food item to the food scripts referenced here, any of which may be
 * null. The first object named "MouthSingal" to enter becomes tempTarg and stays so until that
 * same object leaves. Each frame, Update first sets col and the food's flags from the food's own
 * state. Then, while tempTarg is within mouthDistance, it calls Eat(false) or Drink(false) on the
 * linked food. When the food is used up, this GameObject is deactivated, which stops its Update.
 */
using UnityEngine;

namespace PrineRen
{
    public class FoodSig : MonoBehaviour
    {
        /// <summary>
        /// The mouth object now in range, or null when there is none.
        /// </summary>
        public GameObject tempTarg;
        public BeefCan BC;
        public BeefCan2 BC2;
        public Kolbasa K;
        public WaterBottle WB;
        //----------------extra----------------
        public Collider col;
        /// <summary>
        /// Range at which a bite is taken, measured from this object to the mouth object's world
        /// position.
        /// </summary>
        public float mouthDistance;
        /// <summary>
        /// Moved onto the next bite point of a Kolbasa while bites remain.
        /// </summary>
        public GameObject lockPos;
        //----------------extra----------------
        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.name == "MouthSingal")
            {
                // Only the first mouth is kept; others that enter while one is held are ignored.
                if (tempTarg == null)
                {
                    tempTarg = other.gameObject;
                }
            }
        }
        private void OnTriggerExit(Collider other)
        {
            // Only the kept object leaving clears it, so any other mouth leaving has no effect.
            if (tempTarg != null)
            {
                if (other.gameObject == tempTarg)
                {
                    tempTarg = null;
                }
            }
        }
        void Update()
        {
            // While dis is active, col follows whether lquidLeft is above zero, and at zero this
            // object switches itself off. While dis is inactive, col, hasMouth and audioDrink are
            // all switched off.
            if(WB != null)
            {
                if (WB.dis.activeInHierarchy == true)
                {
                    if (WB.lquidLeft > 0)
                    {
                        col.enabled = true;
                        WB.hasMouth = true;
                    }
                    if (WB.lquidLeft <= 0)
                    {
                        WB.hasMouth = false;
                        col.enabled = false;
                        WB.audioDrink.SetActive(false);
                        gameObject.SetActive(false);
                    }
                }
                if (WB.dis.activeInHierarchy == false)
                {
                    WB.hasMouth = false;
                    col.enabled = false;
                    WB.audioDrink.SetActive(false);
                }
            }
            // For BC, the collider is on only once the can is opened and while times is above
            // zero.
            if (BC != null)
            {
                if (BC.isCanOpened == true)
                {
                    if (BC.times > 0)
                    {
                        col.enabled = true;
                    }
                    if (BC.times <= 0)
                    {
                        col.enabled = false;
                        gameObject.SetActive(false);
                    }
                }
                if (BC.isCanOpened == false)
                {
                    col.enabled = false;
                }
            }
            if (K != null)
            {
                // Kolbasa steps eattime from 2 to 1 to 0, so lockPos follows bite1, then bite2,
                // and at 0 this object switches off.
                if(K.eattime == 2)
                {
                    col.enabled = true;
                    lockPos.transform.position = K.bite1.transform.position;
                }
                if (K.eattime == 1)
                {
                    col.enabled = true;
                    lockPos.transform.position = K.bite2.transform.position;
                }
                if (K.eattime <= 0)
                {
                    col.enabled = false;
                    gameObject.SetActive(false);
                }
            }
            // For BC2, col is on only while the can is open and a portion sits on the spoon.
            if (BC2 != null)
            {
                if (BC2.isCanOpened == true)
                {
                    if (BC2.stewpiece.activeSelf == true)
                    {
                        col.enabled = true;
                    }
                    if (BC2.stewpiece.activeSelf == false)
                    {
                        col.enabled = false;
                    }
                }
                if (BC2.isCanOpened == false)
                {
                    col.enabled = false;
                }
            }

            // With no mouth target, col is switched back on whatever the checks above set, so a
            // mouth can still enter the trigger.
            if (tempTarg == null)
            {
                col.enabled = true;
            }
            if (tempTarg != null)
            {
                // Within mouthDistance the same state checks run again, and the food is also
                // consumed; Kolbasa and BeefCan2 change no meter on Eat(false).
                if(Vector3.Distance(tempTarg.transform.position, gameObject.transform.position) < mouthDistance)
                {
                    if (BC != null)
                    {
                        if (BC.isCanOpened == true)
                        {
                            if (BC.times > 0)
                            {
                                col.enabled = true;
                                // A bite waits for the last one's sound to end, as the player's do.
                                if (!BC.canEat.isPlaying)
                                {
                                    BC.Eat(false);
                                }
                            }
                            if (BC.times <= 0)
                            {
                                col.enabled = false;
                                gameObject.SetActive(false);
                            }
                        }
                        if (BC.isCanOpened == false)
                        {
                            col.enabled = false;
                        }
                    }
                    if (BC2 != null)
                    {
                        if (BC2.isCanOpened == true)
                        {
                            if (BC2.stewpiece.activeSelf == true)
                            {
                                col.enabled = true;
                                // There is no sound check here. Eat clears stewed, and BeefCan2's
                                // next Update hides stewpiece before this runs again, so one
                                // portion gives one call.
                                BC2.Eat(false);
                            }
                            if (BC2.stewpiece.activeSelf == false)
                            {
                                col.enabled = false;
                            }
                            // Switches off only once the spoon is empty and no portions remain.
                            if (BC2.stewpiece.activeSelf == false && BC2.remain <= 0) 
                            {
                                gameObject.SetActive(false);
                            }
                        }
                        if (BC2.isCanOpened == false)
                        {
                            col.enabled = false;
                        }
                    }
                    if (K != null)
                    {
                        if (K.eattime > 0)
                        {
                            col.enabled = true;
                            // While in range, a bite is taken each time the last one's sound has
                            // ended. The meter does not change.
                            if (!K.canEat.isPlaying)
                            {
                                // Each call lowers eattime by 1, so two calls use up the sausage.
                                K.Eat(false);
                            }
                        }
                        if (K.eattime <= 0)
                        {
                            col.enabled = false;
                            gameObject.SetActive(false);
                        }
                    }
                    if (WB != null)
                    {
                        if (WB.dis.activeInHierarchy == true)
                        {
                            if (WB.lquidLeft > 0)
                            {
                                col.enabled = true;
                                WB.hasMouth = true;
                                // Drink(false) is called every frame while the mouth is in range
                                // and liquid remains.
                                WB.Drink(false);
                            }
                            if (WB.lquidLeft <= 0)
                            {
                                WB.hasMouth = false;
                                col.enabled = false;
                                WB.audioDrink.SetActive(false);
                                gameObject.SetActive(false);
                            }
                        }
                        if (WB.dis.activeInHierarchy == false)
                        {
                            WB.hasMouth = false;
                            col.enabled = false;
                            WB.audioDrink.SetActive(false);
                        }
                    }
                }
            }
            // Runs last, so with no mouth target hasMouth ends the frame false, even where the WB
            // check above set it true.
            if (tempTarg == null)
            {
                if (WB != null)
                {
                    WB.hasMouth = false;
                }
            }
        }
    }
}
