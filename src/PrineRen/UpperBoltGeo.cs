/*
 * Each frame keeps the bolt from sitting ahead of the handle on local z: while held, the bolt is
 * pulled back to the handle, and once released, the handle follows the bolt.
 */
using FistVR;
using UnityEngine;

namespace PrineRen
{
	public class UpperBoltGeo : MonoBehaviour
	{
		public GameObject bolt;
		public GameObject handle;
		public FVRInteractiveObject handleGrab;

		private void Update()
		{
			if (handleGrab.IsHeld)
				if (bolt.transform.localPosition.z > handle.transform.localPosition.z)
				{
					// Only z is changed; x and y keep their values.
					bolt.transform.localPosition = new Vector3(bolt.transform.localPosition.x, bolt.transform.localPosition.y, handle.transform.localPosition.z);
				}
			if (!handleGrab.IsHeld)
				if(bolt.transform.localPosition.z > handle.transform.localPosition.z)
				{
					handle.transform.localPosition = new Vector3(handle.transform.localPosition.x, handle.transform.localPosition.y, bolt.transform.localPosition.z);
				}
		}
	}
}
