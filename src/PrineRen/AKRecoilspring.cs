/*
 * Every physics step, sets both waggle joints' left and right angle limits to 2 while the
 * attachment is off any mount, and to 0 while it is mounted, so the parts can only swing when
 * loose.
 */
using UnityEngine;
using FistVR;

namespace PrineRen
{
    public class AKRecoilspring : MonoBehaviour
    {

        public FVRFireArmAttachment att;

        public WaggleJoint wag1;

        public WaggleJoint wag2;

        // Start is called before the first frame update
        void Start()
        {
            
        }

        void FixedUpdate()
        {
            if(att.curMount == null)
            {
                wag1.angleLimitLeft = 2;
                wag2.angleLimitLeft = 2;
                wag1.angleLimitRight = 2;
                wag2.angleLimitRight = 2;
            }
            else if (att.curMount != null)
            {
                wag1.angleLimitRight = 0;
                wag2.angleLimitRight = 0;
                wag1.angleLimitLeft = 0;
                wag2.angleLimitLeft = 0;
            }
        }
    }
}
