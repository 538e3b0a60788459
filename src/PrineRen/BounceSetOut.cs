/*
 * Makes a handgun discharge on its own at random. It fires on a countdown timer, with a
 * one-in-eleven chance when the slide is grabbed, the gun is grabbed or a magazine appears, and on
 * hard enough collisions. Every one of these requires the slide to be forward before Fire is
 * called.
 */
using FistVR;
using System;
using UnityEngine;

namespace PrineRen {
    public class BounceSetOut : MonoBehaviour {
        public Transform muzzlepos;
        public Rigidbody rig;
        public float ColThresh = 0.5f;
        public Handgun gun;
        public FVRFireArmChamber chamber;
        public float cd = 0;
        public bool grabbing = false;
        public bool mag = false;
        public bool holding = false;
        void Start() {
            // Integer Range excludes the upper bound, so the countdown is 500 to 9999 physics
            // steps.
            cd = UnityEngine.Random.Range(500, 10000);
        }

        void FixedUpdate() {
            cd--;
            // If the slide is back when cd runs out, cd keeps going negative and the gun fires on
            // the first step the slide is forward again.
            if (cd <= 0 && gun.Slide.CurPos == HandgunSlide.SlidePos.Forward) {
                gun.Fire();
                cd = UnityEngine.Random.Range(500, 10000);
            }
            if (gun.Slide.m_isHeld && grabbing == false && gun.Slide.CurPos == HandgunSlide.SlidePos.Forward) {
                float a = 0;
                // Yields 0 to 10, so only 10 passes the check: one chance in eleven per new grab.
                a = UnityEngine.Random.Range(0, 11);
                if (a > 9) {
                    gun.Fire();
                }
                grabbing = true;
            }
            if (!gun.Slide.m_isHeld) {
                grabbing = false;
            }
            if (gun.m_isHeld && holding == false && gun.Slide.CurPos == HandgunSlide.SlidePos.Forward) {
                float b = 0;
                b = UnityEngine.Random.Range(0, 11);
                if (b > 9) {
                    gun.Fire();
                }
                holding = true;
            }
            if (!gun.m_isHeld) {
                holding = false;
            }
            if (gun.Magazine != null && mag == false && gun.Slide.CurPos == HandgunSlide.SlidePos.Forward) {
                float c = 0;
                c = UnityEngine.Random.Range(0, 11);
                if (c > 9) {
                    gun.Fire();
                }
                mag = true;
            }
            if (gun.Magazine == null) {
                mag = false;
            }
        }
        public void OnCollisionEnter(Collision col) {
            ColThresh = UnityEngine.Random.Range(0.5f, 2.5f);
            if (col.relativeVelocity.magnitude > ColThresh && gun.Slide.CurPos == HandgunSlide.SlidePos.Forward) {
                gun.Fire();
                rig.AddExplosionForce(5f, muzzlepos.transform.position, 1);
                ColThresh = UnityEngine.Random.Range(0.5f, 2.5f);
            }
        }
    }
}
