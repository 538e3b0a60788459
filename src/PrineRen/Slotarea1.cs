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
	/// Same grab and release as Slotarea, but without the hand-distance test: any free object
	/// touching the zone is grabbed.
	/// </summary>
	public class Slotarea1 : MonoBehaviour
	{
		public GameObject parent;

		private void OnTriggerStay(Collider other)
		{
			GameObject gameObject = other.gameObject;
			FVRPhysicalObject component = gameObject.GetComponent<FVRPhysicalObject>();
			// Fires every physics step while inside, so an object let go inside the zone is caught
			// on the next step.
			if (component != null && gameObject != this.parent && component.QBSlotType == FVRQuickBeltSlot.QuickbeltSlotType.Standard && !component.m_isHeld && !(component.m_quickbeltSlot != null))
			{
				Rigidbody component2 = gameObject.GetComponent<Rigidbody>();
				if (component2 != null)
				{
					gameObject.transform.SetParent(this.parent.transform);
					component2.useGravity = false;
					component2.isKinematic = true;
				}
			}
		}

		private void OnTriggerExit(Collider other)
		{
			GameObject gameObject = other.gameObject;
			FVRPhysicalObject component = gameObject.GetComponent<FVRPhysicalObject>();
			// Only objects held as they leave are released; an unheld object keeps its frozen
			// state.
			if (component != null && gameObject != this.parent && component.QBSlotType == FVRQuickBeltSlot.QuickbeltSlotType.Standard && component.m_isHeld && !(component.m_quickbeltSlot != null))
			{
				Rigidbody component2 = gameObject.GetComponent<Rigidbody>();
				if (component2 != null)
				{
					// The object is detached from parent, so it no longer moves with it.
					gameObject.transform.SetParent(null);
					component2.useGravity = true;
					component2.isKinematic = false;
				}
			}
		}
	}

}
