/*
 * Makes a bolt and a handle move in whole steps and shows one of six objects, m0 to m5, to match
 * the bolt's step. Each frame the con objects take the world pose of the real parts, their local z
 * is cut to a whole number and written to the fake parts, and the next frame picks the object from
 * the fake bolt's step.
 */
using FistVR;
using UnityEngine;
using UnityEngine.UI;

namespace PrineRen
{
    public class PixelShotGun : MonoBehaviour
    {
        public GameObject boltFake;
        public GameObject handleFake;
        public GameObject boltcon;
        public GameObject handlecon;
        public GameObject boltReal;
        public GameObject handleReal;
        public GameObject m0;
        public GameObject m1;
        public GameObject m2;
        public GameObject m3;
        public GameObject m4;
        public GameObject m5;

        void Start()
        {
            // Starts with only m5 shown, as if the bolt were at step 5.
            m0.SetActive(false);
            m1.SetActive(false);
            m2.SetActive(false);
            m3.SetActive(false);
            m4.SetActive(false);
            m5.SetActive(true);
        }
        void Update()
        {
            // Exact compares work because the fake bolt's z is written as a whole number at the
            // end of each frame; a step outside 0 to 5 leaves the last choice shown.
            if(boltFake.transform.localPosition.z == 0)
            {
                m0.SetActive(true);
                m1.SetActive(false);
                m2.SetActive(false);
                m3.SetActive(false);
                m4.SetActive(false);
                m5.SetActive(false);
            }
            if(boltFake.transform.localPosition.z == 1)
            {
                m0.SetActive(false);
                m1.SetActive(true);
                m2.SetActive(false);
                m3.SetActive(false);
                m4.SetActive(false);
                m5.SetActive(false);
            }
            if (boltFake.transform.localPosition.z == 2)
            {
                m0.SetActive(false);
                m1.SetActive(false);
                m2.SetActive(true);
                m3.SetActive(false);
                m4.SetActive(false);
                m5.SetActive(false);
            }
            if (boltFake.transform.localPosition.z == 3)
            {
                m0.SetActive(false);
                m1.SetActive(false);
                m2.SetActive(false);
                m3.SetActive(true);
                m4.SetActive(false);
                m5.SetActive(false);
            }
            if (boltFake.transform.localPosition.z == 4)
            {
                m0.SetActive(false);
                m1.SetActive(false);
                m2.SetActive(false);
                m3.SetActive(false);
                m4.SetActive(true);
                m5.SetActive(false);
            }
            if (boltFake.transform.localPosition.z == 5)
            {
                m0.SetActive(false);
                m1.SetActive(false);
                m2.SetActive(false);
                m3.SetActive(false);
                m4.SetActive(false);
                m5.SetActive(true);
            }
            //connecting all these to move axis at the same time
            boltcon.transform.position = boltReal.transform.position;
            boltcon.transform.eulerAngles = boltReal.transform.eulerAngles;

            handlecon.transform.position = handleReal.transform.position;
            handlecon.transform.eulerAngles = handleReal.transform.eulerAngles;
            
            //round off so it moves in whole steps
            boltFake.transform.localPosition = new Vector3(0, 0, (int)boltcon.transform.localPosition.z);
            // Like the bolt above, the int cast cuts toward zero: a con z of 2.7 gives step 2 and
            // -0.4 gives 0; local x and y are set to 0, so the fake parts move only along z.
            handleFake.transform.localPosition = new Vector3(0, 0, (int)handlecon.transform.localPosition.z);
        }
    }
}
