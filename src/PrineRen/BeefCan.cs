/*
 * Runs an openable can of food. Update reads the pull ring and lid rotations to play the opening
 * sound once and to switch their grab handles. Once the lid passes 45 degrees on x, the player can
 * eat by bringing either the grabbed ration piece or the whole can near a point just below the
 * head. Each bite plays the eating sound, may raise hunger and lower thirst on the
 * HungryAndThirsty object found in Start, and lowers times; at zero the food is switched off.
 */
using FistVR;
using UnityEngine;

namespace PrineRen
{
    public class BeefCan : MonoBehaviour
    {
        public GameObject thisStuff;
        public float dry = 0f;
        public float refill = 100f;
        public bool isEated = false;
        public bool isCanOpened = false;
        public GameObject ringMani, ring, lidRing, canLid, beef;
        public GameObject rationGeo;
        public FVRInteractiveObject ration;
        public AudioSource canEat;
        public AudioSource canOpen;
        public HungryAndThirsty hAt;
        /// <summary>
        /// Bites left, never taken below zero; at zero Update hides the ration, beef and thisStuff.
        /// With the default 3, the third bite empties the can.
        /// </summary>
        public int times = 3;

        private void Start()
		{
			hAt = FindObjectOfType<HungryAndThirsty>();
		}
		
		/// <summary>
		/// Makes the hand let go of the ration piece first, then counts the bite; hunger and thirst
		/// change only when isPlayer is true and hAt was found.
		/// </summary>
		public void Eat(bool isPlayer)
		{
			ration.ForceBreakInteraction();
            canEat.Play();
            if (hAt != null)
            {
                if(isPlayer)
                {
                    hAt.levelOfHungry = hAt.levelOfHungry + refill;
				    hAt.levelOfThirsty = hAt.levelOfThirsty - dry;  
                }
				              
			}
            if (times > 0)
            {
                times--;
            }
		}
		
		private void Update()
        {
            if(ring.transform.localEulerAngles.z >= 85)
            {
                ringMani.SetActive(false);
                if (!isCanOpened)
                {
                    // Latched so the sound plays once, not on every frame the ring stays past 85.
                    canOpen.Play();
                    isCanOpened = true;
                }
            }
			if(canLid.transform.localEulerAngles.x < 60)
			{
                lidRing.SetActive(true);
			}
            if(canLid.transform.localEulerAngles.x >= 60)
			{
                lidRing.SetActive(false);
			}
            if (canLid.transform.localEulerAngles.x > 45)
            {
                // Eating point 0.2 below the head along the head's own up axis; both eating paths
                // use a 0.2 radius around it.
                Vector3 phead = GM.CurrentPlayerBody.Head.transform.position + GM.CurrentPlayerBody.Head.transform.up * (-0.2f);
                if (times > 0)
                {
                    ration.gameObject.SetActive(true);
                    ration.enabled = true;
                }
                if (ration.m_isHeld)
                {
                        rationGeo.transform.position = ration.m_hand.transform.position;
                        rationGeo.transform.rotation = ration.m_hand.transform.rotation;
                        if (Vector3.Distance(GM.CurrentPlayerBody.Head.transform.position + GM.CurrentPlayerBody.Head.transform.up * (-0.2f), rationGeo.transform.position) <= 0.2f && !canEat.isPlaying)
                        {
                            Eat(true);
                        }
                    
                }
                if(times <= 0)
                {
                    ration.gameObject.SetActive(false);
                    if (ration.m_isHeld)
                    {
                        ration.ForceBreakInteraction();
                    }
                    ration.enabled = false;
                    rationGeo.SetActive(false);
                    beef.SetActive(false);
                    thisStuff.SetActive(false);
                    ration.IsSimpleInteract = false;
                }
                if (!ration.m_isHeld)
                {
                    rationGeo.transform.localPosition = new Vector3(0,0,0);
                    rationGeo.transform.localRotation = Quaternion.identity;
                    if(Vector3.Distance(transform.position, phead) <= 0.2f && !canEat.isPlaying)
                    {
                       // One bite per approach: isEated is cleared only after the can moves more
                       // than 0.2 away, so it must be pulled back and brought in again.
                       if(!isEated)
                        {
                            canEat.Play();
                            if (hAt != null)
						    {
							    hAt.levelOfHungry = hAt.levelOfHungry + refill;
							    hAt.levelOfThirsty = hAt.levelOfThirsty - dry;
						    }
                            if (times > 0)
                            {
                                times--;
                            }
                            isEated = true;
                        }
                    }
                    if(Vector3.Distance(transform.position, phead) > 0.2f)
                    {
                        isEated = false;
                    }
                }
			}
            
        }
    }
}
