/*
 * Marks the sosig nearest to the player with a laser and a marker object. Each frame `Update`
 * shows or hides `mark` and `laser` using the `nearestAI` found on the previous frame. It then
 * scans the scene for every `SosigLink` and picks the new nearest with `GetNearestGameObject`.
 * Because of this order, a change in targets shows one frame late, and the marker stays hidden on
 * the first frame while `currentAI` is still null.
 */
using FistVR;
using System.Linq;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using Unity;
using UnityEngine;

namespace PrineRen
{
	public class Lookat : MonoBehaviour
	{
		private void Update()
		{
			// Past 1000 from the player the marker hides, and stays hidden this frame.
			if (this.currentAI == null || this.nearestAI == null || Vector3.Distance(this.player.position, this.nearestAI.position) > 1000f)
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
				// `SmoothDamp` with a 0.1 second smoothing time makes the marker glide toward the
				// target instead of jumping, keeping its speed in `velocity` between frames.
				this.mark.transform.position = Vector3.SmoothDamp(this.mark.transform.position, this.nearestAI.transform.position, ref this.velocity, 0.1f);
				this.AxisLookAt(this.lookAtObj.transform, this.nearestAI.position, Vector3.forward);
				// `distanceNearest` is written only while a target is shown, so it keeps its last
				// value after the marker hides.
				this.distanceNearest = Vector3.Distance(this.player.position, this.nearestAI.transform.position);
			}
			// This scans the whole scene every frame. When no sosigs are found, the nearest
			// becomes null and the marker hides on the next frame.
			this.currentAI = FindObjectsOfType<SosigLink>();
			// The marker is turned toward `lookAtObj`, so it faces back toward the pointer,
			// including while hidden.
			this.AxisLookAt(this.mark.transform, this.lookAtObj.transform.position, Vector3.forward);
			if (this.currentAI != null)
			{
				this.nearestAI = this.GetNearestGameObject(this.player, this.currentAI);
			}

		}
			/// <summary>
			/// Rotates `tr_self`'s `directionAxis` onto the direction to `lookPos`, then zeroes
			/// local roll while keeping pitch and yaw.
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
			/// This is a linear scan that returns null for an empty array. Because of the strict
			/// comparison, ties go to the earlier entry.
			/// </summary>
			public Transform GetNearestGameObject(Transform player, SosigLink[] objects)
			{
				Transform result = null;
				if (objects.Length > 0)
				{
					result = objects[0].transform;
					float minimumDistance = Vector3.Distance(player.position, objects[0].transform.position);
					for (int i = 1; i < objects.Length; i++)
					{
						float dist = Vector3.Distance(player.position, objects[i].transform.position);
						if (minimumDistance > dist)
						{
							minimumDistance = dist;
							result = objects[i].transform;
						}
					}
				}
				return result;
			}

			public GameObject mark;

			public Transform nearestAI;

			public GameObject lookAtObj;

			private Vector3 velocity;

			public SosigLink[] currentAI = null;

			public LAPD2019Laser laser;

			public Transform player;

			public float distanceNearest = 0;
	}
}
