/*
 * Shows the GM and Breath objects only while Phy sits in a quickbelt slot and Detect is inactive
 * in the hierarchy; otherwise both are hidden.
 */
using FistVR;
using UnityEngine;

namespace PrineRen
{
    public class GasMaskFilterDetect : MonoBehaviour
    {
        public GameObject GM;
        public GameObject Detect;
        public GameObject Breath;
        public FVRPhysicalObject Phy;
        void Start()
        {

        }
        void Update()
        {
            // Both branches run every frame, so the objects follow slot changes immediately.
            if (Phy.m_quickbeltSlot != null)
            {
                if (Detect.activeInHierarchy)
                {
                    GM.SetActive(false);
                    Breath.SetActive(false);
                }
                else if (!Detect.activeInHierarchy)
                {
                    GM.SetActive(true);
                    Breath.SetActive(true);
                }
            }
            else if (Phy.m_quickbeltSlot == null)
            {
                GM.SetActive(false);
                Breath.SetActive(false);
            }
        }
    }
}
