/*
 * TexasStarA shows a weight object only while a mount holds an attachment. TexasStarB is a
 * reactive steel plate that detaches its attachment when hit and shows its physics object only
 * while its attachment interface is active.
 */
using FistVR;
using UnityEngine;

namespace PrineRen
{
    public class TexasStarA : MonoBehaviour
    {
        public FVRFireArmAttachmentMount Mount; 
        public GameObject Weight;

        // Start is called before the first frame update
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
            if(Mount.HasAttachmentsOnIt())
            {
                Weight.SetActive(true);
            }
            if(!Mount.HasAttachmentsOnIt())
            {
                Weight.SetActive(false);
            }
        }
    }
    public class TexasStarB : ReactiveSteelTarget, IFVRDamageable
    {
        public FVRFireArmAttachmentInterface interf;

        public FVRFireArmAttachment Attach; 

        public GameObject Phys;

        public Damage dam;

        /// <summary>
        /// The parameter dam hides the field dam, so hits do not change the field that Update
        /// reads.
        /// </summary>
        public void Damage(Damage dam)
        {
            // Accepts projectile, melee and explosive hits; any other class makes no sound.
            if (dam.Class != FistVR.Damage.DamageClass.Projectile && dam.Class != FistVR.Damage.DamageClass.Melee && dam.Class != FistVR.Damage.DamageClass.Explosive)
            {
                return;
            }
            if (interf.isActiveAndEnabled)
            {
                Attach.DetachFromMount();
                Debug.Log("I'm hit!");
            }
            this.PlayHitSound(1f);
        }

        // Start is called before the first frame update
        void Start()
        {
        }

        // Update is called once per frame
        public void Update()
        {
            // Detaches on every frame while the field's Dam_TotalKinetic is above 1.
            if(dam.Dam_TotalKinetic > 1)
            {
                Attach.DetachFromMount();
            }
            else if(dam.Dam_TotalKinetic <= 0)
            {
                //do nothing when no damage
            }

            // Phys follows the interface's active state each frame.
            if (interf.isActiveAndEnabled)
            {
                Phys.SetActive(true);
            }
            else if(!interf.isActiveAndEnabled)
            {
                Phys.SetActive(false);
            }
        }
    }
}
