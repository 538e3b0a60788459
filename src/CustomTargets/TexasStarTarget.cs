/*
 * A plate on the Texas Star that collects projectile damage, leaves bullet holes and plays a hit
 * sound. Once its blunt damage reaches a threshold, its FixedJoint to the spinner is destroyed
 * and, a frame later, the plate is pushed along the shot. ResetTarget zeroes the damage, draws a
 * new threshold and clears the holes, and the rack reattaches the joint.
 */
using FistVR;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CustomTargets
{
    public class TexasStarTarget : MonoBehaviour, IFVRDamageable
    {
        public float HitSoundRefireDelay = 0.1f;

        public FVRPooledAudioType AudioPoolType = FVRPooledAudioType.Generic;

        public AudioEvent HitSounds;

        public int MaxHoles = 20;

        public GameObject[] BulletHolePrefabs;

        private int _holeIndex;

        private List<GameObject> m_currentHoles = new List<GameObject>();

        public float MinDamageRequired = 1f;

        public float MaxDamageRequired = 1f;

        private Rigidbody _rigidbody;

        /// <summary>
        /// Public so the rack can put a new joint here after this one is destroyed.
        /// </summary>
        public FixedJoint _fixedJoint;

        private bool m_hasRB;

        private float m_refireTick;

        private float _damageRequired;

        private float _damageReceived;

        private Vector3 _origPos;

        private Quaternion _origRot;

        public Rigidbody _origConnectedBody;

        public void Awake()
        {
            this._rigidbody = base.GetComponent<Rigidbody>();
            this._fixedJoint = base.GetComponent<FixedJoint>();
            if (this._rigidbody != null)
            {
                this.m_hasRB = true;
            }
            // This threshold holds until the first ResetTarget call draws one between
            // MinDamageRequired and MaxDamageRequired.
            this._damageRequired = 1f;
            this._origPos = base.transform.localPosition;
            this._origRot = base.transform.localRotation;
        }

        public void Update()
        {
            if (this.m_refireTick > 0f)
            {
                this.m_refireTick -= Time.deltaTime;
            }
        }

        private void PlayHitSound(float soundMultiplier)
        {
            if (this.m_refireTick <= 0f)
            {
                this.m_refireTick = this.HitSoundRefireDelay;
                float distance = Vector3.Distance(base.transform.position, GM.CurrentPlayerBody.Head.position);
                float delay = distance / 343f;
                SM.PlayCoreSoundDelayedOverrides(this.AudioPoolType, this.HitSounds, base.transform.position, this.HitSounds.VolumeRange * soundMultiplier, this.HitSounds.PitchRange, delay + 0.04f);
            }
        }

        public void Damage(Damage dam)
        {
            if (dam.Class != FistVR.Damage.DamageClass.Projectile)
            {
                return;
            }
            // Places the hole 2 to 8 mm out along the hit normal, off the plate surface.
            Vector3 position = dam.point + dam.hitNormal * UnityEngine.Random.Range(0.002f, 0.008f);
            if (this.BulletHolePrefabs.Length > 0)
            {
                // New holes are made while the count is at most MaxHoles, so the list tops out at
                // MaxHoles + 1 (21 for 20); after that the index is advanced before use, so
                // recycling starts at entry 1 and then cycles entries 0 to MaxHoles - 1.
                if (this.m_currentHoles.Count > this.MaxHoles)
                {
                    this._holeIndex++;
                    if (this._holeIndex >= this.MaxHoles)
                    {
                        this._holeIndex = 0;
                    }
                    this.m_currentHoles[this._holeIndex].transform.position = position;
                    this.m_currentHoles[this._holeIndex].transform.rotation = Quaternion.LookRotation(dam.hitNormal, UnityEngine.Random.onUnitSphere);
                }
                else
                {
                    GameObject hole = UnityEngine.Object.Instantiate<GameObject>(this.BulletHolePrefabs[UnityEngine.Random.Range(0, this.BulletHolePrefabs.Length)], position, Quaternion.LookRotation(dam.hitNormal, UnityEngine.Random.onUnitSphere));
                    hole.transform.SetParent(base.transform);
                    this.m_currentHoles.Add(hole);
                }
            }
            this.PlayHitSound(1f);
            this._damageReceived += dam.Dam_Blunt;
            // Damage adds up across hits, e.g. two hits of 0.6 blunt reach a threshold of 1 on the
            // second; the joint check keeps later hits from breaking it again until the rack gives
            // it a new joint.
            if (this._fixedJoint != null && this._damageReceived >= this._damageRequired)
            {
                UnityEngine.Object.Destroy(this._fixedJoint);
                StartCoroutine(ApplyForce(dam));
            }
        }

        public void ClearHoles()
        {
            for (int i = this.m_currentHoles.Count - 1; i >= 0; i--)
            {
                UnityEngine.Object.Destroy(this.m_currentHoles[i]);
            }
            this.m_currentHoles.Clear();
        }

        public void ResetTarget()
        {
            this._damageReceived = 0f;
            // Random.Range on floats includes both ends; with both limits at their default of 1
            // the threshold stays 1.
            this._damageRequired = UnityEngine.Random.Range(this.MinDamageRequired, this.MaxDamageRequired);
            this.ClearHoles();
        }
        IEnumerator ApplyForce(Damage dam)
        {
            // Destroy takes effect at the end of the frame, so waiting one frame lets the impulse
            // act on a plate the joint no longer holds.
            yield return null;
            if (this.m_hasRB)
            {
                // The impulse is a tenth of the blunt damage along the shot direction, applied at
                // the hit point so the plate also turns.
                this._rigidbody.AddForceAtPosition(dam.strikeDir * dam.Dam_Blunt * 0.1f, dam.point, ForceMode.Impulse);
            }
        }
    }
}
