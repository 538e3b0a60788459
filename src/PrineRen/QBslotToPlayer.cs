/*
 * Keeps `slot1` registered as one of the player's built-in quickbelt slots. Each frame it removes
 * the slot from `QBSlots_Added` and adds it to `QBSlots_Internal` if it is missing. `OnDestroy`
 * removes it again.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using Unity;
using UnityEngine;
using FistVR;

namespace PrineRen
{
	public class QBslotToPlayer : MonoBehaviour
	{
		private void Start()
		{
		}

		private void Update()
		{
			if (GM.CurrentPlayerBody != null)
			{
                if (GM.CurrentPlayerBody.QBSlots_Added.Contains(slot1))
				{
					GM.CurrentPlayerBody.QBSlots_Added.Remove(slot1);
				}
				// The `Contains` check keeps the slot from being added twice, so the log appears
				// only when it is actually added.
				if (GM.CurrentPlayerBody.QBSlots_Internal.Contains(slot1) == false)
				{
					GM.CurrentPlayerBody.QBSlots_Internal.Add(slot1);
					Debug.Log("slotadded");
				}
			}
		}
		private void OnDestroy()
		{
			if (GM.CurrentPlayerBody != null && GM.CurrentPlayerBody.QBSlots_Internal.Contains(slot1))
			{
				GM.CurrentPlayerBody.QBSlots_Internal.Remove(slot1);
			}
		}

		public FVRQuickBeltSlot slot1;

	}
}
