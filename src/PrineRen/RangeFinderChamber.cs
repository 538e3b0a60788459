/*
 * Turns a held grip's trigger into a rangefinder. While the trigger is at least half pulled, it
 * casts a ray from the aperture and shows the distance. On release, it writes the range into the
 * chambered round's projectile prefab as its MaxRange.
 */
using FistVR;
using UnityEngine;
using UnityEngine.UI;

namespace PrineRen
{
    public class RangeFinderChamber : MonoBehaviour
    {
        public Text rangedisplay;
        public LayerMask lm;
        public FVRInteractiveObject grip;
        public FVRFireArmChamber chamber;
        public float range = 0f;
        public AudioEvent bip;
        public AudioEvent bip2;
        public Transform aperture;

        public bool ranging = false;

        void Start()
        {
            range = 1000f;
            rangedisplay.text = "999";
        }

        void FixedUpdate()
        {
            if (grip.IsHeld)
            {
                if (grip.m_hand.Input.TriggerFloat >= 0.5f)
                {
                    if (!ranging)
                    {
                        SM.PlayCoreSound(FVRPooledAudioType.Generic, bip, this.transform.position);
                        ranging = true;
                    }
                    Ray r = new Ray(aperture.position, aperture.forward);
                    RaycastHit hit;
                    // Hits at 1000 or more, up to the 1500 cap, show 999. Closer hits show the
                    // truncated distance and store one unit more, so 412.7 shows 412 and stores
                    // 413.7.
                    if (Physics.Raycast(r, out hit, 1500f, lm))
                    {
                        if (hit.distance >= 1000)
                        {
                            rangedisplay.text = "999";
                            range = 1000f;
                        }
                        else if (hit.distance < 1000)
                        {
                            rangedisplay.text = ((int)hit.distance).ToString();
                            range = hit.distance + 1f;
                        }
                    }
                    else if (!Physics.Raycast(r, out hit))
                    {
                        rangedisplay.text = "999";
                        range = 1000f;
                    }

                }
                else if (grip.m_hand.Input.TriggerFloat < 0.5f)
                {
                    if (ranging)
                    {
                        ranging = false;
                        if (chamber.IsFull && !chamber.IsSpent)
                        {
                            // This writes to the prefab the round refers to, not to a fired
                            // projectile, and only when the chamber holds an unfired round.
                            chamber.m_round.BallisticProjectilePrefab.GetComponent<BallisticProjectile>().MaxRange = range;
                        }
                        SM.PlayCoreSound(FVRPooledAudioType.Generic, bip2, this.transform.position);
                    }
                }
            }
        }
    }
}
