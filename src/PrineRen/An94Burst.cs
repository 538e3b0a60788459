/*
 * Runs a burst mode on a closed-bolt weapon by counting its shots and resetting its bolt speeds
 * and recoil profile every frame. Within one trigger pull, the first shot switches on the recoil
 * profile and the second switches to slower, softer-sprung bolt settings. The fired flag stops a
 * shot being counted again until the bolt passes fakeLockPoint, and letting go of the trigger
 * clears the count. Update also shows a fake round while the bolt closes on a loaded magazine, and
 * hides it as the bolt returns or when the magazine is empty or removed.
 */
using UnityEngine;
using FistVR;

namespace PrineRen
{
	public class An94Burst : MonoBehaviour
	{
		public ClosedBoltWeapon An94;
		public FVRFireArmRecoilProfile norecoil;
		public FVRFireArmRecoilProfile hasrecoil;
		public Transform fakeLockPoint;
		public GameObject fakebullet;
		public bool isFullAuto = false;
		public bool isRecoil = false;
		public bool triggerpulled = false;
		public bool one = false;
		public bool two = false;
		public bool preload = false;
		public bool fired = false;

		private void OnShotFired(FVRFireArm firearm)
		{
			if (firearm == An94)
			{
				// A shot counts only while fired is false, so one bolt cycle can't register twice.
				if (one == false && fired == false)
				{
					one = true;
					isRecoil = true;
					fired = true;
				}
				else if (one == true && fired == false)
				{
					two = true;
					isFullAuto = true;
					fired = true;
				}
			}
		}
		
		private void Awake()
		{
			GM.CurrentSceneSettings.ShotFiredEvent += OnShotFired; //registers fireevent and adds it to a list of functions.
		}

		private void Update()
		{
			// A value of exactly 0.8 matches neither branch, so triggerpulled keeps its last
			// value.
			if (An94.m_triggerFloat > 0.8f)
			{
				triggerpulled = true;
			}
			else if (An94.m_triggerFloat < 0.8f)
			{
				triggerpulled = false;
			}
			if (isFullAuto)
			{
				An94.Bolt.Speed_Forward = (1.5f);
				An94.Bolt.Speed_Rearward = (-2f);
				An94.Bolt.SpringStiffness = (50f);
			}
			else if (isFullAuto == false)
			{
				An94.Bolt.Speed_Forward = (5.5f);
				An94.Bolt.Speed_Rearward = (-7.5f);
				An94.Bolt.SpringStiffness = (500f);
			}
			if (isRecoil)
			{
				An94.RecoilProfile = hasrecoil;
			}
			else if (isRecoil == false)
			{
				An94.RecoilProfile = norecoil;
			}
			if(fired)
				if(An94.Bolt.gameObject.transform.localPosition.z < fakeLockPoint.transform.localPosition.z)
                {
					fired = false;
                }
			// The next pull starts again from the first shot, with no recoil and the fast bolt.
			if(!triggerpulled)
            {
				one = false;
				two = false;
				isRecoil = false;
				isFullAuto = false;
			}
			if(An94.Magazine != null)
			{
				// The fake round turns on once, while rounds remain and the bolt's z lies from the
				// safety-lock point up to, but not at, the forward point.
				if (preload == false)
					if (An94.Magazine.m_numRounds > 0)
						if (An94.Bolt.gameObject.transform.localPosition.z >= An94.Bolt.Point_Bolt_SafetyLock.localPosition.z)
							if (An94.Bolt.gameObject.transform.localPosition.z < An94.Bolt.Point_Bolt_Forward.localPosition.z)
							{
								preload = true;
								fakebullet.SetActive(true);
							}

				if (preload == true)
					if (An94.Bolt.gameObject.transform.localPosition.z <= An94.Bolt.Point_Bolt_LockPoint.localPosition.z)
						if (An94.Bolt.gameObject.transform.localPosition.z > An94.Bolt.Point_Bolt_Rear.localPosition.z)
						{
							preload = false;
						}
				// After preload has cleared between the lock and rear points, the fake round hides
				// between the lock point and the safety lock.
				if (preload == false)
					if (An94.Bolt.gameObject.transform.localPosition.z <= An94.Bolt.Point_Bolt_SafetyLock.localPosition.z)
						if (An94.Bolt.gameObject.transform.localPosition.z > An94.Bolt.Point_Bolt_LockPoint.localPosition.z)
						{
							fakebullet.SetActive(false);
						}
				if (An94.Magazine.m_numRounds <= 0)
				{
					preload = false;
					fakebullet.SetActive(false);
				}
			}
			else if(An94.Magazine == null)
            {
				preload = false;
				fakebullet.SetActive(false);
			}
		}

		private void OnDestroy()
		{
			GM.CurrentSceneSettings.ShotFiredEvent -= OnShotFired; //un registers them.
		}
	}
}
