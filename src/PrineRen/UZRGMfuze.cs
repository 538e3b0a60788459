/*
 * Drives a grenade body whose front mount holds either a plug or a fuze attachment. Start replaces
 * whatever is mounted with a new plug. Update enables col only while the mount is empty, and reads
 * the mounted attachment's rotation, mirrored into Plugrot or Fuzerot, as a two-step twist.
 * Turning the plug out and back removes it and spawns a loose plug. Turning the fuze past 45 and
 * then to near 360 replaces this object with realnade and hands it to the holding hand.
 */
using FistVR;
using UnityEngine;

namespace PrineRen
{
	public class UZRGMfuze : MonoBehaviour
	{
		private void Start()
		{
			if (mount.HasAttachmentsOnIt())
			{
				// Only the first attachment is removed, and it is detached before it is destroyed.
				FVRFireArmAttachment fvrfireArmAttachment = mount.AttachmentsList[0];
				fvrfireArmAttachment.DetachFromMount();
				Destroy(fvrfireArmAttachment.gameObject);
			}
			GameObject newPlug = Instantiate<GameObject>(plug.GetGameObject(), mount.Point_Front.gameObject.transform.position, mount.Point_Front.gameObject.transform.rotation);
			if (newPlug.GetComponent<Suppressor>() != null)
			{
				// The new plug is attached only when it has a Suppressor component, and CatchRot
				// is set after attaching.
				newPlug.GetComponent<Suppressor>().AttachToMount(mount, false);
				newPlug.GetComponent<Suppressor>().CatchRot = 360f;
			}
		}

		private void Update()
		{
            if (!mount.HasAttachmentsOnIt())
			{
				col.enabled = true;
				return;
			}
            if (mount.HasAttachmentsOnIt())
			{
				col.enabled = false;
				if (mount.AttachmentsList.Count > 0)
				{
					if (mount.AttachmentsList[0] != null)
					{
						if (mount.AttachmentsList[0].gameObject.name == plugname)
						{
							FVRFireArmAttachment fvrfireArmAttachment = mount.AttachmentsList[0];
							FVRFireArmAttachmentInterface attachmentInterface = mount.AttachmentsList[0].AttachmentInterface;
							// Copying the world rotation into Plugrot lets the checks below read
							// its z angle relative to Plugrot's parent.
							Plugrot.transform.eulerAngles = fvrfireArmAttachment.gameObject.transform.eulerAngles;
							// Turning past 90, below 315, arms snapedplug. Turning back into 0 to 90
							// then removes the plug and clears it for the next plug.
							if ((Plugrot.transform.localEulerAngles.z > 90f) & (Plugrot.transform.localEulerAngles.z < 315f))
							{
								snapedplug = true;
							}
							if ((Plugrot.transform.localEulerAngles.z < 90f) & (Plugrot.transform.localEulerAngles.z > 0f) && snapedplug)
							{
								if (attachmentInterface.m_isHeld)
								{
									attachmentInterface.ForceBreakInteraction();
								}
								// The interface is disabled and the list entry removed by hand
								// before the object is destroyed. The replacement plug is
								// instantiated at Point_Front but not attached.
								fvrfireArmAttachment.AttachmentInterface.enabled = false;
								mount.AttachmentsList.Remove(fvrfireArmAttachment);
								snapedplug = false;
								Destroy(fvrfireArmAttachment.gameObject);
								Instantiate<GameObject>(plug.GetGameObject(), mount.Point_Front.transform.position, mount.Point_Front.transform.rotation);
							}
						}
						else if (mount.AttachmentsList[0].gameObject.name == fuzename)
						{
							// snaped is tested against the Fuzerot angle from the last frame,
							// before this frame's rotation is copied in. Example: a frame at 120
							// sets snaped, and a later frame at 358 arms the grenade.
							if ((Fuzerot.transform.localEulerAngles.z > 45f) & (Fuzerot.transform.localEulerAngles.z < 315f))
							{
								snaped = true;
							}
							Fuzerot.transform.eulerAngles = mount.AttachmentsList[0].gameObject.transform.eulerAngles;
							if ((Fuzerot.transform.localEulerAngles.z < 360f) & (Fuzerot.transform.localEulerAngles.z > 357.5f) && snaped)
							{
								mount.AttachmentsList[0].DisableOnAttached.SetActive(false);
								// The armed grenade spawns at thisobj's pose. If thisobj was held,
								// the same hand is made to grab the new PinnedGrenade, and then
								// this object is destroyed.
								GameObject armedNade = Instantiate<GameObject>(realnade.GetGameObject(), thisobj.gameObject.transform.position, thisobj.gameObject.transform.rotation);
								if (thisobj.m_isHeld)
								{
									FVRViveHand hand = thisobj.m_hand;
									thisobj.ForceBreakInteraction();
									if (armedNade.GetComponent<PinnedGrenade>() != null)
									{
										hand.ForceSetInteractable(armedNade.GetComponent<PinnedGrenade>());
										armedNade.GetComponent<PinnedGrenade>().BeginInteraction(hand);
									}
								}
								Destroy(base.gameObject);
							}
							if (!snaped || Fuzerot.transform.localEulerAngles.z < 357.5f)
							{
								// DisableOnAttached stays shown until the fuze has snaped and sits
								// in the 357.5 to 360 window.
								mount.AttachmentsList[0].DisableOnAttached.SetActive(true);
							}
						}
					}
				}
			}
		}

		public FVRObject plug;

		public GameObject Fuzerot;

		public GameObject Plugrot;

		public FVRFireArmAttachmentMount mount;

		public string fuzename;

		public string plugname;

		public Collider col;

		public bool snaped = false;

		public bool snapedplug = false;

		public FVRObject realnade;

		public FVRPhysicalObject thisobj;
	}
}
