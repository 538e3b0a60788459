/*
 * Each frame, maps the selector's local x angle to a magazine: 0 to 2 degrees picks mags[1], 37 to
 * 39 picks mags[2] and 74 to 76 picks mags[3]. At angles between those bands the current magazine
 * is kept.
 */
using UnityEngine;
using FistVR;

namespace PrineRen
{
    public class ChangeMag : MonoBehaviour
    {
        public FVRFireArmMagazine[] mags;

        public FVRFireArm gun;

        public GameObject selector;

        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            if (selector.transform.localEulerAngles.x >= 0 && selector.transform.localEulerAngles.x <= 2)
            {
                gun.Magazine = mags[1];
            }
            if (selector.transform.localEulerAngles.x >= 37 && selector.transform.localEulerAngles.x <= 39)
            {
                gun.Magazine = mags[2];
            }
            if (selector.transform.localEulerAngles.x >= 74 && selector.transform.localEulerAngles.x <= 76)
            {
                gun.Magazine = mags[3];
            }
        }
    }
}
