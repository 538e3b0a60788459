/*
 * Lets a `Handgun` be mounted inside a carrier firearm (`main`) and fired through it. While
 * `powerknob` is in its small-aperture state, a handgun entering the trigger collider is captured.
 * Each frame `Update` then pins it at `fixpos`, and `main`'s trigger and buttons are passed on to
 * it. Switching the knob to large aperture releases the handgun back to physics. The scene's shot
 * event ties the two together: when the mounted handgun fires, `main` recoils. `Update` also turns
 * the front section toward `rottarget` and sets the view camera's field of view from the zoom
 * piece.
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
	public class CornerShot : MonoBehaviour
	{
		private void OnTriggerEnter(Collider other)
		{
			// Capture happens only with the small aperture set; `Update` disables `col` while a
			// gun is held, so a second gun cannot replace it.
			if (this.powerknob.m_isLargeAperture == false)
			{
				if (other.gameObject.GetComponent<Handgun>() != null)
				{
					this.gun = other.gameObject.GetComponent<Handgun>();
				}
			}
		}

		private void Awake()
		{
			// This subscription is removed in `OnDestroy`, so the handler does not outlive the
			// component.
			GM.CurrentSceneSettings.ShotFiredEvent += this.OnShotFired;
		}

		private void OnShotFired(FVRFireArm firearm)
		{
			if (this.gun != null)
			{
				if (firearm == this.gun)
				{
					// The recoil goes to the carrier `main`, not the handgun, so each shot of the
					// mounted pistol kicks the weapon the player holds.
					this.main.Recoil(false, true, true, null, 1f);
				}
			}
		}

		private void Update()
		{
			// Example: sight-piece local y of 0 gives 70 degrees, 0.5 gives 40, and 1 gives 10; a
			// larger y means a narrower view and more zoom.
			this.cam.fieldOfView = 70f - 60f * this.zoompiece.SightPiece.transform.localPosition.y;
			if (this.powerknob.m_isLargeAperture == true)
			{
				if (this.gun != null)
				{
					// Release hands the gun back to physics on the Default layer with its collider
					// on, then drops the reference. Without these steps it would stay kinematic
					// and unreachable.
					this.gun.gameObject.GetComponent<Rigidbody>().isKinematic = false;
					this.gun.SetAllCollidersToLayer(false, "Default");
					this.gun.gameObject.GetComponent<Collider>().enabled = true;
					this.gun = null;
				}
				this.col.enabled = false;
			}
			else if (this.powerknob.m_isLargeAperture == false)
			{
				if (this.gun != null)
				{
					// These steps repeat every frame while a gun is mounted: it stays kinematic
					// with its own collider off, and it is snapped to `fixpos` so it moves with
					// the carrier.
					this.gun.gameObject.GetComponent<Rigidbody>().isKinematic = true;
					this.gun.SetAllCollidersToLayer(false, "Interactable");
					this.gun.gameObject.GetComponent<Collider>().enabled = false;
					if (this.gun.Magazine != null)
					{
						// The magazine is moved to the Interactable layer with the gun; it goes
						// back to Default only when ejected below.
						this.gun.Magazine.SetAllCollidersToLayer(false, "Interactable");
					}
					this.col.enabled = false;
					this.gun.gameObject.transform.position = this.fixpos.transform.position;
					this.gun.gameObject.transform.rotation = this.fixpos.transform.rotation;
				}
				else if (this.gun == null)
				{
					// The capture collider is on only while the knob is small and nothing is
					// mounted.
					this.col.enabled = true;
				}
			}
			// `elapsedTime` is never reset, so `t` rises from 0 to 1 over `duration` and then
			// stays at 1. Example: with the default 1.5 seconds, `t` is 0.5 at 0.75 seconds; after
			// that the mesh snaps to `frontrot` every frame.
			this.elapsedTime += Time.deltaTime;
			float t = Mathf.Clamp01(this.elapsedTime / duration);
			this.AxisLookAt(this.frontrot.transform, this.rottarget.transform.position, Vector3.forward);
			this.frontrotgeo.gameObject.transform.localRotation = Quaternion.Slerp(this.frontrotgeo.gameObject.transform.localRotation, this.frontrot.transform.localRotation, t);
			// Euler y reads from 0 to 360, so these four clamps limit yaw to 0 through 90. A value
			// between 90 and 180 is pinned to 90, and one between 180 and 360 to 360, which is the
			// same as 0.
			if (this.frontrot.transform.localEulerAngles.y > 90 && this.frontrot.transform.localEulerAngles.y < 180)
			{
				this.frontrot.transform.localEulerAngles = new Vector3(0f, 90, 0f);
			}
			if (this.frontrotgeo.transform.localEulerAngles.y > 90 && this.frontrotgeo.transform.localEulerAngles.y < 180)
			{
				this.frontrotgeo.transform.localEulerAngles = new Vector3(0f, 90f, 0f);
			}
			if (this.frontrot.transform.localEulerAngles.y < 360 && this.frontrot.transform.localEulerAngles.y > 180)
			{
				this.frontrot.transform.localEulerAngles = new Vector3(0f, 360, 0f);
			}
			if (this.frontrotgeo.transform.localEulerAngles.y < 360 && this.frontrotgeo.transform.localEulerAngles.y > 180)
			{
				this.frontrotgeo.transform.localEulerAngles = new Vector3(0f, 360f, 0f);
			}
			if (this.main.m_isHeld)
			{
				// At full pull the trigger mesh tilts 15 degrees and the post rises 0.005. Both
				// scale linearly, so half pull gives 7.5 and 0.0025.
				this.trigger.transform.localEulerAngles = new Vector3(15 * this.main.m_hand.Input.TriggerFloat, 0, 0);
				this.triggerpost.transform.localPosition = new Vector3(0, 0.005f * this.main.m_hand.Input.TriggerFloat, 0f);
				if (this.gun != null)
				{
					// `gun.m_triggerFloat` is only written at the end of this block, so these
					// checks use the value copied on the previous frame. In Auto or Burst mode,
					// `Fire` is called on every frame the trigger stays above 0.75.
					if (gun.FireSelectorModes[gun.FireSelectorModeIndex].ModeType == Handgun.FireSelectorModeType.Auto || gun.FireSelectorModes[gun.FireSelectorModeIndex].ModeType == Handgun.FireSelectorModeType.Burst)
					{
						if (gun.HasTriggerReset && gun.m_triggerFloat > 0.75f && !gun.IsSafetyEngaged)
						{
							gun.Fire();
						}
					}
					if (gun.FireSelectorModes[gun.FireSelectorModeIndex].ModeType == Handgun.FireSelectorModeType.SemiAuto)
					{
						// Semi-auto uses the `triggerreset` latch, so a pull fires once. Example:
						// a pull to 0.9 fires, holding it does nothing more, and dropping to 0.25
						// or less re-arms it.
						if (gun.HasTriggerReset && this.gun.m_triggerFloat > 0.75f && this.triggerreset && !gun.IsSafetyEngaged)
						{
							gun.Fire();
							this.triggerreset = false;
						}
						if (this.gun.m_triggerFloat <= 0.25f)
						{
							this.triggerreset = true;
						}
					}
					// The magazine is released by the AX button in streamlined mode, or by pushing
					// the touchpad below -0.9 otherwise. Integrated magazines are never ejected,
					// and the layer goes back to Default before release.
					if (this.main.m_hand.IsInStreamlinedMode && this.main.m_hand.Input.AXButtonPressed)
					{
						if (gun.Magazine != null)
						{
							if (gun.Magazine.IsIntegrated == false)
							{
								gun.Magazine.SetAllCollidersToLayer(false, "Default");
								gun.ReleaseMag();
							}
						}
					}
					if (!this.main.m_hand.IsInStreamlinedMode && this.main.m_hand.Input.TouchpadAxes.y < -0.9f)
					{
						if (gun.Magazine != null)
						{
							if (gun.Magazine.IsIntegrated == false)
							{
								gun.Magazine.SetAllCollidersToLayer(false, "Default");
								gun.ReleaseMag();
							}
						}
					}
					// `buttonpressed` makes a held button toggle once. A gun with a fire selector
					// cycles it; a gun with only a safety toggles the safety.
					if (this.main.m_hand.IsInStreamlinedMode && this.main.m_hand.Input.BYButtonPressed)
					{
						if (!this.buttonpressed)
						{
							if (this.gun.HasSafety && this.gun.HasFireSelector == false)
							{
								this.gun.ToggleSafety();
							}
							if (this.gun.HasFireSelector == true)
							{
								this.gun.CycleFireSelector();
							}
							this.buttonpressed = true;
						}
					}
					if (this.main.m_hand.IsInStreamlinedMode && !this.main.m_hand.Input.BYButtonPressed)
					{
						this.buttonpressed = false;
					}
					// This is the touchpad equivalent: pushing up past 0.9 acts once, and anything
					// at or below 0.9 clears the latch.
					if (!this.main.m_hand.IsInStreamlinedMode && this.main.m_hand.Input.TouchpadAxes.y > 0.9f)
					{
						if (!this.buttonpressed)
						{
							if (this.gun.HasSafety && this.gun.HasFireSelector == false)
							{
								this.gun.ToggleSafety();
							}
							if (this.gun.HasFireSelector == true)
							{
								this.gun.CycleFireSelector();
							}
							this.buttonpressed = true;
						}
					}
					if (!this.main.m_hand.IsInStreamlinedMode && this.main.m_hand.Input.TouchpadAxes.y <= 0.9f)
					{
						this.buttonpressed = false;
					}
					this.gun.m_triggerFloat = this.main.m_hand.Input.TriggerFloat;
				}
				if (this.grip.m_isHeld)
				{
					// With the grip hand's trigger above 0.75, `griprot` folds to 90 degrees and
					// `handrot` follows the hand's world rotation every frame. Otherwise the fold
					// returns to 0, and BY or touchpad-up resets `handrot`.
					if (this.grip.m_hand.Input.TriggerFloat > 0.75f)
					{
						this.griprot.transform.localEulerAngles = new Vector3(90f, 0, 0);
						this.handrot.transform.rotation = this.grip.m_hand.gameObject.transform.rotation;
					}
					else if (this.grip.m_hand.Input.TriggerFloat <= 0.75f)
					{
						if (this.grip.m_hand.Input.BYButtonPressed && this.grip.m_hand.IsInStreamlinedMode == true)
						{
							this.handrot.transform.localEulerAngles = new Vector3(0, 0, 0);
						}
						if (this.grip.m_hand.Input.TouchpadAxes.y >= 0.9f && !this.grip.m_hand.IsInStreamlinedMode)
						{
							this.handrot.transform.localEulerAngles = new Vector3(0, 0, 0);
						}
						this.griprot.transform.localEulerAngles = new Vector3(0, 0, 0);
					}
				}
				else if (!this.grip.m_isHeld)
				{
					this.griprot.transform.localEulerAngles = new Vector3(0, 0, 0);
				}
			}
			else if (!this.main.IsHeld)
			{
				// When `main` is not held, the trigger, post and grip visuals return to rest.
				this.trigger.transform.localEulerAngles = new Vector3(0, 0, 0);
				this.triggerpost.transform.localPosition = new Vector3(0, 0, 0);
				this.griprot.transform.localEulerAngles = new Vector3(0, 0, 0);
			}
		}

		/// <summary>
		/// Applies the shortest rotation that turns `tr_self`'s `directionAxis` toward `lookPos`.
		/// It then keeps only local yaw, so the part swings flat around its local y axis.
		/// </summary>
		private void AxisLookAt(Transform tr_self, Vector3 lookPos, Vector3 directionAxis)
		{
			Quaternion rotation = tr_self.rotation;
			Vector3 targetDir = lookPos - tr_self.position;
			Vector3 fromDir = tr_self.rotation * directionAxis;
			Vector3 axis = Vector3.Cross(fromDir, targetDir).normalized;
			float angle = Vector3.Angle(fromDir, targetDir);
			tr_self.rotation = Quaternion.AngleAxis(angle, axis) * rotation;
			tr_self.localEulerAngles = new Vector3(0f, tr_self.localEulerAngles.y, 0f);
		}

		private void OnDestroy()
		{
			GM.CurrentSceneSettings.ShotFiredEvent -= this.OnShotFired;
		}
		public bool triggerreset = true;

		public float duration = 1.5f;

		private float elapsedTime = 0.0f;

		public bool buttonpressed = false;

		public Handgun gun;

        public FVRFireArm main;

        public FVRAlternateGrip grip;

        public GameObject griprot;

        public GameObject handrot;

        public GameObject frontrot;

        public GameObject frontrotgeo;

        public GameObject rottarget;

        public GameObject triggerpost;

        public AR15HandleSightFlipper powerknob;

        public GameObject fixpos;

        public Collider col;

        public GameObject trigger;

        public Camera cam;

		public AR15HandleSightRaiser zoompiece;

	}
}
