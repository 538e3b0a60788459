/*
 * Shows objectToEnable only while mainObj sits in a quickbelt slot. In a player slot it goes to
 * MT's world pose, and in any other slot it goes to its parent's origin.
 */
using FistVR;
using UnityEngine;
 
namespace PrineRen
{
    public class EnableWhenSloted : MonoBehaviour
    {
        public FVRPhysicalObject mainObj;
        public GameObject objectToEnable;
        public Transform MT;
        
        void Start()
        {
        }
         
        // Update is called once per frame
        void Update()
        {
            if (mainObj.m_quickbeltSlot != null)
            {
                if (mainObj.m_quickbeltSlot.IsPlayer)
                {
                    // This is written every frame, so the object keeps following MT for as long as
                    // the slot is a player slot.
                    objectToEnable.transform.position = MT.position;
                    objectToEnable.transform.eulerAngles = MT.eulerAngles;
                }
                else if (!mainObj.m_quickbeltSlot.IsPlayer)
                {
                    objectToEnable.transform.localPosition = new Vector3(0, 0, 0);
                    objectToEnable.transform.localEulerAngles = new Vector3(0, 0, 0);
                }
                
                objectToEnable.SetActive(true);
            }
            else if (mainObj.m_quickbeltSlot == null)
            {
                objectToEnable.SetActive(false);
            }
        }
    }
}
