/*
 * Lets two sling parts swing only while the object sits in a quickbelt slot and isn't held.
 * Otherwise their joints are turned off and both parts snap back to 270 degrees about X.
 */
using UnityEngine;
using FistVR;

namespace PrineRen
{
	public class SlingHoster : MonoBehaviour
	{
		public FVRPhysicalObject mainobj;
		public WaggleJoint joint1;
		public GameObject geo1;
		public GameObject geo2;
		public WaggleJoint joint2;

		private void Start()
		{

		}

		private void Update()
		{
			if(mainobj.m_quickbeltSlot != null && !mainobj.m_isHeld)
            {
				joint1.enabled = true;
				joint2.enabled = true;
            }
			else
            {
				joint1.enabled = false;
				joint2.enabled = false;
				geo1.transform.localEulerAngles = new Vector3(270, 0, 0);
				geo2.transform.localEulerAngles = new Vector3(270, 0, 0);
			}
		}
	}
}
