// Stand-in for the game's attachment types (FistVR): attachments, mounts, interfaces, muzzle devices, lasers and sights, written for this project's scripts to build and run; not the game's code.
using System.Collections.Generic;
using UnityEngine;

namespace FistVR
{
    /// <summary>
    /// Something that goes on a mount. curMount and the mount's AttachmentsList stay in step.
    /// </summary>
    public class FVRFireArmAttachment : FVRPhysicalObject
    {
        public FVRFireArmAttachmentInterface AttachmentInterface;
        public FVRFireArmAttachmentMount curMount;
        public GameObject DisableOnAttached;

        /// <summary>
        /// Puts the attachment on m, taking it off any other mount first.
        /// </summary>
        public void AttachToMount(FVRFireArmAttachmentMount m, bool playSound)
        {
            if (m == null)
            {
                return;
            }
            m.RegisterAttachment(this);
        }

        /// <summary>
        /// Takes the attachment off its mount; does nothing when it is not mounted.
        /// </summary>
        public void DetachFromMount()
        {
            if (curMount == null)
            {
                return;
            }
            curMount.DeRegisterAttachment(this);
        }
    }

    /// <summary>
    /// The grabbable part of an attachment that works it while mounted.
    /// </summary>
    public class FVRFireArmAttachmentInterface : FVRInteractiveObject
    {
    }

    /// <summary>
    /// A mount on an object. Its AttachmentsList, the attachment's curMount and the
    /// AttachmentsList of the mount's MyObject stay in step.
    /// </summary>
    public class FVRFireArmAttachmentMount : MonoBehaviour
    {
        public FVRPhysicalObject MyObject;
        public FVRPhysicalObject Parent;
        public GameObject EnableOnHover;
        public List<FVRFireArmAttachment> AttachmentsList = new List<FVRFireArmAttachment>();
        public Transform Point_Front;
        public Transform Point_Rear;

        public bool HasAttachmentsOnIt()
        {
            return AttachmentsList.Count > 0;
        }

        /// <summary>
        /// Takes attachment onto this mount, off the mount it was on.
        /// </summary>
        public void RegisterAttachment(FVRFireArmAttachment attachment)
        {
            if (attachment == null)
            {
                return;
            }
            if (attachment.curMount != null && attachment.curMount != this)
            {
                attachment.curMount.DeRegisterAttachment(attachment);
            }
            if (!AttachmentsList.Contains(attachment))
            {
                AttachmentsList.Add(attachment);
            }
            if (MyObject != null && !MyObject.AttachmentsList.Contains(attachment))
            {
                MyObject.AttachmentsList.Add(attachment);
            }
            attachment.curMount = this;
        }

        /// <summary>
        /// Takes attachment off this mount; one that is not on it is left alone.
        /// </summary>
        public void DeRegisterAttachment(FVRFireArmAttachment attachment)
        {
            if (attachment == null)
            {
                return;
            }
            AttachmentsList.Remove(attachment);
            if (MyObject != null)
            {
                MyObject.AttachmentsList.Remove(attachment);
            }
            if (attachment.curMount == this)
            {
                attachment.curMount = null;
            }
        }
    }

    /// <summary>
    /// A gun that mounts as an attachment.
    /// </summary>
    public class AttachableFirearmPhysicalObject : FVRFireArmAttachment
    {
    }

    /// <summary>
    /// A foregrip that mounts as an attachment.
    /// </summary>
    public class AttachableForegrip : FVRInteractiveObject
    {
        public FVRFireArmAttachment Attachment;
    }

    public class Suppressor : FVRFireArmAttachment
    {
        public float CatchRot;
    }

    public class SuppressorInterface : MonoBehaviour
    {
    }

    public class MuzzleBrake : FVRFireArmAttachment
    {
    }

    public class LaserLight : MonoBehaviour
    {
        public bool IsActive;
    }

    /// <summary>
    /// The laser module of a pistol; IsOn tells whether it is on.
    /// </summary>
    public class LAPD2019Laser : MonoBehaviour
    {
        public bool IsOn;

        public void TurnOn()
        {
            IsOn = true;
        }

        public void TurnOff()
        {
            IsOn = false;
        }
    }

    /// <summary>
    /// A flip sight with two apertures.
    /// </summary>
    public class AR15HandleSightFlipper : MonoBehaviour
    {
        public Transform Flipsight;
        public bool m_isLargeAperture;
        public float m_flipsightCurRotX;
        public float m_flipsightEndRotX;
    }

    public class AR15HandleSightRaiser : MonoBehaviour
    {
        public Transform SightPiece;
    }
}
