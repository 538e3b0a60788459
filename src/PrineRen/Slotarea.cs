/*
 * Holds loose items on a carrier: a released physical object of the standard slot type that stays
 * in the trigger near either hand is parented to parent and frozen, and it is freed with physics
 * restored when it leaves the trigger while held.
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
	public class Slotarea : MonoBehaviour
	{
		public GameObject parent;

		private void OnTriggerStay(Collider other)
		{
			GameObject obj = other.gameObject;
			FVRPhysicalObject physObj = obj.GetComponent<FVRPhysicalObject>();
			// Objects already in a quickbelt slot, objects being held, and the carrier itself are
			// skipped.
			if (physObj != null && obj != this.parent && physObj.QBSlotType == FVRQuickBeltSlot.QuickbeltSlotType.Standard && !physObj.m_isHeld && !(physObj.m_quickbeltSlot != null))
			{
                float leftHandDist = Vector3.Distance(physObj.transform.position, GM.CurrentPlayerBody.LeftHand.transform.position);
                float rightHandDist = Vector3.Distance(physObj.transform.position, GM.CurrentPlayerBody.RightHand.transform.position);
                // The 0.25 hand check means only items let go close to the player's hand attach,
                // not ones that drift in on their own.
                if (leftHandDist < 0.25f || rightHandDist < 0.25f)
				{
					Rigidbody rb = obj.GetComponent<Rigidbody>();
					if (rb != null)
					{
						obj.transform.SetParent(this.parent.transform);
						rb.useGravity = false;
						rb.isKinematic = true;
					}
				}
			}
		}

		private void OnTriggerExit(Collider other)
		{
			GameObject obj = other.gameObject;
			FVRPhysicalObject physObj = obj.GetComponent<FVRPhysicalObject>();
			if (physObj != null && obj != this.parent && physObj.QBSlotType == FVRQuickBeltSlot.QuickbeltSlotType.Standard && physObj.m_isHeld && !(physObj.m_quickbeltSlot != null))
			{
				Rigidbody rb = obj.GetComponent<Rigidbody>();
				if (rb != null)
				{
					obj.transform.SetParent(null);
					rb.useGravity = true;
					rb.isKinematic = false;
				}
			}
		}
	}

}
