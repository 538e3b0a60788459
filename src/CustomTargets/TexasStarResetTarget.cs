/*
 * A plate that, when hit by a projectile, plays its reset sound and puts its linked Texas Star
 * rack back to the start through ResetTarget; other damage classes are ignored.
 */
using System;
using System.Collections.Generic;
using FistVR;
using UnityEngine;

namespace CustomTargets
{
    public class TexasStarResetTarget : MonoBehaviour, IFVRDamageable
    {
        public float HitSoundRefireDelay = 0.1f;

        public FVRPooledAudioType AudioPoolType = FVRPooledAudioType.Generic;

        public AudioEvent ResetSound;

        public int MaxHoles = 20;

        public GameObject[] BulletHolePrefabs;

        public TexasStar texasStar;

        private int _holeIndex;

        private List<GameObject> m_currentHoles = new List<GameObject>();

        private float m_refireTick;

        public void Update()
        {
            // Counts the refire cooldown down each frame; PlayHitSound plays only once it has
            // reached zero or below.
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
                // Delays the sound by its travel time at 343 m/s plus 0.04 s: a plate 34.3 m from
                // the head sounds after 0.1 + 0.04 = 0.14 s.
                float delay = distance / 343f;
                SM.PlayCoreSoundDelayedOverrides(this.AudioPoolType, this.ResetSound, base.transform.position, this.ResetSound.VolumeRange * soundMultiplier, this.ResetSound.PitchRange, delay + 0.04f);
            }
        }

        public void Damage(Damage dam)
        {
            if (dam.Class != FistVR.Damage.DamageClass.Projectile)
            {
                return;
            }
            this.PlayHitSound(1f);
            this.texasStar.ResetTarget();
        }

        public void ClearHoles()
        {
            // Destroys the tracked holes from last to first, then empties the list.
            for (int i = this.m_currentHoles.Count - 1; i >= 0; i--)
            {
                UnityEngine.Object.Destroy(this.m_currentHoles[i]);
            }
            this.m_currentHoles.Clear();
        }
    }
}
