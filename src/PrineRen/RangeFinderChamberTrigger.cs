/*
 * Lets a held rangefinder measure distance with a ray cast from the aperture while a button or the
 * lower touchpad is held, and show whole units on rangedisplay. When the input is let go, the
 * stored range is written as MaxRange on the chambered round's projectile prefab. FixedUpdate
 * polls the hand every physics step. The ranging flag marks an active press, so the start sound
 * plays once and the release branch runs once. Streamlined hands use the AX button, and other
 * hands use the touchpad y axis.
 */
using FistVR;
using UnityEngine;
using UnityEngine.UI;

namespace PrineRen
{
	public class RangeFinderChamberTrigger : MonoBehaviour
	{
		private void Start()
		{
			// Start sets the out-of-range default of range 1000 with "999" shown, the same values
			// that a miss or a hit at 1000 or more produces.
			range = 1000f;
			rangedisplay.text = "999";
		}

		private void FixedUpdate()
		{
			if (grip.IsHeld)
			{
				if (grip.m_hand.IsInStreamlinedMode)
				{
					if (grip.m_hand.Input.AXButtonPressed)
					{
						if (!ranging)
						{
							SM.PlayCoreSound(FVRPooledAudioType.GenericClose, bip, base.transform.position);
							ranging = true;
						}
						Ray ray = new Ray(aperture.position, aperture.forward);
						RaycastHit raycastHit;
						// Hits are looked for within 1500 units on the layers in lm, and a hit at
						// 1000 or beyond is shown as 999 with range capped at 1000.
						if (Physics.Raycast(ray, out raycastHit, 1500f, lm))
						{
							if (raycastHit.distance >= 1000f)
							{
								rangedisplay.text = "999";
								range = 1000f;
								return;
							}
							if (raycastHit.distance < 1000f)
							{
								rangedisplay.text = ((int)raycastHit.distance).ToString();
								// Example: a hit at 312.7 shows "312", because the int cast
								// truncates, and stores range 313.2, half a unit past the hit.
								range = raycastHit.distance + 0.5f;
								return;
							}
						}
						else if (!Physics.Raycast(ray, out raycastHit))
						{
							// The masked ray missed, so a second ray is cast with no mask and no
							// length limit. Only when that also misses is the display reset, so a
							// hit on another layer leaves the previous reading.
							rangedisplay.text = "999";
							range = 1000f;
							return;
						}
					}
					else if (!grip.m_hand.Input.BYButtonPressed && ranging)
					{
						// Release counts when AX is up, BY is not pressed and ranging was set.
						// Clearing ranging first makes this branch run once per press.
						ranging = false;
						// The range is applied only to a loaded, unfired round; otherwise only the
						// end sound plays.
						if (chamber.IsFull && !chamber.IsSpent)
						{
							chamber.m_round.BallisticProjectilePrefab.GetComponent<BallisticProjectile>().MaxRange = range;
						}
						SM.PlayCoreSound(FVRPooledAudioType.GenericClose, bip2, base.transform.position);
						return;
					}
				}
				else if (!grip.m_hand.IsInStreamlinedMode)
				{
					if (grip.m_hand.Input.TouchpadAxes.y <= -0.75f)
					{
						if (!ranging)
						{
							SM.PlayCoreSound(FVRPooledAudioType.GenericClose, bip, base.transform.position);
							ranging = true;
						}
						Ray ray = new Ray(aperture.position, aperture.forward);
						RaycastHit raycastHit;
						if (Physics.Raycast(ray, out raycastHit, 1500f, lm))
						{
							if (raycastHit.distance >= 1000f)
							{
								rangedisplay.text = "999";
								range = 1000f;
								return;
							}
							if (raycastHit.distance < 1000f)
							{
								rangedisplay.text = ((int)raycastHit.distance).ToString();
								range = raycastHit.distance + 0.5f;
								return;
							}
						}
						else if (!Physics.Raycast(ray, out raycastHit))
						{
							rangedisplay.text = "999";
							range = 1000f;
							return;
						}
					}
					else if (grip.m_hand.Input.TouchpadAxes.y < 0.75f && ranging)
					{
						// On touchpad hands, release needs y above -0.75 and below 0.75. Pushing
						// to 0.75 or more keeps ranging set without updating the reading.
						ranging = false;
						if (chamber.IsFull && !chamber.IsSpent)
						{
							chamber.m_round.BallisticProjectilePrefab.GetComponent<BallisticProjectile>().MaxRange = range;
						}
						SM.PlayCoreSound(FVRPooledAudioType.GenericClose, bip2, base.transform.position);
					}
				}
			}
		}

		public Text rangedisplay;

		public LayerMask lm;

		public FVRInteractiveObject grip;

		public FVRFireArmChamber chamber;

		public float range;

		public AudioEvent bip;

		public AudioEvent bip2;

		public Transform aperture;

		public bool ranging = false;
	}
}
