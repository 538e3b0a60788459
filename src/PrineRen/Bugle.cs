/*
 * Turns a held object into a two-stage breathe-and-blow action. With the player's head within 0.25
 * units of mouthpos, holding the trigger at 0.8 or more plays the intake sound, and when that
 * sound ends the object becomes ready. Releasing the trigger while ready grants four timed
 * power-ups to the player body. Moving the head away, or letting go of the object, stops both
 * sounds and resets the state. The ready branch at the top acts on the state left by the previous
 * physics step.
 */
using FistVR;
using UnityEngine;

namespace PrineRen
{
    public class Bugle : MonoBehaviour
    {
        public FVRPhysicalObject mainobj;

        public AudioSource intake;

        public AudioSource bugle;

        public GameObject mouthpos;

        /// <summary>
        /// Set once the intake sound has ended with the trigger held; while it is set, intake is
        /// stopped and the bugle object is active.
        /// </summary>
        public bool ready = false;

        /// <summary>
        /// True once intake has started for this blow, so Play is not called again on every step.
        /// </summary>
        public bool intaking = false;

        private void FixedUpdate()
        {
            if (ready)
            {
                if (intake.isPlaying)
                {
                    intake.Stop();
                }
                bugle.gameObject.SetActive(true);
            }
            else
            {
                if (!ready)
                {
                    bugle.gameObject.SetActive(false);
                }
            }
            // Distance from the current player head to mouthpos, in world units.
            if (Vector3.Distance(GM.CurrentMovementManager.Head.gameObject.transform.position, mouthpos.transform.position) > 0.25f)
            {
                intake.gameObject.SetActive(false);
                if (bugle.isPlaying)
                {
                    bugle.Stop();
                }
                if (intake.isPlaying)
                {
                    intake.Stop();
                }
                intaking = false;
                ready = false;
            }
            else
            {
                if (Vector3.Distance(GM.CurrentMovementManager.Head.gameObject.transform.position, mouthpos.transform.position) <= 0.25f)
                {
                    if (mainobj.m_isHeld)
                    {
                        intake.gameObject.SetActive(true);
                        if (mainobj.m_hand.Input.TriggerFloat >= 0.8f)
                        {
                            if (!intaking)
                            {
                                intake.Play();
                                intaking = true;
                            }
                            if (intaking)
                            {
                                // The intake sound finishing, not the trigger alone, is what arms
                                // the blow.
                                if (!intake.isPlaying)
                                {
                                    ready = true;
                                }
                            }
                        }
                        else
                        {
                            if (mainobj.m_hand.Input.TriggerFloat < 0.8f)
                            {
                                if (intake.isPlaying)
                                {
                                    intake.Stop();
                                }
                                // Power-ups are granted only on a release step where ready is set
                                // and the bugle source is not playing; ready is then cleared, so
                                // one blow grants them once.
                                if (!bugle.isPlaying && ready)
                                {
                                    intaking = false;
                                    GM.CurrentPlayerBody.ActivatePower(PowerupType.MuscleMeat, PowerUpIntensity.Medium, PowerUpDuration.Short, false, false, -1f);
                                    GM.CurrentPlayerBody.ActivatePower(PowerupType.Invincibility, PowerUpIntensity.Medium, PowerUpDuration.VeryShort, false, false, -1f);
                                    GM.CurrentPlayerBody.ActivatePower(PowerupType.QuadDamage, PowerUpIntensity.High, PowerUpDuration.Full, false, false, -1f);
                                    GM.CurrentPlayerBody.ActivatePower(PowerupType.Regen, PowerUpIntensity.Low, PowerUpDuration.VeryShort, false, false, -1f);
                                    ready = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (!mainobj.m_isHeld)
                        {
                            intake.gameObject.SetActive(false);
                            intaking = false;
                            ready = false;
                            if (bugle.isPlaying)
                            {
                                bugle.Stop();
                            }
                            if (intake.isPlaying)
                            {
                                intake.Stop();
                            }
                        }
                    }
                }
            }
        }
    }
}
