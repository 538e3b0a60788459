/*
 * Hearing protection as an attachment. It works while mounted on anything except a mount named
 * PodCase, or while the attachment itself sits in a quickbelt slot. Player shots drop the cutoff
 * to alfMin and Sosig shots drop it to alfHalfMin. Denoise then raises listener volume and lifts
 * the cutoff each frame while the switch is at 45 degrees or more.
 */
using FistVR;
using UnityEngine;

namespace PrineRen
{
	public class TacEarPro3 : MonoBehaviour
	{
		public GameObject powerswitch;
		public FVRFireArmAttachment mainOBJ;
		public AudioLowPassFilter alf;
		public GameObject on;
		public GameObject off;
		public GameObject whole;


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

		void Update()
		{
			if (mainOBJ.curMount != null)
			{
				// Only the mount's object name is checked here. The host's slot is not consulted,
				// so any other mount keeps the effect on.
				if (mainOBJ.curMount.name == "PodCase")
				{
					whole.SetActive(false);
					AudioListener.volume = soundvolumeNorm;
				}
				else
				{
					Denoise();
				}
			}


			if (mainOBJ.m_quickbeltSlot != null)
			{
				Denoise();
			}

			// The model is hidden and the volume reset only when there is neither a mount nor a
			// slot.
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
