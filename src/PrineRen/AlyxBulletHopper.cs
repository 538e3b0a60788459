/*
 * Three per-frame components, one for a hopper attachment and the others for magazine readouts.
 * AlyxBulletHopper, while mounted on a Handgun, pulls rounds one at a time from the gun's magazine
 * into its own count whenever the slide is locked up and not held. Once the magazine is empty, it
 * feeds those rounds back into the chamber as the slide's Z falls below its lock point, and the
 * last round pulled is the first one chambered. AlyxBulletHopper2 runs the same logic and also
 * drives an eased single-digit display of the magazine count plus markers for the chamber state.
 * MagIndicator shows one of eleven objects matching a magazine's round count. All state lives in
 * public fields and is read and written within one Update, so the order of steps inside Update
 * matters.
 */
using FistVR;
using System.Collections.Generic;
using Sodalite.Api;
using UnityEngine;

namespace PrineRen
{
    /// <summary>
    /// Hopper count curNumber runs from 0 to HopperCapacity, and slots 1 to curNumber of curClasses
    /// hold the class of each stored round, so the list needs at least HopperCapacity + 1 entries.
    /// </summary>
    public class AlyxBulletHopper : MonoBehaviour
    {
        /// <summary>
        /// Its current mount decides Gun; while it has no mount, Gun and Mag are cleared every
        /// frame.
        /// </summary>
        public FVRFireArmAttachment AttachmentBase;

        /// <summary>
        /// A grab writes slot curNumber after incrementing, and a load reads slot curNumber + 1
        /// after decrementing, so both touch the same slot and rounds come back last-in first-out.
        /// For example, grabs of A then B fill slots 1 and 2; the first load takes the count from 2
        /// to 1 and chambers slot 2, which is B. Slot 0 is never written here.
        /// </summary>
        public List<FireArmRoundClass> curClasses;

        /// <summary>
        /// Handgun found on the mounted object; while null, Update skips feeding and only resets
        /// geo and Mag.
        /// </summary>
        public Handgun Gun;

        /// <summary>
        /// Refreshed from Gun.Magazine every frame. By the time the grab step reads it, a non-null
        /// Mag implies a non-null Gun, because Mag is cleared in the same frame whenever Gun is
        /// null.
        /// </summary>
        public FVRFireArmMagazine Mag;

        public MeshRenderer indicator;
        /// <summary>
        /// m0 to m10 match counts 0 to 10 exactly; a count above 10 selects nothing and leaves the
        /// last material set.
        /// </summary>
        public Material m0;
        public Material m1;
        public Material m2;
        public Material m3;
        public Material m4;
        public Material m5;
        public Material m6;
        public Material m7;
        public Material m8;
        public Material m9;
        public Material m10;

        /// <summary>
        /// Class of the most recently grabbed round, held only between reading the magazine and
        /// writing curClasses.
        /// </summary>
        public FireArmRoundClass curClass;

        /// <summary>
        /// Upper limit of curNumber, enforced by the clamp in Update and by the grab condition. The
        /// material table and the 0.1 scroll step both assume 10; a larger capacity saturates the
        /// scroll at 1.
        /// </summary>
        public int HopperCapacity = 10;

        public int curNumber = 0;

        /// <summary>
        /// Receives the Grab and Load triggers.
        /// </summary>
        public Animator AnimG;

        /// <summary>
        /// Its Blend float tracks how full the hopper is.
        /// </summary>
        public Animator AnimS;

        public float ScrollValue;

        public float ScrollSpeed;

        public GameObject bullet1;

        public GameObject bullet2;

        /// <summary>
        /// Shown while mounted on a Handgun and hidden when there is no mount.
        /// </summary>
        public GameObject ind;

        /// <summary>
        /// Played on each grab and on each load into the chamber.
        /// </summary>
        public AudioEvent clip;

        /// <summary>
        /// Played once each time the hopper reaches capacity.
        /// </summary>
        public AudioEvent full;

        /// <summary>
        /// Tilted to follow a tilting barrel; zeroed otherwise and when there is no gun.
        /// </summary>
        public GameObject geo;

        /// <summary>
        /// Countdown to the next grab. It starts at 0, so the first grab is immediate, and it only
        /// counts down while every grab condition holds.
        /// </summary>
        public float grabcd = 0f;

        /// <summary>
        /// Seconds between grabs; at 0.1, pulling ten rounds takes about one second.
        /// </summary>
        public float cd = 0.1f;

        /// <summary>
        /// Raised when a round leaves the hopper for the chamber. While it is raised, Autochamber
        /// is called each frame until slide Z passes m_slideZ_forward or the chamber reports full.
        /// </summary>
        public bool chamber = false;

        /// <summary>
        /// Latch that lets the full sound play once per filling.
        /// </summary>
        public bool isFull = false;

        public bool isLoading = false;

        private void Start()
        {
        }

        private void Update()
        {
            // The mount check runs first so that Gun is current before anything below reads it.
            if (AttachmentBase != null)
            {
                if (AttachmentBase.curMount == null)
                {
                    Gun = null;
                    Mag = null;
                    ind.SetActive(false);
                }
                if (AttachmentBase.curMount != null)
                {
                    // Only a Handgun on the mounted object sets Gun; mounting on anything else
                    // leaves Gun, Mag and ind as they were.
                    if (AttachmentBase.curMount.MyObject.gameObject.GetComponent<Handgun>() != null)
                    {
                        ind.SetActive(true);
                        Gun = AttachmentBase.curMount.MyObject.gameObject.GetComponent<Handgun>();
                    }
                }
            }
            if ((AttachmentBase == null) || (Gun == null) || (Mag == null))
            {
            }
            // Exact-match chain: each count from 0 to 10 selects its own material.
            if (curNumber == 0)
            {
                indicator.material = m0;
            }
            if (curNumber == 1)
            {
                indicator.material = m1;
            }
            if (curNumber == 2)
            {
                indicator.material = m2;
            }
            if (curNumber == 3)
            {
                indicator.material = m3;
            }
            if (curNumber == 4)
            {
                indicator.material = m4;
            }
            if (curNumber == 5)
            {
                indicator.material = m5;
            }
            if (curNumber == 6)
            {
                indicator.material = m6;
            }
            if (curNumber == 7)
            {
                indicator.material = m7;
            }
            if (curNumber == 8)
            {
                indicator.material = m8;
            }
            if (curNumber == 9)
            {
                indicator.material = m9;
            }
            if (curNumber == 10)
            {
                indicator.material = m10;
            }
            // Edge detect: the sound plays on the frame curNumber first reaches HopperCapacity,
            // and isFull then blocks repeats until the count drops below capacity.
            if ((curNumber >= HopperCapacity) && !isFull)
            {
                SM.PlayCoreSound(FVRPooledAudioType.EnvironmentSmall, full, transform.position);
                isFull = true;
            }
            else
            {
                if (curNumber < HopperCapacity)
                {
                    isFull = false;
                }
            }
            // The clamp keeps curNumber within 0 to HopperCapacity before it drives the scroll and
            // indexes curClasses.
            curNumber = Mathf.Clamp(curNumber, 0, HopperCapacity);
            // Example: 7 rounds give 0.7, and a full hopper of 10 gives 1.0.
            ScrollValue = curNumber * 0.1f;
            ScrollValue = Mathf.Clamp(ScrollValue, 0f, 1f);
            AnimS.SetFloat("Blend", ScrollValue);
            if (Gun != null)
            {
                // Mag is re-read from the gun every frame, so a swapped or removed magazine is
                // seen on the next Update.
                if (Gun.Magazine != null)
                {
                    Mag = Gun.Magazine;
                }
                else
                {
                    if (Gun.Magazine == null)
                    {
                        if (Mag != null)
                        {
                            Mag = null;
                        }
                    }
                }
                if (Gun.HasTiltingBarrel)
                {
                    // Negating the barrel's local X pitch keeps geo lined up with the tilt; a
                    // barrel reading 10 degrees sets geo to -10.
                    geo.transform.localEulerAngles = new Vector3(-Gun.Barrel.transform.localEulerAngles.x, 0f, 0f);
                }
                else
                {
                    if (!Gun.HasTiltingBarrel)
                    {
                        geo.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
                    }
                }
                if (Mag != null)
                {
                    // Feeding from the hopper starts only once the gun's own magazine is empty.
                    if (Mag.m_numRounds <= 0)
                    {
                        // With a full chamber and an empty magazine, the slide release is dropped
                        // every frame whatever the hopper holds, here and in the branch below.
                        if ((curNumber <= 0) && Gun.Chamber.IsFull)
                        {
                            Gun.DropSlideRelease();
                        }
                        if (curNumber > 0)
                        {
                            if (Gun.Chamber.IsFull)
                            {
                                Gun.DropSlideRelease();
                            }
                            // A round moves only into an empty chamber and only while slide Z is
                            // below m_slideZ_lock; the count drops by one before the chamber flag
                            // is raised, which is why the Autochamber call below reads one slot
                            // higher.
                            if (!Gun.Chamber.IsFull && (Gun.Slide.m_slideZ_current < Gun.Slide.m_slideZ_lock))
                            {
                                curNumber--;
                                chamber = true;
                                SM.PlayCoreSound(FVRPooledAudioType.EnvironmentSmall, clip, transform.position);
                                AnimG.SetTrigger("Load");
                            }
                            // Autochamber runs on every frame the flag stays set. It uses the
                            // class in the slot the round was stored in, one above the already
                            // decremented count, so indices 1 to HopperCapacity are read.
                            if (chamber)
                            {
                                Gun.Chamber.Autochamber(curClasses[curNumber + 1]);
                            }
                        }
                    }
                }
                // Runs after the Autochamber call in the same frame and lowers the flag once the
                // slide is past forward or the chamber is full, which ends the repeated
                // Autochamber calls.
                if ((Gun.Slide.m_slideZ_current > Gun.Slide.m_slideZ_forward) || Gun.Chamber.IsFull)
                {
                    chamber = false;
                }
            }
            else
            {
                // With no gun, geo is reset and Mag dropped so that the grab step below is
                // skipped.
                if (Gun == null)
                {
                    geo.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
                    Mag = null;
                }
            }
            if (Mag != null)
            {
                // Grabs only while the slide is locked up, no hand is on the slide, the magazine
                // has rounds and the hopper has room. Gun is non-null here because Mag is.
                if ((Gun.IsSlideLockUp && (Gun.Slide.m_hand == null)) && (Mag.m_numRounds > 0))
                {
                    if ((Mag.m_numRounds > 0) && (curNumber < HopperCapacity))
                    {
                        // Takes the class of round 0, removes that round from the magazine, then
                        // stores the class at the new count; for example, a count of 3 becomes 4
                        // and the class goes to curClasses[4].
                        if (Mag.LoadedRounds[0] != null)
                        {
                            // The countdown limits grabs to one per cd seconds and is reset to cd
                            // after each grab.
                            grabcd -= Time.deltaTime;
                            if (grabcd <= 0f)
                            {
                                SM.PlayCoreSound(FVRPooledAudioType.EnvironmentSmall, clip, transform.position);
                                AnimG.SetTrigger("Grab");
                                curClass = Mag.LoadedRounds[0].LR_Class;
                                Mag.RemoveRound(0);
                                curNumber++;
                                curClasses[curNumber] = curClass;
                                grabcd = cd;
                            }
                        }
                    }
                }
            }
            // bullet1 and bullet2 are visible only while the hopper holds at least one round.
            if (curNumber <= 0)
            {
                bullet1.SetActive(false);
                bullet2.SetActive(false);
            }
            else
            {
                if (curNumber > 0)
                {
                    bullet1.SetActive(true);
                    bullet2.SetActive(true);
                }
            }
        }
    }
    /// <summary>
    /// Same mount, count, feed and grab logic as AlyxBulletHopper, plus an eased magazine digit
    /// display through ind1 to ind10 and chamb and empty markers for the chamber state.
    /// </summary>
    public class AlyxBulletHopper2 : MonoBehaviour
    {
        public FVRFireArmAttachment AttachmentBase;
        
        public List<FireArmRoundClass> curClasses;

        public Handgun Gun;
        
        public FVRFireArmMagazine Mag;
        
        public MeshRenderer indicator;
        public Material m0;
        public Material m1;
        public Material m2;
        public Material m3;
        public Material m4;
        public Material m5;
        public Material m6;
        public Material m7;
        public Material m8;
        public Material m9;
        public Material m10;

        /// <summary>
        /// One object for each magazine count from 1 to 10; at most one is active, chosen from
        /// magnum.
        /// </summary>
        public GameObject ind1;
        public GameObject ind2;
        public GameObject ind3;
        public GameObject ind4;
        public GameObject ind5;
        public GameObject ind6;
        public GameObject ind7;
        public GameObject ind8;
        public GameObject ind9;
        public GameObject ind10;
        /// <summary>
        /// chamb shows a loaded chamber and empty shows an empty one; both are hidden when there is
        /// no gun.
        /// </summary>
        public GameObject chamb;
        public GameObject empty;

        public FireArmRoundClass curClass;

        public int HopperCapacity = 10;

        public int curNumber = 0;

        /// <summary>
        /// Displayed magazine count, eased toward the real round count so that the digits pass
        /// through intermediate values instead of jumping.
        /// </summary>
        public float magnum = 0f;

        /// <summary>
        /// SmoothDamp velocity carried from frame to frame; it must persist for the easing to stay
        /// continuous.
        /// </summary>
        public float magspeed = 0f;
        
        public Animator AnimG;

        public Animator AnimS;

        public float ScrollValue;

        public float ScrollSpeed;
        
        public GameObject bullet1;

        public GameObject bullet2;

        public GameObject ind;
        
        public AudioEvent clip;

        public AudioEvent full;

        public GameObject geo;

        public float grabcd = 0f;

        public float cd = 0.1f;

        public bool chamber = false;

        public bool isFull = false;

        public bool isLoading = false;
        
        private void Start()
        {
        }

        private void Update()
        {
            if (AttachmentBase != null)
            {
                if (AttachmentBase.curMount == null)
                {
                    Gun = null;
                    Mag = null;
                    ind.SetActive(false);
                }
                if (AttachmentBase.curMount != null)
                {
                    if (AttachmentBase.curMount.MyObject.gameObject.GetComponent<Handgun>() != null)
                    {
                        ind.SetActive(true);
                        Gun = AttachmentBase.curMount.MyObject.gameObject.GetComponent<Handgun>();
                    }
                }
            }
            if ((AttachmentBase == null) || (Gun == null) || (Mag == null))
            {
            }
            if (curNumber == 0)
            {
                indicator.material = m0;
            }
            if (curNumber == 1)
            {
                indicator.material = m1;
            }
            if (curNumber == 2)
            {
                indicator.material = m2;
            }
            if (curNumber == 3)
            {
                indicator.material = m3;
            }
            if (curNumber == 4)
            {
                indicator.material = m4;
            }
            if (curNumber == 5)
            {
                indicator.material = m5;
            }
            if (curNumber == 6)
            {
                indicator.material = m6;
            }
            if (curNumber == 7)
            {
                indicator.material = m7;
            }
            if (curNumber == 8)
            {
                indicator.material = m8;
            }
            if (curNumber == 9)
            {
                indicator.material = m9;
            }
            if (curNumber == 10)
            {
                indicator.material = m10;
            }


            // Each band covers (n - 0.5, n + 0.5] and shows indN alone. For example, magnum 7.4
            // shows ind7 and 7.6 shows ind8; a value of 0.5 or below hides all of them, and
            // anything above 9.5 shows ind10.
            if (magnum <= 0.5f)
            {
                ind1.SetActive(false);
                ind2.SetActive(false);
                ind3.SetActive(false);
                ind4.SetActive(false);
                ind5.SetActive(false);
                ind6.SetActive(false);
                ind7.SetActive(false);
                ind8.SetActive(false);
                ind9.SetActive(false);
                ind10.SetActive(false);
            }
            if ((magnum <= 1.5) && (magnum > 0.5f))
            {
                ind1.SetActive(true);
                ind2.SetActive(false);
                ind3.SetActive(false);
                ind4.SetActive(false);
                ind5.SetActive(false);
                ind6.SetActive(false);
                ind7.SetActive(false);
                ind8.SetActive(false);
                ind9.SetActive(false);
                ind10.SetActive(false);
            }
            if ((magnum <= 2.5) && (magnum > 1.5f))
            {
                ind1.SetActive(false);
                ind2.SetActive(true);
                ind3.SetActive(false);
                ind4.SetActive(false);
                ind5.SetActive(false);
                ind6.SetActive(false);
                ind7.SetActive(false);
                ind8.SetActive(false);
                ind9.SetActive(false);
                ind10.SetActive(false);
            }
            if ((magnum <= 3.5) && (magnum > 2.5f))
            {
                ind1.SetActive(false);
                ind2.SetActive(false);
                ind3.SetActive(true);
                ind4.SetActive(false);
                ind5.SetActive(false);
                ind6.SetActive(false);
                ind7.SetActive(false);
                ind8.SetActive(false);
                ind9.SetActive(false);
                ind10.SetActive(false);
            }
            if ((magnum <= 4.5) && (magnum > 3.5f))
            {
                ind1.SetActive(false);
                ind2.SetActive(false);
                ind3.SetActive(false);
                ind4.SetActive(true);
                ind5.SetActive(false);
                ind6.SetActive(false);
                ind7.SetActive(false);
                ind8.SetActive(false);
                ind9.SetActive(false);
                ind10.SetActive(false);
            }
            if ((magnum <= 5.5) && (magnum > 4.5f))
            {
                ind1.SetActive(false);
                ind2.SetActive(false);
                ind3.SetActive(false);
                ind4.SetActive(false);
                ind5.SetActive(true);
                ind6.SetActive(false);
                ind7.SetActive(false);
                ind8.SetActive(false);
                ind9.SetActive(false);
                ind10.SetActive(false);
            }
            if ((magnum <= 6.5) && (magnum > 5.5f))
            {
                ind1.SetActive(false);
                ind2.SetActive(false);
                ind3.SetActive(false);
                ind4.SetActive(false);
                ind5.SetActive(false);
                ind6.SetActive(true);
                ind7.SetActive(false);
                ind8.SetActive(false);
                ind9.SetActive(false);
                ind10.SetActive(false);
            }
            if ((magnum <= 7.5) && (magnum > 6.5f))
            {
                ind1.SetActive(false);
                ind2.SetActive(false);
                ind3.SetActive(false);
                ind4.SetActive(false);
                ind5.SetActive(false);
                ind6.SetActive(false);
                ind7.SetActive(true);
                ind8.SetActive(false);
                ind9.SetActive(false);
                ind10.SetActive(false);
            }
            if ((magnum <= 8.5) && (magnum > 7.5f))
            {
                ind1.SetActive(false);
                ind2.SetActive(false);
                ind3.SetActive(false);
                ind4.SetActive(false);
                ind5.SetActive(false);
                ind6.SetActive(false);
                ind7.SetActive(false);
                ind8.SetActive(true);
                ind9.SetActive(false);
                ind10.SetActive(false);
            }
            if ((magnum <= 9.5) && (magnum > 8.5f))
            {
                ind1.SetActive(false);
                ind2.SetActive(false);
                ind3.SetActive(false);
                ind4.SetActive(false);
                ind5.SetActive(false);
                ind6.SetActive(false);
                ind7.SetActive(false);
                ind8.SetActive(false);
                ind9.SetActive(true);
                ind10.SetActive(false);
            }
            if (magnum > 9.5f)
            {
                ind1.SetActive(false);
                ind2.SetActive(false);
                ind3.SetActive(false);
                ind4.SetActive(false);
                ind5.SetActive(false);
                ind6.SetActive(false);
                ind7.SetActive(false);
                ind8.SetActive(false);
                ind9.SetActive(false);
                ind10.SetActive(true);
            }
            if ((curNumber >= HopperCapacity) && !isFull)
            {
                SM.PlayCoreSound(FVRPooledAudioType.EnvironmentSmall, full, transform.position);
                isFull = true;
            }
            else
            {
                if (curNumber < HopperCapacity)
                {
                    isFull = false;
                }
            }
            curNumber = Mathf.Clamp(curNumber, 0, HopperCapacity);
            ScrollValue = curNumber * 0.1f;
            ScrollValue = Mathf.Clamp(ScrollValue, 0f, 1f);
            AnimS.SetFloat("Blend", ScrollValue);
            if (Gun != null)
            {
                // The chamber markers are refreshed from Gun.Chamber.IsFull every frame.
                if (Gun.Chamber.IsFull)
                {
                    chamb.SetActive(true);
                    empty.SetActive(false);
                }
                else
                {
                    if (!Gun.Chamber.IsFull)
                    {
                        chamb.SetActive(false);
                        empty.SetActive(true);
                    }
                }
                if (Gun.Magazine != null)
                {
                    Mag = Gun.Magazine;

                    // With a smooth time of 0.1 s, a drop from 8 to 7 rounds moves magnum past 7.5
                    // within about that time, switching ind8 to ind7.
                    magnum = Mathf.SmoothDamp(magnum, Gun.Magazine.m_numRounds, ref magspeed, 0.1f);
                }
                else
                {
                    if (Gun.Magazine == null)
                    {
                        if (Mag != null)
                        {
                            Mag = null;
                        }
                        // With no magazine, the display eases toward 0, and all digits hide once
                        // magnum is at or below 0.5.
                        magnum = Mathf.SmoothDamp(magnum, 0, ref magspeed, 0.1f);
                    }
                }
                if (Gun.HasTiltingBarrel)
                {
                    geo.transform.localEulerAngles = new Vector3(-Gun.Barrel.transform.localEulerAngles.x, 0f, 0f);
                }
                else
                {
                    if (!Gun.HasTiltingBarrel)
                    {
                        geo.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
                    }
                }
                if (Mag != null)
                {
                    if (Mag.m_numRounds <= 0)
                    {
                        if ((curNumber <= 0) && Gun.Chamber.IsFull)
                        {
                            Gun.DropSlideRelease();
                        }
                        if (curNumber > 0)
                        {
                            if (Gun.Chamber.IsFull)
                            {
                                Gun.DropSlideRelease();
                            }
                            if (!Gun.Chamber.IsFull && (Gun.Slide.m_slideZ_current < Gun.Slide.m_slideZ_lock))
                            {
                                curNumber--;
                                chamber = true;
                                SM.PlayCoreSound(FVRPooledAudioType.EnvironmentSmall, clip, transform.position);
                                AnimG.SetTrigger("Load");
                            }
                            if (chamber)
                            {
                                // Reads the slot just vacated by the decrement, as in
                                // AlyxBulletHopper.
                                Gun.Chamber.Autochamber(curClasses[curNumber + 1]);
                            }
                        }
                    }
                }
                if ((Gun.Slide.m_slideZ_current > Gun.Slide.m_slideZ_forward) || Gun.Chamber.IsFull)
                {
                    chamber = false;
                }
            }
            else
            {
                if (Gun == null)
                {
                    geo.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
                    Mag = null;
                    
                    // Easing continues with no gun, so the digits fall away to hidden instead of
                    // freezing on the last count.
                    magnum = Mathf.SmoothDamp(magnum, 0, ref magspeed, 0.1f);

                    chamb.SetActive(false);
                    empty.SetActive(false);
                }
            }
            if (Mag != null)
            {
                if ((Gun.IsSlideLockUp && (Gun.Slide.m_hand == null)) && (Mag.m_numRounds > 0))
                {
                    if ((Mag.m_numRounds > 0) && (curNumber < HopperCapacity))
                    {
                        if (Mag.LoadedRounds[0] != null)
                        {
                            grabcd -= Time.deltaTime;
                            if (grabcd <= 0f)
                            {
                                SM.PlayCoreSound(FVRPooledAudioType.EnvironmentSmall, clip, transform.position);
                                AnimG.SetTrigger("Grab");
                                curClass = Mag.LoadedRounds[0].LR_Class;
                                Mag.RemoveRound(0);
                                curNumber++;
                                curClasses[curNumber] = curClass;
                                grabcd = cd;
                            }
                        }
                    }
                }
            }
            if (curNumber <= 0)
            {
                bullet1.SetActive(false);
                bullet2.SetActive(false);
            }
            else
            {
                if (curNumber > 0)
                {
                    bullet1.SetActive(true);
                    bullet2.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Each frame, shows exactly one of ind0 to ind10 for the magazine's round count. A count of 10
    /// or more selects ind10, while a negative count matches no branch and leaves the objects as
    /// they were.
    /// </summary>
    public class MagIndicator : MonoBehaviour
    {
        public FVRFireArmMagazine mag;
        public GameObject ind0;
        public GameObject ind1;
        public GameObject ind2;
        public GameObject ind3;
        public GameObject ind4;
        public GameObject ind5;
        public GameObject ind6;
        public GameObject ind7;
        public GameObject ind8;
        public GameObject ind9;
        public GameObject ind10;
        private void Start()
        {
        }


        private void Update()
        {
            if(mag.m_numRounds >= 10)
            {
                ind0.SetActive(false);
                ind1.SetActive(false);
                ind2.SetActive(false);
                ind3.SetActive(false);
                ind4.SetActive(false);
                ind5.SetActive(false);
                ind6.SetActive(false);
                ind7.SetActive(false);
                ind8.SetActive(false);
                ind9.SetActive(false);
                ind10.SetActive(true);
            }
            if (mag.m_numRounds == 9)
            {
                ind0.SetActive(false);
                ind1.SetActive(false);
                ind2.SetActive(false);
                ind3.SetActive(false);
                ind4.SetActive(false);
                ind5.SetActive(false);
                ind6.SetActive(false);
                ind7.SetActive(false);
                ind8.SetActive(false);
                ind9.SetActive(true);
                ind10.SetActive(false);
            }
            if (mag.m_numRounds == 8)
            {
                ind0.SetActive(false);
                ind1.SetActive(false);
                ind2.SetActive(false);
                ind3.SetActive(false);
                ind4.SetActive(false);
                ind5.SetActive(false);
                ind6.SetActive(false);
                ind7.SetActive(false);
                ind8.SetActive(true);
                ind9.SetActive(false);
                ind10.SetActive(false);
            }
            if (mag.m_numRounds == 7)
            {
                ind0.SetActive(false);
                ind1.SetActive(false);
                ind2.SetActive(false);
                ind3.SetActive(false);
                ind4.SetActive(false);
                ind5.SetActive(false);
                ind6.SetActive(false);
                ind7.SetActive(true);
                ind8.SetActive(false);
                ind9.SetActive(false);
                ind10.SetActive(false);
            }
            if (mag.m_numRounds == 6)
            {
                ind0.SetActive(false);
                ind1.SetActive(false);
                ind2.SetActive(false);
                ind3.SetActive(false);
                ind4.SetActive(false);
                ind5.SetActive(false);
                ind6.SetActive(true);
                ind7.SetActive(false);
                ind8.SetActive(false);
                ind9.SetActive(false);
                ind10.SetActive(false);
            }
            if (mag.m_numRounds == 5)
            {
                ind0.SetActive(false);
                ind1.SetActive(false);
                ind2.SetActive(false);
                ind3.SetActive(false);
                ind4.SetActive(false);
                ind5.SetActive(true);
                ind6.SetActive(false);
                ind7.SetActive(false);
                ind8.SetActive(false);
                ind9.SetActive(false);
                ind10.SetActive(false);
            }
            if (mag.m_numRounds == 4)
            {
                ind0.SetActive(false);
                ind1.SetActive(false);
                ind2.SetActive(false);
                ind3.SetActive(false);
                ind4.SetActive(true);
                ind5.SetActive(false);
                ind6.SetActive(false);
                ind7.SetActive(false);
                ind8.SetActive(false);
                ind9.SetActive(false);
                ind10.SetActive(false);
            }
            if (mag.m_numRounds == 3)
            {
                ind0.SetActive(false);
                ind1.SetActive(false);
                ind2.SetActive(false);
                ind3.SetActive(true);
                ind4.SetActive(false);
                ind5.SetActive(false);
                ind6.SetActive(false);
                ind7.SetActive(false);
                ind8.SetActive(false);
                ind9.SetActive(false);
                ind10.SetActive(false);
            }
            if (mag.m_numRounds == 2)
            {
                ind0.SetActive(false);
                ind1.SetActive(false);
                ind2.SetActive(true);
                ind3.SetActive(false);
                ind4.SetActive(false);
                ind5.SetActive(false);
                ind6.SetActive(false);
                ind7.SetActive(false);
                ind8.SetActive(false);
                ind9.SetActive(false);
                ind10.SetActive(false);
            }
            if (mag.m_numRounds == 1)
            {
                ind0.SetActive(false);
                ind1.SetActive(true);
                ind2.SetActive(false);
                ind3.SetActive(false);
                ind4.SetActive(false);
                ind5.SetActive(false);
                ind6.SetActive(false);
                ind7.SetActive(false);
                ind8.SetActive(false);
                ind9.SetActive(false);
                ind10.SetActive(false);
            }
            if (mag.m_numRounds == 0)
            {
                ind0.SetActive(true);
                ind1.SetActive(false);
                ind2.SetActive(false);
                ind3.SetActive(false);
                ind4.SetActive(false);
                ind5.SetActive(false);
                ind6.SetActive(false);
                ind7.SetActive(false);
                ind8.SetActive(false);
                ind9.SetActive(false);
                ind10.SetActive(false);
            }

        }
    }
}
