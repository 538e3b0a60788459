/*
 * Switches a bolt attachment between its loose and mounted behaviour each physics step. Off any
 * mount, the part on its own mount is shown, TransB and RotsB are on, and on the first such step
 * the holder is posed and BoltRef is moved out to z 0.19. When mounted, that part is hidden. If
 * the mount's parent is a ClosedBoltWeapon, Trans and Rots take over and BoltRef copies that
 * weapon's bolt position each step.
 */
using UnityEngine;
using H3VRUtils.MonoScripts.VisualModifiers;
using FistVR;

namespace PrineRen
{
    public class AKbolt : MonoBehaviour
    {
        public FVRFireArmAttachmentMount mount;

        public FVRFireArmAttachment att;

        public ManipulateObject Trans;

        public ManipulateObject Rots;

        public ManipulateObject TransB;

        public ManipulateObject RotsB;


        public GameObject boltHolder;

        public bool Detached = false;

        public GameObject BoltRef;

        // Start is called before the first frame update
        void Start()
        {

        }

        void FixedUpdate()
        {
            if (att.curMount == null)
            {
                if (mount.HasAttachmentsOnIt())
                {
                    mount.AttachmentsList[0].AttachmentInterface.gameObject.SetActive(true);
                }
                Trans.enabled = false;
                Rots.enabled = false;
                // Detached makes the loose pose apply once per removal, leaving the manipulators
                // free to move the holder afterwards; remounting clears it.
                if (!Detached)
                {
                    boltHolder.transform.localEulerAngles = new Vector3(0, 0, 30);
                    boltHolder.transform.localPosition = new Vector3(0, 0, 0.0002f);
                    Detached = true;
                    BoltRef.transform.localPosition = new Vector3(0f, 0f, 0.19f);
                }
                TransB.enabled = true;
                RotsB.enabled = true;
            }
            else if(att.curMount != null)
            {
                if (mount.HasAttachmentsOnIt())
                {
                    mount.AttachmentsList[0].AttachmentInterface.gameObject.SetActive(false);
                }
                if (att.curMount.Parent.gameObject.GetComponent<ClosedBoltWeapon>() != null)
                {
                    TransB.enabled = false;
                    RotsB.enabled = false;
                    Trans.enabled = true;
                    Rots.enabled = true;
                    BoltRef.transform.localPosition = att.curMount.Parent.gameObject.GetComponent<ClosedBoltWeapon>().Bolt.gameObject.transform.localPosition;
                }
                Detached = false;
            }
        }
    }
}
