/*
 * Moves a rail attachment along its mount like a small train. On mounting, the attachment and its
 * rear and fore markers are reparented to the mount. Each frame the markers are snapped to their
 * holders, and the X angle of a tilt object pushes the attachment along local Z. If a marker
 * passes the mount's rear or front point, the attachment is pushed back to that end with a single
 * click. Between the ends, the tilt drives the smoke, engine sound and an animator float. Off the
 * mount everything is reset and silenced, and pitch is clamped to 0–1 at the end of each frame.
 */
using UnityEngine;
using FistVR;

namespace PrineRen
{
    public class PicRailTrain : MonoBehaviour
    {
        public bool amOnRail = false;
        public FistVR.FVRFireArmAttachment thisAttachment;
        public FistVR.AudioEvent click;
        public bool clicked = false;
        public GameObject levelbubblething;
        public GameObject rear;
        public GameObject fore;
        public GameObject rearholder;
        public GameObject foreholder;
        public AudioSource running;
        public ParticleSystem smoke;
        public Animator ani;

        void Start()
        {
        }

        void Update()
        {
            // amOnRail makes the reparenting happen once per change of mount state, not every
            // frame.
            if (thisAttachment.curMount != null)
            {
                if (amOnRail == false)
                {
                    thisAttachment.gameObject.transform.SetParent(thisAttachment.curMount.gameObject.transform);
                    // With the markers under the mount, their local Z shares a parent with the
                    // attachment, so the end checks below can compare and shift them directly.
                    rear.transform.SetParent(thisAttachment.curMount.gameObject.transform);
                    fore.transform.SetParent(thisAttachment.curMount.gameObject.transform);
                    amOnRail = true;
                }
            }
            else if (thisAttachment.curMount == null)
            {
                if (amOnRail)
                {
                    thisAttachment.gameObject.transform.SetParent(null);
                    rear.transform.SetParent(rearholder.transform);
                    fore.transform.SetParent(foreholder.transform);
                    amOnRail = false;
                }
            }
            if (amOnRail)
            {
                // Copying the holder pose in world space keeps the markers on their holders while
                // their local values stay in the mount's frame.
                rear.transform.position = rearholder.transform.position;
                rear.transform.eulerAngles = rearholder.transform.eulerAngles;
                fore.transform.position = foreholder.transform.position;
                fore.transform.eulerAngles = foreholder.transform.eulerAngles;
                // There is a dead band of 42.5–47.5 degrees around 45. Example: at 55 degrees with
                // deltaTime 0.02 the attachment moves 0.010 × 0.02 × 10 = 0.002 forward; at 35 it
                // moves the same amount back.
                if ((levelbubblething.transform.localEulerAngles.x < 42.5f) || (levelbubblething.transform.localEulerAngles.x > 47.5f))
                {
                    // X and Y are zeroed, so the attachment stays centred on the mount's axis.
                    thisAttachment.gameObject.transform.localPosition = new Vector3(0f, 0f, thisAttachment.gameObject.transform.localPosition.z + 0.010f * (Time.deltaTime * (levelbubblething.transform.localEulerAngles.x - 45.0f)));
                }
                // Both markers short of their end points means the attachment has run off the
                // rear.
                if (rear.transform.localPosition.z < thisAttachment.curMount.Point_Rear.localPosition.z && fore.transform.localPosition.z < thisAttachment.curMount.Point_Front.localPosition.z)
                {
                    // clicked limits the sound to one play per contact; it clears only once the
                    // attachment is back between the ends.
                    if (!clicked)
                    {
                        FistVR.SM.PlayCoreSound(FistVR.FVRPooledAudioType.UIChirp, click, thisAttachment.gameObject.transform.position);
                        clicked = true;
                    }
                    // Shifts the attachment so its rear marker sits on Point_Rear. Example:
                    // attachment 0.10, rear marker -0.05, Point_Rear -0.02 gives -0.02 + 0.15 =
                    // 0.13.
                    thisAttachment.gameObject.transform.localPosition = new Vector3(0f, 0f, thisAttachment.curMount.Point_Rear.localPosition.z + (thisAttachment.gameObject.transform.localPosition.z - rear.transform.localPosition.z));
                }
                else if (fore.transform.localPosition.z > thisAttachment.curMount.Point_Front.localPosition.z && rear.transform.localPosition.z > thisAttachment.curMount.Point_Rear.localPosition.z)
                {
                    if (!clicked)
                    {
                        FistVR.SM.PlayCoreSound(FistVR.FVRPooledAudioType.UIChirp, click, thisAttachment.gameObject.transform.position);
                        clicked = true;
                    }
                    thisAttachment.gameObject.transform.localPosition = new Vector3(0f, 0f, thisAttachment.curMount.Point_Front.localPosition.z + (thisAttachment.gameObject.transform.localPosition.z - fore.transform.localPosition.z));
                }
                else if (rear.transform.localPosition.z > thisAttachment.curMount.Point_Rear.localPosition.z && fore.transform.localPosition.z < thisAttachment.curMount.Point_Front.localPosition.z)
                {
                    clicked = false;
                    if (levelbubblething.transform.localEulerAngles.x < 42.5)
                    {
                        smoke.Play();
                        // Sound grows with distance from 45 degrees. At 35 degrees pitch is 0.110
                        // × 10 = 1.1, clamped to 1 below, and volume is 0.22.
                        running.pitch = 0.110f * (45.0f - levelbubblething.transform.localEulerAngles.x);
                        running.volume = 0.022f * (45.0f - levelbubblething.transform.localEulerAngles.x);
                        if (ani != null)
                        {
                            // Runn takes the signed offset, so it is negative on this side and
                            // positive past 47.5.
                            ani.SetFloat("Runn", 0.220f * (levelbubblething.transform.localEulerAngles.x - 45.0f));
                        }
                    }
                    else if (levelbubblething.transform.localEulerAngles.x > 47.5)
                    {
                        smoke.Play();
                        running.pitch = 0.110f * (levelbubblething.transform.localEulerAngles.x - 45.0f);
                        running.volume = 0.022f * (levelbubblething.transform.localEulerAngles.x - 45.0f);
                        if (ani != null)
                        {
                            ani.SetFloat("Runn", 0.220f * (levelbubblething.transform.localEulerAngles.x - 45.0f));
                        }
                    }
                    else if (levelbubblething.transform.localEulerAngles.x > 42.5 && levelbubblething.transform.localEulerAngles.x < 47.5)
                    {
                        smoke.Stop();
                        running.pitch = 0f;
                        running.volume = 0f;
                        if (ani != null)
                        {
                            ani.SetFloat("Runn", 0f);
                        }
                    }
                }
                else if (rear.transform.localPosition.z < thisAttachment.curMount.Point_Rear.localPosition.z && fore.transform.localPosition.z > thisAttachment.curMount.Point_Front.localPosition.z)
                {
                    smoke.Stop();
                    running.pitch = 0f;
                    running.volume = 0f;
                    if (ani != null)
                    {
                        ani.SetFloat("Runn", 0f);
                    }
                }
            }
            else if (amOnRail == false)
            {
                // The markers are back under their holders here, so zero local values put them on
                // the holders.
                rear.transform.localPosition = new Vector3(0f, 0f, 0f);
                rear.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
                fore.transform.localPosition = new Vector3(0f, 0f, 0f);
                fore.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
                running.pitch = 0;
                running.volume = 0;
                smoke.Stop();
                if (ani != null)
                {
                    ani.SetFloat("Runn", 0f);
                }
            }

            // The clamp runs after every branch, which caps the tilt-scaled pitch at 1.
            if (running.pitch < 0f)
            {
                running.pitch = 0f;
            }
            else if (running.pitch > 1f)
            {
                running.pitch = 1f;
            }
        }

    }
}
