/*
 * Keeps hunger and thirst meters for the player, from 0 (worst) to 100, and shows them as "H:" and
 * "T:" text cut to whole numbers. Each frame with a player body, both meters fall by valueDropRate
 * while the scene registers damage, and they reset to 100 when it does not. Food scripts find this
 * component and add to the meters. When both meters are at 90 or above, three powerups are granted
 * once; an empty meter drains health and shows a warning object. Awake subscribes to the scene's
 * damage event and OnDestroy unsubscribes, and each hit removes a few points.
 */
using System;
using HarmonyLib;
using UnityEngine;
using UnityEngine.EventSystems;
using FistVR;
using Valve.VR.InteractionSystem;
using static UnityEngine.UI.GridLayoutGroup;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace PrineRen
{
    public class HungryAndThirsty : MonoBehaviour
    {
        public GameObject textsRot;
        public TextMesh textH, textT;

        //-----effects on healed-----
        public PowerupType put;
        public PowerUpIntensity pui;
        public PowerUpDuration pud;

        public PowerupType put2;
        public PowerUpIntensity pui2;
        public PowerUpDuration pud2;

        public PowerupType put3;
        public PowerUpIntensity pui3;
        public PowerUpDuration pud3;

        public FVRPlayerBody pb;
        //---------------------------

        public float levelOfThirsty = 100f, levelOfHungry = 100f; //0 is worst
        public bool isHealed = false;
        public GameObject hungryStomach;
        public GameObject heartBeat;

        /// <summary>
        /// These are per-frame amounts, not per-second. At 60 fps, 0.005 is 0.3 a second, about 33
        /// s from 100 to 90, and 0.001 is 0.06 a second, about 25 minutes from 90 to 0.
        /// </summary>
        public float valueDropRate = 0.005f;
        public float valueDropRate1 = 0.005f;
        public float valueDropRate2 = 0.001f;

        private void OnPlayerHit(float percentOfLife)
        {
            // The int overload of Random.Range excludes its upper bound, so each meter loses 1 to
            // 4 per hit.
            levelOfHungry -= UnityEngine.Random.Range(1, 5);
            levelOfThirsty -= UnityEngine.Random.Range(1, 5);
        }
        private void Awake()
        {
            GM.CurrentSceneSettings.PlayerTookDamageEvent += this.OnPlayerHit;
        }
        void Start()
        {

        }
        /// <summary>
        /// Passes put to OnPowerupUse, then activates the three configured powerups on the current
        /// player body.
        /// </summary>
        public void PowerUp(FVRPlayerBody fVRPlayerBody)
        {
            GM.CurrentSceneSettings.OnPowerupUse(put);
            GM.CurrentPlayerBody.ActivatePower(put, pui, pud, false, false, -1f);
            GM.CurrentPlayerBody.ActivatePower(put2, pui2, pud2, false, false, -1f);
            GM.CurrentPlayerBody.ActivatePower(put3, pui3, pud3, false, false, -1f);
        }

        void Update()
        {
            pb = GM.CurrentPlayerBody;
            textH.text = "H:" + (int)levelOfHungry;
            textT.text = "T:" + (int)levelOfThirsty;

            // The distance is taken to the left hand. Within 0.15 m the text turns 90 degrees on
            // x. With no player body there is no hand, and the text stays as it is.
            if (pb != null)
            {
                Vector3 leftHandPos = GM.CurrentPlayerBody.LeftHand.transform.position;
                if (Vector3.Distance(transform.position, leftHandPos) <= 0.15f)
                {
                    textsRot.transform.localEulerAngles = new Vector3(90, 0, 0);
                }
                else if (Vector3.Distance(transform.position, leftHandPos) > 0.15f)
                {
                    textsRot.transform.localEulerAngles = new Vector3(0, 0, 0);
                }

                if(pb.Health <= 0)
                {
                    pb.KillPlayer(true);
                    levelOfHungry = 100;
                    levelOfThirsty = 100;
                }
                // Where damage is not registered, the meters are held at 100 and the health drain
                // below never runs.
                if (GM.CurrentSceneSettings.DoesDamageGetRegistered)
                {
                    levelOfHungry -= valueDropRate;
                    levelOfThirsty -= valueDropRate;
                }
                else if (!GM.CurrentSceneSettings.DoesDamageGetRegistered)
                {
                    levelOfHungry = 100;
                    levelOfThirsty = 100;
                }

                // Clamping comes after the drop and after any food added since the last frame, so
                // a meal that overshoots is cut back to 100 here.
                if (levelOfThirsty > 100)
                {
                    levelOfThirsty = 100;
                }
                else if (levelOfThirsty < 0)
                {
                    levelOfThirsty = 0;
                }

                if (levelOfHungry > 100)
                {
                    levelOfHungry = 100;
                }
                else if (levelOfHungry < 0)
                {
                    levelOfHungry = 0;
                }

                // isHealed makes the powerups fire once per stay in the full range. Any meter
                // falling under 90 or 10 clears it, and under 90 the slower valueDropRate2 takes
                // over.
                if (levelOfThirsty >= 90 & levelOfHungry >= 90)
                {
                    hungryStomach.SetActive(false);
                    heartBeat.SetActive(false);
                    valueDropRate = valueDropRate1;

                    if (isHealed == false)
                    {
                        PowerUp(pb);
                        isHealed = true;
                    }
                }
                if (levelOfHungry < 90 || levelOfThirsty < 90)
                {
                    valueDropRate = valueDropRate2;
                    isHealed = false;
                }

                if (levelOfHungry < 10)
                {
                    hungryStomach.SetActive(true);
                    isHealed = false;
                }
                if (levelOfThirsty < 10)
                {
                    heartBeat.SetActive(true);
                    isHealed = false;
                }

                // At 0, each empty meter takes 0.1 health per frame, so two empty meters take 0.2;
                // at 60 fps that is 6 or 12 health a second.
                if (levelOfThirsty <= 0)
                {
                    valueDropRate = valueDropRate2;

                    pb.Health -= 0.1f;

                    heartBeat.SetActive(true);
                    isHealed = false;
                }
                if (levelOfHungry <= 0)
                {
                    valueDropRate = valueDropRate2;

                    pb.Health -= 0.1f;

                    hungryStomach.SetActive(true);
                    isHealed = false;
                }
                // Each warning stays active below 10. At 10 or more it switches off.
                if (levelOfHungry >= 10)
                {
                    hungryStomach.SetActive(false);
                }
                if (levelOfThirsty >= 10)
                {
                    heartBeat.SetActive(false);
                }

                if (levelOfHungry > 10)
                {
                    hungryStomach.SetActive(false);
                }
                if (levelOfThirsty > 10)
                {
                    heartBeat.SetActive(false);
                }

                
                
            }
            else if (pb == null)
            {

            }
            
        }

        /// <summary>
        /// Removes the handler added in Awake so the scene event holds no reference to a destroyed
        /// component.
        /// </summary>
        private void OnDestroy()
        {
            GM.CurrentSceneSettings.PlayerTookDamageEvent -= this.OnPlayerHit;
        }
    }
}
