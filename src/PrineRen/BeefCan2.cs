/*
 * Runs a can of stew eaten with a spoon. Turning the ring past 85 degrees opens the can, and each
 * dip of the spoon tip into the stew trigger takes one of four portions. Bringing a loaded spoon
 * near the player's mouth calls Eat. Each frame, Update moves the spoon with the hand or parks it
 * in its holder, shows the stew piece while stewed is set, and eases StewGeo down through the stew
 * markers as remain falls. Eat adds refill to the HungryAndThirsty meter found at Start and clears
 * stewed, so the next portion needs a new dip.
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
using Valve.VR;

namespace PrineRen
{
    public class BeefCan2 : MonoBehaviour
    {
        public Cloth cl;
        public GameObject main;
        public GameObject spooncol;
        public Collider spoongrabcol;
        public FVRPhysicalObject spoonhold;
        public GameObject thisStuff;
        public GameObject ringMani;
        public GameObject ring;
        public GameObject lidRing;
        public GameObject canLid;
        public GameObject beef;
        public AudioSource canEat;
        public AudioSource canOpen;
        public HungryAndThirsty hAt;
        public GameObject spoonholder,spoon,stewpiece,spoontip;
        public GameObject stew1, stew2, stew3, stew4, stew5;
        public GameObject StewGeo;
        public Collider col;
        /// <summary>
        /// On each player bite, dry is taken from thirst and refill is added to hunger; with these
        /// defaults a bite costs no thirst and fills hunger by 100, which HungryAndThirsty clamps
        /// to 100.
        /// </summary>
        public float dry = 0f;
        public float refill = 100f;
        public bool isEated = false;
        public bool isCanOpened = false;
        /// <summary>
        /// Portions left, from 4 down to 0. Only whole steps of 1 are taken, so the exact == checks
        /// in Update match.
        /// </summary>
        public float remain = 4;
        /// <summary>
        /// True while the spoon carries a portion: a dip sets it and Eat clears it.
        /// </summary>
        public bool stewed = false;
        public Vector3 velsp = Vector3.zero, velsp2 = Vector3.zero;
        public bool spawned = false;
        /// <summary>
        /// With isPlayer false only the sound and the flags change, which is how FoodSig calls it;
        /// isEated then blocks another bite until the spoon leaves the mouth area.
        /// </summary>
        public void Eat(bool isPlayer)
        {
            canEat.Play();
            //------extra-----------------------
            if (hAt != null)
            {
                if (isPlayer)
                {
                    hAt.levelOfHungry += refill;
                    hAt.levelOfThirsty -= dry;
                }
            }
            else if (hAt == null)
            {
            }
            //------extra-----------------------

            isEated = true;
            stewed = false;
        }
        void Start()
        {
            spoonholder.transform.localEulerAngles = new Vector3(0,  0,  0);
            // Null if the scene has no HungryAndThirsty, in which case Eat skips the meter.
            hAt = UnityEngine.Object.FindObjectOfType<HungryAndThirsty>();
            stewpiece.SetActive(false);
            remain = 4;
            col.enabled = true;
            spoongrabcol.enabled = true;
        }
        /// <summary>
        /// A dip counts only while the spoon is empty, so re-entering the stew with a portion
        /// already on the spoon does not take a second one.
        /// </summary>
        void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.name == "SpoonTip")
            {
                if (!stewed)
                {
                    stewed = true;
                    remain -= 1;
                }
            }
        }
        /// <summary>
        /// Turns tr_self by the shortest rotation that points its local directionAxis at lookPos,
        /// then keeps only the local x angle, so the object only pitches.
        /// </summary>
        private void AxisLookAt(Transform tr_self, Vector3 lookPos, Vector3 directionAxis)
        {
            var rot = tr_self.rotation;
            Vector3 dir = lookPos - tr_self.position;
            Vector3 forward = tr_self.rotation * directionAxis;
            Vector3 axis = Vector3.Cross(forward, dir).normalized;
            float angle = Vector3.Angle(forward, dir);
            tr_self.rotation = Quaternion.AngleAxis(angle, axis) * rot;
            tr_self.localEulerAngles = new Vector3(tr_self.localEulerAngles.x, 0, 0);
        }
        void Update()
        {
            
            // The spoon's own collider exists only while the spoon is held.
            if(spoonhold.m_isHeld == true)
            {
                spooncol.SetActive(true);
            }
            if (spoonhold.m_isHeld == false)
            {
                spooncol.SetActive(false);
            }
            // A held spoon copies the hand's world position and rotation every frame and shows its
            // tip.
            if (spoonhold.m_hand != null)
            {
                spoon.transform.position = spoonhold.m_hand.gameObject.transform.position;
                spoon.transform.eulerAngles = spoonhold.m_hand.gameObject.transform.eulerAngles;
                spoontip.SetActive(true);
            }
            else if (spoonhold.m_hand == null)
            {
                // While stew is left or a portion is on the spoon, a released spoon snaps back to
                // the holder's origin. Once the can is empty and the spoon is clear, the spoon can
                // no longer be grabbed.
                if ( remain > 0 || stewed == true)
                {
                    spoon.transform.localPosition = new Vector3(0, 0, 0);
                    spoon.transform.localEulerAngles = new Vector3(0, 0, 0);
                    spoontip.SetActive(false);
                }
                else if (remain <= 0 && stewed == false)
                {
                    spoongrabcol.enabled = false;
                    spoonholder.transform.localEulerAngles = new Vector3(0, 0, 0);
                }
            }

            // stewpiece mirrors stewed, and FoodSig reads it to tell whether the spoon is loaded.
            if(stewed == true)
            {
                stewpiece.SetActive(true);
            }else if (stewed == false)
            {
                stewpiece.SetActive(false);
            }

            if(isCanOpened)
            {
                // StewGeo eases toward the marker for the current remain: Lerp with Time.deltaTime
                // * 1 closes about 1/60 of the gap per frame at 60 fps. When the can is empty it
                // moves ten times faster to stew5, then shrinks to zero once it is within 0.0001.
                if(remain <= 0)
                {
                    col.enabled = false;
                    StewGeo.transform.localPosition = Vector3.Lerp(StewGeo.transform.localPosition, stew5.transform.localPosition, Time.deltaTime * 10);
                    if (Vector3.Distance(StewGeo.transform.position, stew5.transform.position) <= 0.0001f)
                    {
                       StewGeo.transform.localScale = Vector3.Lerp(StewGeo.transform.localScale, new Vector3(0, 0, 0), Time.deltaTime * 7.5f);
                    }
                }
                else if (remain == 4)
                {
                    col.enabled = true;
                    StewGeo.transform.localPosition = Vector3.Lerp(StewGeo.transform.localPosition, stew4.transform.localPosition, Time.deltaTime * 1);
                }
                else if (remain == 3)
                {
                    col.enabled = true;
                    StewGeo.transform.localPosition = Vector3.Lerp(StewGeo.transform.localPosition, stew3.transform.localPosition, Time.deltaTime * 1);
                }
                else if (remain == 2)
                {
                    col.enabled = true;
                    StewGeo.transform.localPosition = Vector3.Lerp(StewGeo.transform.localPosition, stew2.transform.localPosition, Time.deltaTime * 1);
                }
                else if (remain == 1)
                {
                    //-----dodgeCluster-----
                    cl.enabled = false;
                    //----------------------

                    col.enabled = true;
                    StewGeo.transform.localPosition = Vector3.Lerp(StewGeo.transform.localPosition, stew1.transform.localPosition, Time.deltaTime * 1);
                }
            }

            // The opening sound, the flag and StewGeo trigger only on the first frame the ring
            // passes 85 degrees, though ringMani is hidden on every such frame.
            if (ring.transform.localEulerAngles.z >= 85)
            {
                ringMani.SetActive(false);
                if (isCanOpened == false)
                {
                    canOpen.Play();
                    isCanOpened = true;
                    StewGeo.SetActive(true);
                }
            }
            // lidRing shows only while the lid's x angle is below 60.
            if (canLid.transform.localEulerAngles.x < 60)
            {
                lidRing.SetActive(true);
            }
            else if (canLid.transform.localEulerAngles.x >= 60)
            {
                lidRing.SetActive(false);
            }

            // Eating needs the lid past 45 degrees. The mouth point is 0.2 m below the head along
            // its up axis; for example, a loaded, uneaten spoon whose tip is 0.15 m from that
            // point takes one bite once no sound is playing.
            if(canLid.transform.localEulerAngles.x > 45f)
            {
                Vector3 eatPos = GM.CurrentPlayerBody.Head.transform.position + GM.CurrentPlayerBody.Head.transform.up * -0.2f;
                if (remain > 0)
                {
                    spoonholder.transform.localEulerAngles = new Vector3(45, 0, 0);
                }
                if (Vector3.Distance( spoontip.transform.position, eatPos) <= 0.2f)
                {
                    if (!canEat.isPlaying)
                    {
                        if (isEated == false && stewed == true)
                        {
                            Eat(true);
                        }
                        if (isEated == true)
                        {
                        }
                    }
                }
                else if (Vector3.Distance(spoontip.transform.position, eatPos) > 0.2f)
                {
                    // Moving the tip more than 0.2 m away after a bite clears isEated, so the next
                    // loaded spoon can be eaten.
                    if (isEated == true && stewed == false)
                    {
                        isEated = false;
                    }
                }
            }
        }
    }
}
