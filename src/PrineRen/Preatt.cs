/*
 * On Start, spawns att's prefab at the mount's position and rotation, and attaches it to that
 * mount when the spawn has an FVRFireArmAttachment component.
 */
using UnityEngine;
using FistVR;

namespace PrineRen
{
    public class Preatt : MonoBehaviour
    {
        public FVRObject att;
        public FVRFireArmAttachmentMount mount;
        void Start()
        {
            GameObject spawned = Instantiate(att.GetGameObject(), mount.gameObject.transform.position,mount.gameObject.transform.rotation);
            if (spawned.GetComponent<FVRFireArmAttachment>() != null)
            {
                spawned.GetComponent<FVRFireArmAttachment>().AttachToMount(mount,false);
            }
        }
    }
}
