/*
 * Muffles and restores audio while this object's trigger overlaps an object named HeadsetSensor.
 * Each player shot, received through the scene's ShotFiredEvent, drops the low-pass cutoff to
 * alfMin. While the powerswitch is tilted to 45 degrees or more, Update raises the global listener
 * volume to soundvolumeInc and lifts the cutoff back up frame by frame. The subscription made in
 * Awake is removed in OnDestroy.
 */
using FistVR;
using UnityEngine;

namespace PrineRen
{
	public class ComTacHeadset : MonoBehaviour
	{
		public AudioEvent[] ade;
		public GameObject powerswitch;
		public float limit;
		public AudioLowPassFilter alf;
		public GameObject on;
		public GameObject off;
		public GameObject whole;
		private AudioSource[] ac;
		private AudioClip[] aclip;
		public float rmsVal;
		public float dbVal;

		public float alfMax = 10000;
		public float alfMin = 100;
		public float alfIncRate = 100;
		public float soundvolumeNorm = 1f;
		public float soundvolumeInc = 1.75f;
		bool isHeaded = false;

		private const int QSamples = 1024;
		private const float RefValue = 0.1f;
		float[] _samples;

		void OnShotFired(FVRFireArm firearm)
		{
			alf.cutoffFrequency = alfMin;
		}

		void Awake()
		{
			GM.CurrentSceneSettings.ShotFiredEvent += OnShotFired;
		}

		void Start()
		{
			_samples = new float[QSamples];
		}

		void OnTriggerEnter(Collider other)
		{
			if (other.gameObject.name == "HeadsetSensor")
			{
				isHeaded = true;
			}
		}

		void OnTriggerExit(Collider other)
		{
			if (other.gameObject.name == "HeadsetSensor")
			{
				isHeaded = false;
			}
		}

		// Update is called once per frame
		void Update()
		{
			ac = Resources.FindObjectsOfTypeAll(typeof(AudioSource)) as AudioSource[];

			//Denoise
			if (isHeaded == true)
			{
				whole.SetActive(true);
				if (powerswitch.transform.localEulerAngles.x >= 45)
				{
					
					on.SetActive(true);
					off.SetActive(false);
					AudioListener.volume = soundvolumeInc;
					// The cutoff climbs by alfIncRate per frame and is capped at alfMax. With the
					// defaults, recovery from 100 to 10000 takes 99 frames.
					if (alf.cutoffFrequency != alfMax)
					{
						alf.cutoffFrequency += alfIncRate;
					}

					if (alf.cutoffFrequency > alfMax)
					{
						alf.cutoffFrequency = alfMax;
					}
				}

				// With the switch below 45, the cutoff stays where the last shot put it.
				if (powerswitch.transform.localEulerAngles.x < 45)
				{
					on.SetActive(false);
					off.SetActive(true);
					AudioListener.volume = soundvolumeNorm;
				}
			}

			if (isHeaded == false)
			{
				whole.SetActive(false);
				AudioListener.volume = soundvolumeNorm;
			}
		}

		void OnDestroy()
		{
			GM.CurrentSceneSettings.ShotFiredEvent -= OnShotFired;
		}
	}
}
