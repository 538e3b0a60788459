using UnityEngine;
using FistVR;

namespace PrineRen
{
    /// <summary>
    /// A part the hand turns about its local y, such as a fire selector lever or a folding magazine
    /// holder. While held it follows the hand, kept between MinRot and MaxRot degrees.
    /// </summary>
    public class MagFold : FVRInteractiveObject
    {
        public float MinRot;
        public float MaxRot;

        public override void UpdateInteraction(FVRViveHand hand)
        {
            base.UpdateInteraction(hand);
            // The hand seen from the pivot, in the parent's axes and flattened onto its x-z plane:
            // straight ahead (+z) is 0 degrees, to the right (+x) is positive.
            Vector3 toHand = hand.transform.position - transform.position;
            if (transform.parent != null)
            {
                toHand = transform.parent.InverseTransformDirection(toHand);
            }
            toHand.y = 0f;
            float angle = Vector3.Angle(Vector3.forward, toHand);
            if (toHand.x < 0f)
            {
                angle = -angle;
            }
            transform.localEulerAngles = new Vector3(0f, Mathf.Clamp(angle, MinRot, MaxRot), 0f);
        }
    }
}
