/*
 * Times how long the filter stays active on its interface. Once minutesleft whole minutes pass, it
 * detaches the filter, clears the mask flag and lets it fall under gravity.
 */
using FistVR;
using UnityEngine;

namespace PrineRen
{
    public class GasFilter : Suppressor
    {
        public SuppressorInterface INTERF;
        public Rigidbody RB;
        public float timerG = 0f;


        public bool isUsed = false;
        public float minutesleft = 5;

        void Start()
        {

        }
        void Update()
        {
            if (INTERF.isActiveAndEnabled)
            {
                if (!isUsed)
                {
                    timerG += Time.deltaTime;
                    // The cast applies to timerG before dividing, so 299.9 s gives 4 and, with
                    // minutesleft 5, detaching waits until 300 s.
                    var minutes = (int)timerG / 60;
                    if (minutes >= minutesleft)
                    {
                        this.DetachFromMount();
                        isUsed = true;
                    }
                    ToxicGasFramework.PlayerBlindness._isAMaskEquipped = true;
                }
                if (isUsed)
                {
                    this.DetachFromMount();
                    ToxicGasFramework.PlayerBlindness._isAMaskEquipped = false;
                    RB.isKinematic = false;
                    RB.useGravity = true;
                }

            }
        }
    }
}
