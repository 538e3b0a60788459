/*
 * Same attach and release as Slotarea but without the hand-distance check, so any released
 * standard-slot physical object resting in the trigger is parented to parent and frozen.
 */
using FistVR;
using UnityEngine;
using UnityEngine.UI;
using BepInEx;
using Random = UnityEngine.Random;
using BepInEx.Configuration;
using HarmonyLib;
using System.Reflection.Emit;

namespace PrineRen
{
	public class Slotarea1 : MonoBehaviour
	{
		public GameObject parent;

		private void OnTriggerStay(Collider other)
		{
			GameObject obj = other.gameObject;
			FVRPhysicalObject physObj = obj.GetComponent<FVRPhysicalObject>();
			if (physObj != null && obj != this.parent && physObj.QBSlotType == FVRQuickBeltSlot.QuickbeltSlotType.Standard && !physObj.m_isHeld && !(physObj.m_quickbeltSlot != null))
			{
				Rigidbody rb = obj.GetComponent<Rigidbody>();
				if (rb != null)
				{
					// Kinematic with no gravity, so the object follows parent instead of falling.
					obj.transform.SetParent(this.parent.transform);
					rb.useGravity = false;
					rb.isKinematic = true;
				}
			}
		}

		private void OnTriggerExit(Collider other)
		{
			GameObject obj = other.gameObject;
			FVRPhysicalObject physObj = obj.GetComponent<FVRPhysicalObject>();
			// Only an exit while held frees the object; an unheld one leaving the trigger stays
			// attached and kinematic.
			if (physObj != null && obj != this.parent && physObj.QBSlotType == FVRQuickBeltSlot.QuickbeltSlotType.Standard && physObj.m_isHeld && !(physObj.m_quickbeltSlot != null))
			{
				Rigidbody rb = obj.GetComponent<Rigidbody>();
				if (rb != null)
				{
					// The object is detached from parent, so it no longer moves with it.
					obj.transform.SetParent(null);
					rb.useGravity = true;
					rb.isKinematic = false;
				}
			}
		}
	}

}
