/*
 * Animates a forward assist that the player slaps with an open hand and, on a firearm, uses the
 * slap to clear a randomly induced bolt malfunction. Slamed latches a detected slap, and the
 * assist geometry is then smooth-damped forward to forwardValue. Reaching 90% of that travel
 * applies the slap's effects and releases the latch, so the geometry eases back to zero. Without a
 * gun both tracked hands can slap; with a gun only the hand opposite the one holding it counts,
 * and only while the gun is held.
 */
using FistVR;
using System;
using UnityEngine;

namespace PrineRen {
    public class Forwardassistslap : MonoBehaviour {
        public bool haveGun = true;
        public ClosedBoltWeapon gun;
        Vector3 velLinearWorld;
        Vector3 velLinearWorldL;
        Vector3 velLinearWorldR;
        public Transform slapDir;
        public GameObject assistGeo;
        public float forwardValue;
        /// <summary>
        /// Velocity state shared by both SmoothDamp calls, so the assist carries its speed across
        /// the switch between pushing and returning.
        /// </summary>
        float forref;
        public float slapRange = 0.1f;
        bool Slamed = false;

        public AudioEvent slap;
        public float speedrequired = 1f;
        public GameObject boltgeo;
        public float boltmoveamount;
        public float boltmalpoint;
        public float Speed_Forward;
        public bool haveboltgeo = false;
        public bool havemalfunction = false;
        public bool isStuck = false;

        void FixedUpdate() {

            if (!haveGun) {
                // Hands 0 and 1 are checked the same way; Slamed stops the second hand from
                // retriggering until the current slap completes.
                velLinearWorldL = GM.CurrentMovementManager.Hands[0].Input.VelLinearWorld;
                velLinearWorldR = GM.CurrentMovementManager.Hands[1].Input.VelLinearWorld;
                // A slap needs the palm within slapRange of slapDir, motion within 50 degrees of
                // slapDir.forward, and speed above speedrequired.
                if (!Slamed && (Vector3.Distance(GM.CurrentMovementManager.Hands[0].PalmTransform.position, slapDir.position) < slapRange)
                 && (Vector3.Angle(velLinearWorldL, slapDir.forward) < 50) && velLinearWorldL.magnitude > speedrequired) {
                    SM.PlayCoreSound(FVRPooledAudioType.NPCVoice, slap, assistGeo.transform.position);

                    Slamed = true;
                }
                if (!Slamed && (Vector3.Distance(GM.CurrentMovementManager.Hands[1].PalmTransform.position, slapDir.position) < slapRange)
                 && (Vector3.Angle(velLinearWorldR, slapDir.forward) < 50) && velLinearWorldR.magnitude > speedrequired) {
                    SM.PlayCoreSound(FVRPooledAudioType.NPCVoice, slap, assistGeo.transform.position);

                    Slamed = true;
                }
            }
            if (haveGun) {
                if (gun.m_hand != null) {
                    // OtherHand is the hand not holding the gun, so the grip hand cannot trigger
                    // the assist.
                    velLinearWorld = gun.m_hand.OtherHand.Input.VelLinearWorld;
                    if (!Slamed && (Vector3.Distance(gun.m_hand.OtherHand.PalmTransform.position, slapDir.position) < slapRange)
                     && (Vector3.Angle(velLinearWorld, slapDir.forward) < 50) && velLinearWorld.magnitude > speedrequired) {
                        SM.PlayCoreSound(FVRPooledAudioType.NPCVoice, slap, assistGeo.transform.position);

                        Slamed = true;
                    }
                }
                if (gun.Bolt.CurPos == ClosedBolt.BoltPos.Rear) {
                    // Integer Range gives 0 to 99, so only 99 passes: one chance in a hundred per
                    // physics step while the bolt is at the rear and havemalfunction is set.
                    float a = UnityEngine.Random.Range(0, 100);
                    if (a > 98 && havemalfunction) {
                        isStuck = true;
                    }
                }
                if (isStuck) {
                    // While stuck, the bolt is pinned at boltmalpoint on z: the first step at or
                    // past it snaps z there and zeroes Speed_Forward, and the inner check stops
                    // the snap repeating once speed is zero. Before reaching that point the bolt
                    // keeps its normal speed.
                    if (gun.Bolt.gameObject.transform.localPosition.z >= boltmalpoint) {
                        if (gun.Bolt.Speed_Forward != 0) {
                            gun.Bolt.gameObject.transform.localPosition = new Vector3(
                            gun.Bolt.gameObject.transform.localPosition.x,
                            gun.Bolt.gameObject.transform.localPosition.y,
                            boltmalpoint);
                            gun.Bolt.Speed_Forward = 0;
                        }
                    }
                    else if (gun.Bolt.gameObject.transform.localPosition.z < boltmalpoint) {
                        gun.Bolt.Speed_Forward = Speed_Forward;
                    }
                }

            }

            // Pushing uses a 0.05 s smooth time and returning uses 0.1 s, so the press is quicker
            // than the return.
            if (Slamed) {
                assistGeo.transform.localPosition = new Vector3(
                    0f,
                    0f,
                    Mathf.SmoothDamp(
                        assistGeo.transform.localPosition.z,
                        forwardValue,
                        ref forref,
                        0.05f
                        )
                    );
            }
            else if (!Slamed) {
                assistGeo.transform.localPosition = new Vector3(
                    0f,
                    0f,
                    Mathf.SmoothDamp(
                        assistGeo.transform.localPosition.z,
                        0f,
                        ref forref,
                        0.1f
                        )
                    );

            }
            // Reaching 90% of travel during a slap counts as a full press, so forwardValue 0.02
            // triggers at 0.018. Clearing Slamed afterwards lets the assist return.
            if (Slamed && assistGeo.transform.localPosition.z >= forwardValue * 0.9f) {
                if (isStuck) {
                    isStuck = false;
                    if (haveGun) {
                        gun.Bolt.Speed_Forward = Speed_Forward;

                    }

                }
                if (haveboltgeo) {

                    // The bolt graphic steps forward by boltmoveamount per completed slap, and is
                    // set to 0 once at or past it. For example, starting at -0.005 with a step of
                    // 0.004, it goes to -0.001, then 0.003, and the next slap sets it to 0.
                    if (boltgeo.gameObject.transform.localPosition.z < 0) {
                        boltgeo.gameObject.transform.localPosition = new Vector3(
                    boltgeo.gameObject.transform.localPosition.x,
                    boltgeo.gameObject.transform.localPosition.y,
                    boltgeo.gameObject.transform.localPosition.z + boltmoveamount);
                    }
                    else if (boltgeo.gameObject.transform.localPosition.z >= 0) {
                        boltgeo.gameObject.transform.localPosition = new Vector3(
                    boltgeo.gameObject.transform.localPosition.x,
                    boltgeo.gameObject.transform.localPosition.y,
                    0);
                    }
                }
                Slamed = false;
            }

        }
    }
}
