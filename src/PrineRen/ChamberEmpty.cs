/*
 * Each physics step, while the bolt mount is empty, ejects any chambered round at the eject point
 * with zero velocity and disables the collider, then re-enables it once a bolt is mounted.
 */
using UnityEngine;
using FistVR;

namespace PrineRen
{
    public class ChamberEmpty : MonoBehaviour
    {
        public FVRFireArmChamber chamber;

        public Transform ejectpos;

        public FVRFireArmAttachmentMount BoltMount;

        public Collider col;

        void FixedUpdate()
        {
            if (!BoltMount.HasAttachmentsOnIt())
            {
                if (chamber.IsFull)
                {
                    chamber.EjectRound(ejectpos.position, Vector3.zero, Vector3.zero, false);
                }
                col.enabled = false;
            }
            else if (BoltMount.HasAttachmentsOnIt())
            {
                col.enabled = true;
            }
        }
    }
}
