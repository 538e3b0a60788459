/*
 * Lets the host rifle's trigger fire a mounted GP25 launcher. With the launcher's safety off, the
 * rifle's fire selector mode is remembered once and stepped to mode 0. With the safety on or the
 * launcher unmounted, the selector is stepped back to the remembered mode, one ToggleFireSelector
 * call per physics step, before stored is cleared.
 */
using FistVR;
using System;
using UnityEngine;

namespace PrineRen {
    public class OTSGLTrigger : MonoBehaviour {
        public GP25 GLitself;

        public AttachableFirearmPhysicalObject AFPO;
        [NonSerialized]
        public ClosedBoltWeapon gun;
        public int prefireselectermode;
        public bool stored = false;
        private void FixedUpdate() {
            if (AFPO.curMount != null) {
                if (!GLitself.m_safetyEngaged) {

                    if (AFPO.curMount.MyObject.gameObject.GetComponent<ClosedBoltWeapon>() != null) {
                        gun = AFPO.curMount.MyObject.gameObject.GetComponent<ClosedBoltWeapon>();
                        if (!stored) {
                            // stored keeps this from being overwritten while the selector is being
                            // stepped toward 0.
                            prefireselectermode = gun.m_fireSelectorMode;
                            stored = true;
                        }
                        if (gun.m_fireSelectorMode != 0) {
                            gun.ToggleFireSelector();
                        }

                    }

                    if (AFPO.curMount.MyObject.m_isHeld) {
                        if (gun != null) {
                            // Called on each physics step while the trigger is past the rifle's
                            // threshold; the chamber check limits it to a loaded launcher.
                            if (gun.m_hand.Input.TriggerFloat >= gun.TriggerFiringThreshold && GLitself.Chamber.IsFull) {
                                GLitself.Fire(true);

                            }
                        }
                        // The launcher's trigger graphic follows the host hand's trigger: with
                        // TriggerRange.y 0.01 and TriggerFloat 0.5, z becomes 0.005.
                        GLitself.Trigger.transform.localPosition = new Vector3(GLitself.Trigger.transform.localPosition.x, GLitself.Trigger.transform.localPosition.y, GLitself.TriggerRange.y * AFPO.curMount.MyObject.m_hand.Input.TriggerFloat);
                    }
                    else if (!AFPO.curMount.MyObject.m_isHeld) {
                        GLitself.Trigger.transform.localPosition = new Vector3(GLitself.Trigger.transform.localPosition.x, GLitself.Trigger.transform.localPosition.y, 0);
                    }
                }
                else if (GLitself.m_safetyEngaged) {
                    if (AFPO.curMount.MyObject.gameObject.GetComponent<ClosedBoltWeapon>() != null) {
                        gun = AFPO.curMount.MyObject.gameObject.GetComponent<ClosedBoltWeapon>();
                        if (stored && gun != null) {
                            // Restoring can take several steps, since each toggle advances the
                            // selector once; stored clears only when the modes match.
                            if (gun.m_fireSelectorMode != prefireselectermode) {
                                gun.ToggleFireSelector();
                            }

                            else if (gun.m_fireSelectorMode == prefireselectermode) {
                                stored = false;

                            }
                        }


                    }
                }
            }
            else if (AFPO.curMount == null) {
                GLitself.Trigger.transform.localPosition = new Vector3(GLitself.Trigger.transform.localPosition.x, GLitself.Trigger.transform.localPosition.y, 0);
                if (stored && gun != null) {
                    if (gun.m_fireSelectorMode != prefireselectermode) {
                        gun.ToggleFireSelector();
                    }
                    else if (gun.m_fireSelectorMode == prefireselectermode) {
                        // gun is dropped only after restoring, so the unmounted branch can keep
                        // toggling the former host.
                        gun = null;
                        stored = false;
                    }
                }
            }
        }
    }
}
