/*
 * Animates a trigger model. It tilts 90 degrees about X while the holding hand presses the
 * trigger, and returns to zero when released or when no hand holds the object.
 */
using UnityEngine;
using FistVR;

namespace PrineRen
{
	public class gunpodtrigger : MonoBehaviour
	{
		public FVRInteractiveObject obj;
		public GameObject trigger;

		private void Start()
		{

		}

		private void Update()
		{
			if(obj.m_hand != null)
            {
				if(obj.m_hand.Input.TriggerPressed)
                {
					trigger.transform.localEulerAngles = new Vector3(90, 0, 0);
                }
                else
                {
					trigger.transform.localEulerAngles = new Vector3(0, 0, 0);
				}
            }
            else
            {
				trigger.transform.localEulerAngles = new Vector3(0, 0, 0);
			}
		}
	}
}
