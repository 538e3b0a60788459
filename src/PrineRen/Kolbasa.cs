/*
 * Runs a sausage eaten in two bites. eattime counts 2, 1, 0, and each value shows one of three
 * meshes and sizes the capsule to match. Update takes a bite when the current bite point comes
 * within 0.2 m of a point 0.2 m below the head. Eat then adds refill to hunger and removes dry
 * from thirst for the player.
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
    public class Kolbasa : MonoBehaviour
    {
        public Transform bite1, bite2;
        public CapsuleCollider col;
        public GameObject kolbasa1, kolbasa2, kolbasa3;
        public AudioSource canEat;
        public float dry = 5f;
        public float refill = 20f;
        public bool isEated = false;
        /// <summary>
        /// Bites left; FoodSig also lowers it through Eat(false).
        /// </summary>
        public float eattime = 2f;
        public HungryAndThirsty hAt;

        void Start()
        {
            col.height = 0.4f;
            col.center = new Vector3(0, 0, 0.15f);
            // Null if the scene has no HungryAndThirsty, in which case Eat changes no meter.
            hAt = UnityEngine.Object.FindObjectOfType<HungryAndThirsty>();
            kolbasa1.SetActive(true);
            kolbasa2.SetActive(false);
            kolbasa3.SetActive(false);
        }
        public void Eat(bool isPlayer)
        {
            canEat.Play();
            //------extra-----------------------
            if (hAt != null)
            {
                if (isPlayer)
                {
                    hAt.levelOfHungry = hAt.levelOfHungry + refill;
                    hAt.levelOfThirsty = hAt.levelOfThirsty - dry;
                }
            }

            else if (hAt == null)
            {
            }
            //------extra-----------------------

            isEated = true;
            eattime -= 1;
        }
        void Update()
        {
            Vector3 eatPos = GM.CurrentPlayerBody.Head.transform.position + GM.CurrentPlayerBody.Head.transform.up * -0.2f;
            // The capsule and meshes are set every frame from eattime, so an Eat from FoodSig
            // changes the shape on the next frame.
            if (eattime == 2)
            {
                col.height = 0.4f;
                col.center = new Vector3(0, 0, 0.15f);
                kolbasa1.SetActive(true);
                kolbasa2.SetActive(false);
                kolbasa3.SetActive(false);
                // Moving bite1 more than 0.2 m away clears isEated, and the first bite also waits
                // for any playing sound to end.
                if (Vector3.Distance(bite1.position, eatPos) > 0.2f)
                {
                    isEated = false;
                }
                else if (Vector3.Distance(bite1.position, eatPos) <= 0.2f)
                {
                    if (!canEat.isPlaying)
                    {
                        if (isEated == false && eattime > 0)
                        {
                            Eat(true);
                        }
                    }
                }
            }
            else if (eattime == 1)
            {
                col.height = 0.25f;
                col.center = new Vector3(0, 0, 0.1f);
                kolbasa1.SetActive(false);
                kolbasa2.SetActive(true);
                kolbasa3.SetActive(false);
                // After the first bite isEated is still true, so bite2 must first move at least
                // 0.4 m away before a return within 0.2 m takes the second bite. Between 0.2 and
                // 0.4 m nothing changes.
                if (Vector3.Distance(bite2.position, eatPos) >= 0.4f)
                {
                    isEated = false;
                }
                else if (Vector3.Distance(bite2.position, eatPos) <= 0.2f)
                {
                    if (isEated == false && eattime > 0)
                    {
                        Eat(true);
                    }
                }
            }
            else if (eattime <= 0)
            {
                col.height = 0.15f;
                col.center = new Vector3(0, 0, 0.05f);
                kolbasa1.SetActive(false);
                kolbasa2.SetActive(false);
                kolbasa3.SetActive(true);
            }
        }
    }
}
