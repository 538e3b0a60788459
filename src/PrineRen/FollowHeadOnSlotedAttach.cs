/*
 * Switches between two geometry objects based on the attachment's own quickbelt slot. movingGEO is
 * shown only in a player slot, and staticGEO is shown in a non-player slot or with no slot.
 */
using FistVR;
using UnityEngine;
 
namespace PrineRen
{
    public class FollowHeadOnSlotedAttach : MonoBehaviour
    {
        public FVRFireArmAttachment mainObj;
        public GameObject staticGEO;
        public GameObject movingGEO;
        
        void Start()
        {
        }
         
        // Update is called once per frame
        void Update()
        {
            // After each Update exactly one of the two objects is active.
            if (mainObj.m_quickbeltSlot != null)
            {
                if (mainObj.QuickbeltSlot.IsPlayer)
                {
                    staticGEO.SetActive(false);
                    movingGEO.SetActive(true);
                }
                else
                {
                    staticGEO.SetActive(true);
                    movingGEO.SetActive(false);
                }
            }
            else if (mainObj.m_quickbeltSlot == null)
            {
                staticGEO.SetActive(true);
                movingGEO.SetActive(false);
            }
        }
    }   
}
