/*
 * Applies the same denoising to an attachment. It is active when the attachment is mounted on an
 * object in a quickbelt slot, or when the attachment is itself in a slot. Shot events lower the
 * cutoff at any time. Denoise is the per-frame step that raises volume and restores the cutoff
 * while the switch is on.
 */
using FistVR;
using UnityEngine;

namespace PrineRen
{
	public class TacEarPro2 : MonoBehaviour
	{
		public GameObject powerswitch;
		public FVRFireArmAttachment mainOBJ;
		public AudioLowPassFilter alf;
		public GameObject on;
		public GameObject off;
		public GameObject whole;

		public Transform PlugPort;


		public float alfMax = 10000;
		public float alfMin = 200;
		public float alfHalfMin = 400;
		public float alfIncRate = 10;
		public float soundvolumeNorm = 1f;
		public float soundvolumeInc = 1.5f;


		void OnShotFired(FVRFireArm firearm)
		{
			alf.cutoffFrequency = alfMin;
		}

		void OnSosigGunFired(SosigWeapon sosigWeapon)
		{
			alf.cutoffFrequency = alfHalfMin;
		}

		void Awake()
		{
			GM.CurrentSceneSettings.ShotFiredEvent += OnShotFired;
			GM.CurrentSceneSettings.SosiggunFiredEvent += OnSosigGunFired;
		}

		void Denoise()
		{
			whole.SetActive(true);
			if (powerswitch.transform.localEulerAngles.x >= 45)
			{
				on.SetActive(true);
				off.SetActive(false);
				AudioListener.volume = soundvolumeInc;
				if (alf.cutoffFrequency != alfMax)
				{
					alf.cutoffFrequency += alfIncRate;
				}

				if (alf.cutoffFrequency > alfMax)
				{
					alf.cutoffFrequency = alfMax;
				}
			}

			if (powerswitch.transform.localEulerAngles.x < 45)
			{
				on.SetActive(false);
				off.SetActive(true);
				AudioListener.volume = soundvolumeNorm;
			}
		}


		// Update is called once per frame
		void Update()
		{
			// A mount on an unslotted host turns the effect off. If the attachment's own slot is
			// also set, the later check turns it back on in the same frame.
			if (mainOBJ.curMount != null)
			{
				if (mainOBJ.curMount.MyObject.m_quickbeltSlot != null)
				{
					Denoise();
					
				}

				else
				{
					whole.SetActive(false);
					AudioListener.volume = soundvolumeNorm;
				}
			}
			if (mainOBJ.m_quickbeltSlot != null)
			{
				// Each Denoise call adds one alfIncRate step, so the cutoff climbs once for each
				// condition that holds in a frame.
				Denoise();
			}

			if (mainOBJ.m_quickbeltSlot == null && mainOBJ.curMount == null)
			{
				whole.SetActive(false);
				AudioListener.volume = soundvolumeNorm;
			}
		}

		void OnDestroy()
		{
			GM.CurrentSceneSettings.ShotFiredEvent -= OnShotFired;
			GM.CurrentSceneSettings.SosiggunFiredEvent -= OnSosigGunFired;
		}
	}
}
