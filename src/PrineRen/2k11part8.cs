/*
 * Small per-weapon behaviours. A scope renders two cameras into their own textures and shows each
 * one through a material built from a single shader. A magazine guide appears while the gun is
 * empty and the hand opposite the gun holds a magazine. Other parts switch an open-bolt gun's
 * selector mode by trigger depth, show or hide a barrel attachment by a plate's angle, and force
 * selector mode 0 without a matching barrel. A foregrip case is dropped by a long trigger pull,
 * two objects are shown only while held, and a damage hook raises or lowers a sentry's values.
 */
using BepInEx;
using BepInEx.Configuration;
using FistVR;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Xml.Serialization;


namespace PrineRen
{
	public class ScopeCreate:MonoBehaviour
	{
        public GameObject SlideRot;
        public GameObject SlideRot2;
        public Camera Cam1;
		public Camera Cam2;
		public MeshRenderer Rend;
        private RenderTexture rt1;
        private RenderTexture rt2;
		private Material mt1;
        private Material mt2;
		public MeshRenderer mr1;
		public MeshRenderer mr2;
		public Shader sd;
        void Start()
        {
            // Each camera gets its own 2048x2048 texture with a 16-bit depth buffer, and that same
            // texture fills both the reticle slot and the zoom slot of its material.
            rt1 = new RenderTexture(2048, 2048, 16, RenderTextureFormat.ARGB32);
			rt1.Create();
			Cam1.targetTexture = rt1;
			mt1 = new Material(sd);
			mt1.SetTexture("_ReticleTex", rt1);
			mt1.SetFloat("_ReticleScale", 20f);
			mt1.SetFloat("_ReticleDistance", 30f);
			mt1.SetTexture("_ZoomTex", rt1);
			mt1.SetFloat("_ZoomScale", 1f);
			mt1.SetFloat("_VignetteRadius", 0);
			mt1.SetFloat("_VignetteSmoothness", 0);
			mt1.SetFloat("_VignetteAlpha", 0);
			mt1.SetFloat("_CameraDistance", 1);
			mr1.material = mt1;
            rt2 = new RenderTexture(2048, 2048, 16, RenderTextureFormat.ARGB32);
			rt2.Create();
            Cam2.targetTexture = rt2;
			mt2 = new Material(sd);
			mt2.SetTexture("_ReticleTex", rt2);
			mt2.SetFloat("_ReticleScale", 20f);
			mt2.SetFloat("_ReticleDistance", 3.3f);
			mt2.SetTexture("_ZoomTex", rt2);
			mt2.SetFloat("_ZoomScale", 1f);
			mt2.SetFloat("_VignetteRadius", 1.331f);
			mt2.SetFloat("_VignetteSmoothness", 0.945f);
			mt2.SetFloat("_VignetteAlpha", 0);
			mt2.SetFloat("_CameraDistance", 0);
			mr2.material = mt2;

        }
		void Update()
		{
			
		}
		void OnDestroy()
		{
			// The textures and materials made in Start go with the scope.
			Destroy(rt1);
			Destroy(rt2);
			Destroy(mt1);
			Destroy(mt2);
		}

		
	}

	public class IsMag:MonoBehaviour
	{
		public FVRFireArm gun;
		public GameObject isMag;
		public GameObject whole;
		void Start()
		{
		}
		/// <summary>
		/// This only acts while the gun has no magazine. It reads the interactable in the hand
		/// opposite the gun's hand. It hides whole when the gun is not held, when that hand is
		/// empty, or when it holds no magazine.
		/// </summary>
		void Update()
		{
			if(gun.Magazine == null)
			{
				if(gun.m_hand != null)
				{
					if(gun.m_hand.OtherHand.m_currentInteractable != null)
					{
						if(gun.m_hand.OtherHand.m_currentInteractable.gameObject.GetComponent<FVRFireArmMagazine>() != null)
						{
							whole.SetActive(true);
							// Magazines over 45 rounds turn the guide 90 degrees on X, and 45 or
							// fewer leave it unrotated; for example, a 30-round magazine gives
							// (0,0,0).
							if(gun.m_hand.OtherHand.m_currentInteractable.gameObject.GetComponent<FVRFireArmMagazine>().m_capacity > 45)
							{
								isMag.transform.localEulerAngles = new Vector3(90f, 0f, 0f);
							}
							else if(gun.m_hand.OtherHand.m_currentInteractable.gameObject.GetComponent<FVRFireArmMagazine>().m_capacity <= 45)
							{
								isMag.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
							}
						}
						else if(gun.m_hand.OtherHand.m_currentInteractable.gameObject.GetComponent<FVRFireArmMagazine>() == null)
						{
							whole.SetActive(false);
						}
					}
					else if(gun.m_hand.OtherHand.m_currentInteractable == null)
					{
						whole.SetActive(false);	
					}

				}
				else if(gun.m_hand == null)
				{
					whole.SetActive(false);
				}
			}
			else if(gun.Magazine != null)
			{
				
			}
		}
	}
	public class ProgressivetriggerforOB:MonoBehaviour
	{
		public OpenBoltReceiver gun;
		/// <summary>
		/// Mode 0 is never changed here. Otherwise, on each physics step, a pull above 0.1 up to
		/// 0.75 gives mode 1, and a pull above 0.75 gives mode 2 with the trigger-cycled flag
		/// cleared. For example, 0.5 gives mode 1 and 0.9 gives mode 2, while at 0.1 or below the
		/// last mode stays.
		/// </summary>
		void FixedUpdate()
		{
			if(gun.m_fireSelectorMode != 0)
			{
				if(gun.m_triggerFloat > 0.1f && gun.m_triggerFloat <= 0.75f)
				{
					gun.m_fireSelectorMode = 1;
					gun.UpdateControls();
				}
				if(gun.m_triggerFloat > 0.75f && gun.m_triggerFloat <= 1f)
				{
					gun.m_hasTriggerCycled = false;
					gun.m_fireSelectorMode = 2;
					gun.UpdateControls();
				}
			}
			
		}
	}
	public class barrelc:MonoBehaviour
	{
		public FVRFireArmAttachmentMount mount;
		public GameObject plate;
		void Start()
		{
		}
		void Update()
		{
			// localEulerAngles.y reads from 0 to 360, so only angles under 45 show the first
			// attachment; for example, 350 hides it.
			if(plate.transform.localEulerAngles.y < 45f)
			{
				if(mount.HasAttachmentsOnIt())
				{
					mount.AttachmentsList[0].AttachmentInterface.gameObject.SetActive(true);
				}
			}
			else
			{
				if(mount.HasAttachmentsOnIt())
				{
					mount.AttachmentsList[0].AttachmentInterface.gameObject.SetActive(false);
				}
			}
		}
	}
	public class barrelchange:MonoBehaviour
	{
		public OpenBoltReceiver gun;
		public FVRFireArmAttachmentMount mount;
		void Start()
		{
		}
		/// <summary>
		/// This runs every frame, so selector mode 0 is set again whenever the mount is empty or
		/// its first attachment's object name differs from the listed clone name.
		/// </summary>
		void Update()
		{
			if(mount.HasAttachmentsOnIt())
			{
				if(mount.AttachmentsList[0].gameObject.name == "MG3Barrel(Clone)")
				{
				}
				else
				{
					gun.m_fireSelectorMode = 0;
				}
			}
			else
			{
				gun.m_fireSelectorMode = 0;
			}
		}
	}

	public class MP9Case:AttachableForegrip
	{
		public FVRFireArmAttachmentMount casemount;
		public FVRFireArmAttachment casehandle;
		public GameObject trigger;
		public float cd = 1f;
		/// <summary>
		/// While mounted, the case mount is shown and the trigger mesh rises up to 0.005 units with
		/// the holding hand's trigger. A pull of 0.9 or more, kept for one second, detaches
		/// casemount's first attachment and re-grabs the mounted object. Easing off or letting go
		/// resets the timer to 1.
		/// </summary>
		void FixedUpdate()
		{
			if(Attachment.curMount == null)
			{
				casemount.gameObject.SetActive(false);
			}
			else if(Attachment.curMount != null)
			{
				casemount.gameObject.SetActive(true);
				if(Attachment.curMount.MyObject.m_hand != null)
				{
					trigger.transform.localPosition = new Vector3(0f, 0.005f * Attachment.curMount.MyObject.m_hand.Input.TriggerFloat, 0f);
					if(Attachment.curMount.MyObject.m_hand.Input.TriggerFloat >= 0.9f)
					{
						cd -= Time.deltaTime;
						if(cd <= 0f)
						{
							cd = 0f;
							if(casemount.HasAttachmentsOnIt())
							{
								casemount.AttachmentsList[0].DetachFromMount();
								// The hand is kept before the interaction is broken so the same
								// object can be put back into it.
								FVRViveHand hand = Attachment.curMount.MyObject.m_hand;
								Attachment.curMount.MyObject.ForceBreakInteraction();
								hand.ForceSetInteractable(Attachment.curMount.MyObject);
							}
						}
					}
					else if(Attachment.curMount.MyObject.m_hand.Input.TriggerFloat < 0.9f)
					{
						cd = 1f;
					}
				}
				else if(Attachment.curMount.MyObject.m_hand == null)
				{
					trigger.transform.localPosition = new Vector3(0f, 0f, 0f);
					cd = 1f;
				}
			}
		}
	}


	public class GrabToEnable:FVRInteractiveObject
	{
		public GameObject OBJtoEnable;
		public GameObject OBJtoEnable2;
		void FixedUpdate()
		{
			if(m_isHeld)
			{
				OBJtoEnable.SetActive(true);
				OBJtoEnable2.SetActive(true);
			}
			else if(!m_isHeld)
			{
				OBJtoEnable.SetActive(false);
				OBJtoEnable2.SetActive(false);
			}
		}
	}


	public class UpgradeCol:MonoBehaviour,IFVRDamageable
	{

        public UpgradeSentry sentry;
		void Start()
		{
		}

		public void Damage(Damage d)
        {
            // An explosive hit from the player's IFF while sentry.cd is at or below zero adds 250
            // life. It also adds a random 400 to 499 to levelup, since the int Range excludes its
            // max. Each gun count gains 250, the rocket count gains 5, and a 1.5 cooldown starts.
            if(d.Source_IFF == GM.CurrentPlayerBody.m_playerIFF && d.Class == FistVR.Damage.DamageClass.Explosive && sentry.cd <= 0)
            {
                sentry.life += 250;
                sentry.levelup += UnityEngine.Random.Range(400, 500);
                sentry.cd = 1.5f;
				sentry.cannonnum += 250f;
                sentry.lmgLnum += 250f;
                sentry.lmgRnum += 250f;
                sentry.lmgLnum2 += 250f;
                sentry.lmgRnum2 += 250f;
                sentry.rocketnum += 5f;
            }
            else if(d.Source_IFF != GM.CurrentPlayerBody.m_playerIFF || d.Class != FistVR.Damage.DamageClass.Explosive)
			{
                // Any hit that is not both from the player and explosive costs 250 to 399 life;
                // player explosive hits during the cooldown change nothing.
                sentry.life -= UnityEngine.Random.Range(250, 400);
            }
        }

	}
}
