/*
 * Does the same marker and laser targeting as the scene-wide version, but takes its candidates
 * from a trigger volume instead. `OnTriggerEnter` adds the `SosigLink` of any collider whose
 * object is named exactly "Sosig_Torso". Each frame, `Update` shows or hides the marker using the
 * previous frame's `nearestAI`. It then purges destroyed entries from the list and picks the
 * nearest. Entries stay in the list after leaving the trigger and are removed only once destroyed.
 */
using FistVR;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using Unity;
using UnityEngine;

namespace PrineRen
{
	public class Lookat2 : MonoBehaviour
	{

		private void OnTriggerEnter(Collider other)
		{
			// Only an exact name match counts, and nothing stops the same torso being added again
			// on a later entry. Duplicates do not change which one is nearest.
			if (other.gameObject.name == "Sosig_Torso")
			{
				this.currentAI.Add(other.gameObject.GetComponent<SosigLink>());
			}
		}
		private void Update()
			{
			// The range limit here is 2500; past it the marker hides, and stays hidden this frame.
			if (this.currentAI == null || this.nearestAI == null || Vector3.Distance(this.player.position, this.nearestAI.position) > 2500f)
			{
				this.laser.TurnOff();
				this.mark.SetActive(false);
				this.mark.transform.localPosition = new Vector3(0, 0, 0);
				this.lookAtObj.transform.localEulerAngles = new Vector3(0, 0, 0);
			}
			else if (this.nearestAI != null)
			{
				this.laser.TurnOn();
				this.mark.SetActive(true);
				// Example: with a 0.1 second smoothing time, the marker covers most of the gap to
				// a still target within a few tenths of a second.
				this.mark.transform.position = Vector3.SmoothDamp(this.mark.transform.position, this.nearestAI.transform.position, ref this.velocity, 0.1f);
				this.AxisLookAt(this.lookAtObj.transform, this.nearestAI.position, Vector3.forward);
				this.distanceNearest = Vector3.Distance(this.player.position, this.nearestAI.transform.position);
			}
			this.AxisLookAt(this.mark.transform, this.lookAtObj.transform.position, Vector3.forward);
			if (this.currentAI != null)
			{
				// The loop runs in reverse so that `RemoveAt` does not shift entries that are
				// still to be checked. Unity's `==` treats destroyed objects as null, so dead
				// sosigs drop out here.
				for (int i = currentAI.Count - 1; i >= 0; i--)
				{
					if (this.currentAI[i] == null)
					{
						this.currentAI.RemoveAt(i);
					}
				}
				// The purge above runs first, so the scan below should not meet destroyed entries.
				this.nearestAI = this.GetNearestGameObject(this.player, this.currentAI);
			}

		}
		/// <summary>
		/// Rotates `tr_self`'s `directionAxis` onto the direction to `lookPos`, then zeroes local
		/// roll while keeping pitch and yaw.
		/// </summary>
		private void AxisLookAt(Transform tr_self, Vector3 lookPos, Vector3 directionAxis)
		{
			Quaternion rotation = tr_self.rotation;
			Vector3 lookDir = lookPos - tr_self.position;
			Vector3 axisDir = tr_self.rotation * directionAxis;
			Vector3 axis = Vector3.Cross(axisDir, lookDir).normalized;
			float angle = Vector3.Angle(axisDir, lookDir);
			tr_self.rotation = Quaternion.AngleAxis(angle, axis) * rotation;
			tr_self.localEulerAngles = new Vector3(tr_self.localEulerAngles.x, tr_self.localEulerAngles.y, 0);
		}
		/// <summary>
		/// Returns null for an empty list, or when the first entry is null. Otherwise ties go to
		/// the earlier entry because of the strict comparison.
		/// </summary>
		public Transform GetNearestGameObject(Transform player, List<SosigLink> objects)
		{
			Transform result = null;
			if (objects.Count > 0)
			{
				if(objects[0] != null)
				{ 
				result = objects[0].transform;
				float minimumDistance = Vector3.Distance(player.position, objects[0].transform.position);
				for (int i = 1; i < objects.Count; i++)
				{
					float dist = Vector3.Distance(player.position, objects[i].transform.position);
					if (minimumDistance > dist)
					{
						minimumDistance = dist;
						result = objects[i].transform;
					}
				}
			}
			}
			return result;
		}

			public GameObject mark;

			public Transform nearestAI;

			public GameObject lookAtObj;

			private Vector3 velocity;

		public List<SosigLink> currentAI = null;

		public LAPD2019Laser laser;

			public Transform player;

			public float distanceNearest = 0;
	}
}
