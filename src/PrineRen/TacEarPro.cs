/*
 * Hearing protection on a physical object that works while the object is in any quickbelt slot.
 * Player shots drop the low-pass cutoff to alfMin, and Sosig gunfire drops it to the milder
 * alfHalfMin. With the powerswitch at 45 degrees or more, each Update raises listener volume and
 * lifts the cutoff by alfIncRate up to alfMax. Out of a slot, the model is hidden and volume
 * returns to normal.
 */
using FistVR;
using UnityEngine;

namespace PrineRen
{
	public class TacEarPro : MonoBehaviour
	{
		public GameObject powerswitch;
		public FVRPhysicalObject mainOBJ;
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

		// Update is called once per frame
		void Update()
		{
			//Denoise
			if (mainOBJ.m_quickbeltSlot != null)
			{
				whole.SetActive(true);
				if (powerswitch.transform.localEulerAngles.x >= 45)
				{
					on.SetActive(true);
					off.SetActive(false);
					AudioListener.volume = soundvolumeInc;
					// With the defaults, recovery from 200 to 10000 at 10 per frame takes 980
					// frames, and the cap catches any step that overshoots.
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

			if (mainOBJ.m_quickbeltSlot == null)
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
