/*
 * Each frame, shrinks a firearm according to how far its attached suppressor has been rotated.
 * While the suppressor sits on a mount with attachments, the firearm on the mount's parent gets
 * its captured original scale times 1 - 5*CatchRot/2160. Its size becomes Tiny when that factor
 * reaches zero or below. When the suppressor comes off, the captured scale and size are restored
 * and the capture resets for the next mount. Magazine and clip scales are captured under their own
 * flags, which clear when those parts are removed.
 */
using System;
using FistVR;
using UnityEngine;

namespace PrineRen
    
{
    public class Scale16muzzle : MonoBehaviour
    {
        private void Start()
        {
        }

        public FistVR.Suppressor muzzledevice;
        public GameObject muzzleinterface;
        public FVRFireArm firearm;
        public bool scaled = false;
        public bool magscaled = false;
        public bool clipscaled = false;
        public Vector3 scaleoriginal = (new Vector3());
        public Vector3 magscaleoriginal = (new Vector3());
        public Vector3 clipscaleoriginal = (new Vector3());
        public FVRPhysicalObject.FVRPhysicalObjectSize size;

        private void Update()
        {
            // The firearm is only assigned further down, so its scale and size are recorded on the
            // frame after it is found, before any shrinking runs.
            if (firearm != null && scaled == false)
            {
                this.scaleoriginal = this.firearm.gameObject.transform.localScale;
                
                scaled = true;
                this.size = this.firearm.Size;
            }
            if (firearm != null && magscaled == false && firearm.Magazine != null)
            {
                this.magscaleoriginal = this.firearm.Magazine.gameObject.transform.localScale;
                
                magscaled = true;
            }
            if (firearm != null && clipscaled == false && firearm.Clip != null)
            {
                this.clipscaleoriginal = this.firearm.Clip.gameObject.transform.localScale;
                
                clipscaled = true;
            }


            if (muzzledevice.curMount != null && muzzledevice.curMount.AttachmentsList.Count > 0)
            {
                firearm = muzzledevice.curMount.Parent.GetComponent<FVRFireArm>();
                // Nothing is scaled until the originals of a firearm have been captured.
                if (firearm == null || scaled == false)
                {
                    return;
                }
                // Clearing these flags lets a newly inserted magazine or clip have its scale
                // captured again at the top of Update.
                if (firearm.Magazine == null)
                {
                    magscaled = false;
                }
                if (firearm.Clip == null)
                {
                    clipscaled = false;
                }
                // For example, CatchRot 180 gives 1 - 2.5/6 ≈ 0.583, and the factor reaches 0 at
                // CatchRot 432, where the size turns Tiny.
                if(1f-(5f * (muzzledevice.CatchRot / 360f))/6f <= 0f)
                {
                    firearm.Size = FVRPhysicalObject.FVRPhysicalObjectSize.Tiny;
                }
                // Above zero the captured size is put back, so turning the device back undoes
                // Tiny.
                if (1f-(5f * (muzzledevice.CatchRot / 360f))/6f > 0f)
                {
                    firearm.Size = size;
                }
                // Scaling always starts from the captured original rather than the current scale,
                // so repeated frames do not compound the shrink.
                this.firearm.gameObject.transform.localScale = scaleoriginal * (1f - (5f * (muzzledevice.CatchRot / 360f))/6f);
            }
            // Off its mount, the device gives the firearm back its original scale and size, and
            // the next mount captures its originals afresh.
            if (muzzledevice.curMount == null || muzzledevice.curMount.AttachmentsList.Count < 1)
            {
                if (firearm != null)
                {
                    this.firearm.gameObject.transform.localScale = scaleoriginal;
                    firearm.Size = size;
                }
                // Dropping the reference makes the restore run only on the first frame after
                // removal.
                firearm = null;
                
                scaled = false;
            }


        }
    }
}
