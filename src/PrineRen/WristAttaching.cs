using FistVR;
using UnityEngine;

namespace PrineRen
{
    public class WristAttaching : MonoBehaviour
    {
        public FVRPhysicalObject mainObj;
        public FVRInteractiveObject grabInterface;
        public GameObject phys;
        public BoxCollider mainCol;
        public Rigidbody mainRig;
        public GameObject posLeft;
        public GameObject posRight;
        public GameObject WatchGeo;
        public GameObject posMiddle;

        public bool LeftOn = false;
        public bool RightOn = false;

        public AR15HandleSightFlipper flipper;


        void FixedUpdate()
        {
            if (mainObj.m_isHeld)
            {
                // LeftOn means attached to Hands[0] and RightOn means attached to Hands[1].
                // Holding it in one hand measures the distance to the other hand's palm.
                if (mainObj.m_hand == GM.CurrentMovementManager.Hands[0])
                {
                    if (Vector3.Distance(mainObj.gameObject.transform.position, GM.CurrentMovementManager.Hands[1].PalmTransform.position) < 0.1f)
                    {
                        LeftOn = false;
                        RightOn = true;
                    }
                    else if (Vector3.Distance(mainObj.gameObject.transform.position, GM.CurrentMovementManager.Hands[1].PalmTransform.position) >= 0.1f)
                    {
                        LeftOn = false;
                        RightOn = false;
                    }
                    
                }
                if (mainObj.m_hand == GM.CurrentMovementManager.Hands[1])
                {
                    if (Vector3.Distance(mainObj.gameObject.transform.position, GM.CurrentMovementManager.Hands[0].PalmTransform.position) < 0.1f)
                    {
                        LeftOn = true;
                        RightOn = false;
                    }
                    else if (Vector3.Distance(mainObj.gameObject.transform.position, GM.CurrentMovementManager.Hands[0].PalmTransform.position) >= 0.1f)
                    {
                        LeftOn = false;
                        RightOn = false;
                    }
                  
                }
            }

            // The free state is restored whenever the watch is held, even if a flag is set.
            // Update's attach blocks also require the watch not to be held, so it never snaps to a
            // wrist while in hand.
            if (RightOn == false && LeftOn == false || mainObj.m_isHeld == true)
            {
                WatchGeo.transform.localPosition = posMiddle.transform.localPosition;
                WatchGeo.transform.localRotation = posMiddle.transform.localRotation;
                mainRig.isKinematic = false;
                mainCol.size = new Vector3(0.05f, 0.05f, 0.02f);
                phys.SetActive(true);
                flipper.m_isLargeAperture = true;
            }


            if (grabInterface.m_isHeld)
            {
                WatchGeo.transform.localPosition = posMiddle.transform.localPosition;
                WatchGeo.transform.localRotation = posMiddle.transform.localRotation;
                mainRig.isKinematic = false;
                mainCol.size = new Vector3(0.05f, 0.05f, 0.02f);
                // The hand is read before the interaction is broken so it can be passed to
                // mainObj. The proxy is then turned off until the next attachment. Next
                // FixedUpdate, the flags are recalculated from the new grab.
                FVRViveHand hand = grabInterface.m_hand;
                grabInterface.ForceBreakInteraction();
                mainObj.BeginInteraction(hand);
                hand.ForceSetInteractable(mainObj);
                phys.SetActive(true);
                flipper.m_isLargeAperture = true;
                grabInterface.gameObject.SetActive(false);
            }

            if (mainObj.m_isHeld == false && RightOn == false && LeftOn == false)
            {
                flipper.m_isLargeAperture = true;
            }
        }

        private void Update()
        {
            // Runs every frame so the watch follows the wrist. Setting the collider size to zero
            // and turning off phys keeps it from colliding with or being grabbed through the main
            // body while worn.
            if (LeftOn == true && RightOn == false && mainObj.m_isHeld == false)
            {
                mainObj.gameObject.transform.position = GM.CurrentMovementManager.Hands[0].gameObject.transform.position;
                mainObj.gameObject.transform.rotation = GM.CurrentMovementManager.Hands[0].gameObject.transform.rotation;
                WatchGeo.transform.localPosition = posLeft.transform.localPosition;
                WatchGeo.transform.localRotation = posLeft.transform.localRotation;
                mainObj.OnHoverEnd();
                mainRig.isKinematic = true;
                mainCol.size = new Vector3(0, 0, 0);
                phys.SetActive(false);
                grabInterface.gameObject.SetActive(true);
            }

            if (RightOn == true && LeftOn == false && mainObj.m_isHeld == false)
            {
                mainObj.gameObject.transform.position = GM.CurrentMovementManager.Hands[1].gameObject.transform.position;
                mainObj.gameObject.transform.rotation = GM.CurrentMovementManager.Hands[1].gameObject.transform.rotation;
                WatchGeo.transform.localPosition = posRight.transform.localPosition;
                WatchGeo.transform.localRotation = posRight.transform.localRotation;
                mainObj.OnHoverEnd();
                mainRig.isKinematic = true;
                mainCol.size = new Vector3(0, 0, 0);
                phys.SetActive(false);
                grabInterface.gameObject.SetActive(true);
            }
        }
    }
}
