/*
 * Reacts to anything placed on the listed mounts by detaching it and swapping akzenit and
 * stockzenit out for akfactory and stockfactory with a sound. It swaps them back after cd seconds.
 */
using FistVR;
using H3VRUtils.Flags;
using UnityEngine;
using UnityEngine.Events;

namespace PrineRen
{
    public class Nyet : MonoBehaviour
    {
        public GameObject akzenit;
        public GameObject akfactory;
        public GameObject stockzenit;
        public GameObject stockfactory;
        public FVRFireArmAttachmentMount[] mounts;



        public bool attached = false;
        public float cd = 3f;
        public bool isNyet = false;

        public AudioEvent nyet;

        public GameObject sensor;

        void FixedUpdate()
        {
            for (int i = 0; i < mounts.Length; i++)
            {
                if (mounts[i].HasAttachmentsOnIt())
                {
                    // Only the first attachment on a mount is removed per step; any others go on
                    // later steps.
                    mounts[i].AttachmentsList[0].DetachFromMount();
                    attached = true;
                }
            }

            if (attached)
            {
                if (!isNyet)
                {
                    akzenit.SetActive(false);
                    akfactory.SetActive(true);
                    stockzenit.SetActive(false);
                    stockfactory.SetActive(true);
                    SM.PlayCoreSound(FVRPooledAudioType.GunShot, nyet, transform.position);
                    isNyet = true;

                }



            }
            if (isNyet)
            {
                // Time.deltaTime inside FixedUpdate is the fixed step, so 3 seconds at 0.02 s is
                // 150 steps. Attachments added during the countdown are still removed, but
                // attached is cleared at the end, so they trigger no second swap.
                cd = cd - Time.deltaTime;
                if (cd <= 0)
                {
                    isNyet = false;
                    akzenit.SetActive(true);
                    akfactory.SetActive(false);
                    stockfactory.SetActive(false);
                    stockzenit.SetActive(true);
                    cd = 3f;
                    attached = false;
                }
            }
        }
    }
}
