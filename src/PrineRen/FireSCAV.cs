/*
 * Plays a random clip from clips on some shots of one rifle, and keeps a sound object at the
 * player's head. Shots arrive through the scene's shot event, which is hooked in Awake and
 * unhooked in OnDestroy. While the folding stock is in a set pose, the fire selector is stepped
 * toward mode 0.
 */
using FistVR;
using System;
using System.Linq;
using UnityEngine;

namespace PrineRen
{
    public class FireSCAV : MonoBehaviour
    {
        public GameObject soundsource;
        public BoltActionRifle gun;
        public AudioSource SCAV;
        public AudioClip[] clips;
        public GameObject foldingStock;
        public int limit = 99;

        void OnShotFired(FVRFireArm firearm)
        {
            if (firearm == gun)
            {
                int rand = 0;
                rand = UnityEngine.Random.Range(0, 100);

                // limit sets the odds: a roll from 0 to 99 must reach it, so 99 gives 1 in 100;
                // each silent shot lowers it by one (98 gives 2 in 100) down to 0, where every
                // shot plays, and a play sets it back to 99.
                if (!SCAV.isPlaying && rand >= limit)
                {
                    SCAV.clip = clips[UnityEngine.Random.Range(0, clips.Length)];
                    SCAV.Play();
                    limit = 99;
                }
                if (!SCAV.isPlaying && rand < limit)
                {
                    limit--;
                }
           }
        }

        void Awake()
        {
            GM.CurrentSceneSettings.ShotFiredEvent += OnShotFired;
        }

        void OnDestroy()
        {
            GM.CurrentSceneSettings.ShotFiredEvent -= OnShotFired;
        }
        public void FixedUpdate()
        {
            //unstuck sound from head to player
            if(GM.CurrentMovementManager != null)
            {
                soundsource.transform.position = GM.CurrentMovementManager.Head.position;
            }
            // localEulerAngles reads 0 to 360, so this holds only when each axis is between 0 and
            // 90; a small negative tilt reads near 360 and fails.
            if (foldingStock.transform.localEulerAngles.x <= 90)
            {
                if (foldingStock.transform.localEulerAngles.y <= 90)
                {
                    if (foldingStock.transform.localEulerAngles.z <= 90)
                    {
                        //change to ACTION ONLY
                        if (gun.m_fireSelectorMode != 0)
                        {
                            // Steps the selector once per physics step for as long as it is not at
                            // mode 0.
                            gun.ToggleFireSelector();
                        }
                    }
                }
            }
        }
    }
}
