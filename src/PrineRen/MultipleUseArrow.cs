/*
 * Runs an arrow whose behaviour depends on the x angle of `laddersight`. At 0 it is inert. Between
 * 25 and 65 it lights `tlight` and becomes explosive: going faster than 45 arms it, and slowing
 * below 40 afterwards calls `Explode`. At about 90 it shows `knots` and acts as a grapple trailing
 * rope. The rope gets a fake ground anchor while held, is marked thrown when released or launched,
 * and bends around obstacles in `LateUpdate`. `OnCollisionEnter` lays the last segment when it
 * lands in the environment. Segments live in `m_ropeLengths` and bend points in `finalRopePoints`,
 * and `ClearRopeLengths` resets both.
 */
using FistVR;
using System.Collections.Generic;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using Unity;
using UnityEngine;

namespace PrineRen
{
	public class MultipleUseArrow : MuzzleBrake
	{
		public void Update()
		{
			if(isInSlung == false) {
				// Example: reaching 50 with `tlight` active arms the arrow, and a later speed of
				// 38 explodes it. Once armed it stays armed, even if `tlight` is switched off.
				if (RootRigidbody.velocity.magnitude > 45f && tlight.activeInHierarchy == true)
				{
					isHEact = true;
				}
				if(isHEact == true)
				if (RootRigidbody.velocity.magnitude < 40f)
				{
					Explode();
				}
			}
			if(isInSlung == true)
			{
				// In the sling the arrow counts as mounted, and its rope is free only in knot
				// mode. Clearing `m_hasBeenThrown` lets the next launch count as a new throw.
				isMounted = true;
				if (knots.gameObject.activeInHierarchy == true)
				{
					m_isRopeFree = true;
				}
				if (knots.gameObject.activeInHierarchy == false)
				{
					ClearRopeLengths();
					m_isRopeFree = false;
				}
				m_hasBeenThrown = false;
			}
			// The 0 check compares exactly and the 90 checks round the angle, since a sight set to
			// 90 reads back slightly off; a sight resting anywhere else outside 25 to 65 leaves the
			// previous state unchanged.
			if (laddersight.transform.localEulerAngles.x == 0)
			{
				isGrap = false;
				knots.SetActive(false);
				tlight.SetActive(false);
			}
			// Angles between 25 and 65 select the explosive mode, with the light on, the knots
			// hidden and `isGrap` set.
			if (laddersight.transform.localEulerAngles.x < 65f && laddersight.transform.localEulerAngles.x > 25)
			{
				isGrap = true;
				knots.SetActive(false);
				tlight.SetActive(true);
			}
			if (Mathf.Round(laddersight.transform.localEulerAngles.x) == 90)
			{
				isGrap = false;
				knots.SetActive(true);
				tlight.SetActive(false);
			}
		}

		public bool IsRopeFree
		{
			get
			{
				return this.m_isRopeFree;
			}
		}

		public override void BeginInteraction(FVRViveHand hand)
		{
			// Grabbing the arrow drops any laid rope and undoes the kinematic lock that landing
			// sets.
			this.m_isRopeFree = false;
			this.ClearRopeLengths();
			this.RootRigidbody.isKinematic = false;
			base.BeginInteraction(hand);
		}

		public override void EndInteractionIntoInventorySlot(FVRViveHand hand, FVRQuickBeltSlot slot)
		{
			this.m_isRopeFree = false;
			this.ClearRopeLengths();
			base.EndInteractionIntoInventorySlot(hand, slot);
		}
		public override void EndInteraction(FVRViveHand hand)
		{
			// Letting go of a free rope starts a throw, and the current ground anchor becomes the
			// first bend point.
			base.EndInteraction(hand);
			this.FakeRopeLength.SetActive(false);
			if (this.m_isRopeFree)
			{
				this.m_hasBeenThrown = true;
				this.m_hasLanded = false;
				this.finalRopePoints.Add(this.currentRopePoint);
			}
		}

		/// <summary>
		/// This destroys every spawned segment, in reverse order, and resets the throw and land
		/// flags. It leaves `m_isRopeFree` alone, so callers set that themselves.
		/// </summary>
		public void ClearRopeLengths()
		{
			this.BundledRope.SetActive(true);
			this.FakeKnot.SetActive(false);
			this.m_hasBeenThrown = false;
			this.m_hasLanded = false;
			this.finalRopePoints.Clear();
			if (this.m_ropeLengths.Count > 0)
			{
				for (int i = this.m_ropeLengths.Count - 1; i >= 0; i--)
				{
					UnityEngine.Object.Destroy(this.m_ropeLengths[i]);
				}
				this.m_ropeLengths.Clear();
			}
		}
		public void FreeRope()
		{
			this.m_isRopeFree = true;
			this.BundledRope.SetActive(false);
			this.FakeKnot.SetActive(true);
		}
		public bool isMounted = false;

		public override void FVRUpdate()
		{
			base.FVRUpdate();
			// Leaving a mount at more than 25 marks the rope as free and thrown, so `LateUpdate`
			// and landing start working even without a hand release.
			if (RootRigidbody.velocity.magnitude > 25f && isInSlung == false && isMounted == true)
			{
				m_isRopeFree = true;
				m_hasBeenThrown = true;
			}
			if (Mathf.Round(this.laddersight.transform.localEulerAngles.x) == 90)
			{
				if (this.IsRopeFree && !this.m_hasBeenThrown)
				{
					this.FakeRopeLength.SetActive(true);
					// Before a throw, the fake rope hangs straight down. Its z scale is set to the
					// distance to the first `LM_Grapple` hit within 200, and that hit point
					// becomes the anchor.
					this.FakeRopeLength.transform.rotation = Quaternion.LookRotation(-Vector3.up, base.transform.up);
					if (Physics.Raycast(this.RopePoint.position, -Vector3.up, out this.m_hit, 200f, this.LM_Grapple))
					{
						this.FakeRopeLength.transform.localScale = new Vector3(1f, 1f, this.m_hit.distance);
						this.currentRopePoint = this.m_hit.point;
					}
					else
					{
						this.FakeRopeLength.transform.localScale = new Vector3(1f, 1f, 200f);
						// When nothing is hit within 200, the anchor is placed 200 straight below
						// the fake rope.
						this.currentRopePoint = this.FakeRopeLength.transform.position + -Vector3.up * 200f;
					}
				}
				// Consecutive bend points are connected only as yellow debug lines.
				for (int i = 0; i < this.finalRopePoints.Count; i++)
				{
					if (i < this.finalRopePoints.Count - 1)
					{
						Debug.DrawLine(this.finalRopePoints[i], this.finalRopePoints[i + 1], Color.yellow);
					}
				}
			}
		}

		public void LateUpdate()
		{
			if (Mathf.Round(laddersight.transform.localEulerAngles.x) == 90 && this.IsRopeFree && this.m_hasBeenThrown && !this.m_hasLanded)
			{
				Vector3 position = this.RopePoint.position;
				Vector3 toAnchor = this.currentRopePoint - position;
				// This casts from the arrow back to the last anchor. A hit means geometry now lies
				// between them, so the rope must bend there.
				if (Physics.Raycast(position, toAnchor.normalized, out this.m_hit, toAnchor.magnitude, this.LM_Grapple))
				{
					// The bend point sits 0.025 out from the surface along its normal, so the next
					// cast toward it is not stopped by that same surface.
					Vector3 bendPoint = this.m_hit.point + this.m_hit.normal * 0.025f;
					Vector3 segment = bendPoint - this.currentRopePoint;
					// Each segment starts at the bend and faces back to the previous anchor, with
					// its z scale equal to the gap. Example: a bend 3 from the anchor gives a z
					// scale of 3.
					GameObject ropeLength = UnityEngine.Object.Instantiate<GameObject>(this.RopeLengthPrefab, bendPoint, Quaternion.LookRotation(-segment, Vector3.up));
					ropeLength.transform.localScale = new Vector3(1f, 1f, segment.magnitude);
					FVRHandGrabPoint lastGrabPoint = null;
					if (this.m_ropeLengths.Count > 0)
					{
						lastGrabPoint = this.m_ropeLengths[this.m_ropeLengths.Count - 1].GetComponent<FVRHandGrabPoint>();
					}
					FVRHandGrabPoint newGrabPoint = ropeLength.GetComponent<FVRHandGrabPoint>();
					this.m_ropeLengths.Add(ropeLength);
					if (lastGrabPoint != null && newGrabPoint != null)
					{
						// Neighbouring segments are linked both ways, so the grab points form a
						// chain from the newest back to the oldest.
						lastGrabPoint.ConnectedGrabPoint_Base = newGrabPoint;
						newGrabPoint.ConnectedGrabPoint_End = lastGrabPoint;
					}
					this.FakeRopeLength.SetActive(false);
					this.finalRopePoints.Add(bendPoint);
					this.currentRopePoint = bendPoint;
				}
				else
				{
					// With a clear line, the fake rope is stretched from the arrow to the anchor
					// instead.
					this.FakeRopeLength.transform.rotation = Quaternion.LookRotation(toAnchor, Vector3.up);
					this.FakeRopeLength.transform.localScale = new Vector3(1f, 1f, toAnchor.magnitude);
					this.FakeRopeLength.SetActive(true);
				}
			}
		}
		public void Explode()
		{
			// The `m_hasExploded` flag stops a second call, before destruction takes effect, from
			// spawning the debris twice.
			if (this.m_hasExploded)
			{
				return;
			}
			this.m_hasExploded = true;
			for (int i = 0; i < this.SpawnOnDestruction.Length; i++)
			{
				UnityEngine.Object.Instantiate<GameObject>(this.SpawnOnDestruction[i], base.transform.position, base.transform.rotation);
			}
			UnityEngine.Object.Destroy(base.gameObject);
		}

		public override void OnCollisionEnter(Collision col)
		{
			base.OnCollisionEnter(col);
			// A landing counts only in rope mode, during a throw, and against a collider with no
			// rigidbody on the Environment layer. The arrow then freezes, and a final segment
			// joins it to the last anchor.
			if (Mathf.Round(laddersight.transform.localEulerAngles.x) == 90 && this.IsRopeFree && this.m_hasBeenThrown && !this.m_hasLanded && col.rigidbody == null && col.transform.gameObject.layer == LayerMask.NameToLayer("Environment"))
			{
				this.m_hasLanded = true;
				this.isMounted = false;
				this.RootRigidbody.isKinematic = true;
				Vector3 segment = this.RopePoint.position - this.currentRopePoint;
				GameObject ropeLength = UnityEngine.Object.Instantiate<GameObject>(this.RopeLengthPrefab, this.RopePoint.position, Quaternion.LookRotation(-segment, Vector3.up));
				ropeLength.transform.localScale = new Vector3(1f, 1f, segment.magnitude);
				FVRHandGrabPoint lastGrabPoint = null;
				if (this.m_ropeLengths.Count > 0)
				{
					lastGrabPoint = this.m_ropeLengths[this.m_ropeLengths.Count - 1].GetComponent<FVRHandGrabPoint>();
				}
				FVRHandGrabPoint newGrabPoint = ropeLength.GetComponent<FVRHandGrabPoint>();
				this.m_ropeLengths.Add(ropeLength);
				if (lastGrabPoint != null && newGrabPoint != null)
				{
					lastGrabPoint.ConnectedGrabPoint_Base = newGrabPoint;
					newGrabPoint.ConnectedGrabPoint_End = lastGrabPoint;
				}
				this.currentRopePoint = this.RopePoint.position;
				this.finalRopePoints.Add(this.currentRopePoint);
				this.FakeRopeLength.SetActive(false);
			}
		}

        public GameObject[] SpawnOnDestruction;

        public GameObject main;

        public GameObject laddersight;

        public bool isGrap;

        public GameObject tlight;

        public GameObject knots;

        public GameObject RopeLengthPrefab;

        public Transform RopePoint;

        public GameObject BundledRope;

        public GameObject FakeKnot;

        public GameObject FakeRopeLength;

		public bool m_isRopeFree;

		public bool m_hasBeenThrown;

		public bool m_hasLanded;

		public bool m_hasExploded = false;

		public bool isInSlung = false;

		public Vector3 currentRopePoint;

		public LayerMask LM_Grapple;

		public List<Vector3> finalRopePoints = new List<Vector3>();

		public List<GameObject> m_ropeLengths = new List<GameObject>();

		public RaycastHit m_hit;

		public bool isHEact = false;
	}
}
