using FistVR;
using UnityEngine;
using UnityEngine.UI;
using BepInEx;
using FistVR;
using Random = UnityEngine.Random;
using BepInEx.Configuration;
using HarmonyLib;
using System.Reflection.Emit;

namespace PrineRen
{
	/// <summary>
	/// Trigger zone that holds loose objects released near either hand by parenting them to parent
	/// and freezing their physics.
	/// </summary>
	public class Slotarea : MonoBehaviour
	{
		public GameObject parent;

		private void OnTriggerStay(Collider other)
		{
			GameObject gameObject = other.gameObject;
			FVRPhysicalObject component = gameObject.GetComponent<FVRPhysicalObject>();
			// Skips parent itself, held objects and objects already in a quickbelt slot, so only a
			// free, released object is grabbed.
			if (component != null && gameObject != this.parent && component.QBSlotType == FVRQuickBeltSlot.QuickbeltSlotType.Standard && !component.m_isHeld && !(component.m_quickbeltSlot != null))
			{
                float num = Vector3.Distance(component.transform.position, GM.CurrentPlayerBody.LeftHand.transform.position);
                float num2 = Vector3.Distance(component.transform.position, GM.CurrentPlayerBody.RightHand.transform.position);
                // An object is grabbed only within 0.25 units of either hand, so items dropped
                // elsewhere inside the zone stay loose.
                if (num < 0.25f || num2 < 0.25f)
				{
					Rigidbody component2 = gameObject.GetComponent<Rigidbody>();
					if (component2 != null)
					{
						// Parenting keeps the frozen object moving with parent; kinematic without
						// gravity stops it falling out of the zone.
						gameObject.transform.SetParent(this.parent.transform);
						component2.useGravity = false;
						component2.isKinematic = true;
					}
				}
			}
		}

		private void OnTriggerExit(Collider other)
		{
			GameObject gameObject = other.gameObject;
			FVRPhysicalObject component = gameObject.GetComponent<FVRPhysicalObject>();
			// Runs only when the object is being held as it leaves, so a still-frozen object is
			// never released here.
			if (component != null && gameObject != this.parent && component.QBSlotType == FVRQuickBeltSlot.QuickbeltSlotType.Standard && component.m_isHeld && !(component.m_quickbeltSlot != null))
			{
				Rigidbody component2 = gameObject.GetComponent<Rigidbody>();
				if (component2 != null)
				{
					gameObject.transform.SetParent(null);
					// Restores normal physics so the carried object falls and collides again once
					// it is out of the zone.
					component2.useGravity = true;
					component2.isKinematic = false;
				}
			}
		}
	}

}
