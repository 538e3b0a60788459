/*
 * Drives a sticky bomb through its arming steps: the clamp pin, the clamp coming off, two shells
 * swinging open, and the cover dropping, which sets activated. Update turns realpin into the
 * grenade's pin flag and swings the clamp with its pin. Once clampFake slides past 0.95, it spawns
 * the loose clamp and switches on the shells' waggle joints. After activation, a contact parents
 * fakepoint to the hit object and the bomb is held at its pose, while this helper follows mainpos
 * every frame.
 */
using UnityEngine;
using FistVR;
using Valve.VR;
using RootMotion;

namespace PrineRen
{
    public class StickBombScript : MonoBehaviour
    {
        public bool spammed = false;
        public bool activated = false;
        public bool coverOff = false;
        public bool clampOff = false;
        public FVRInteractiveObject clampgrab;
        public PinnedGrenadePin clampmove;
        public GameObject clampmani;
        public PinnedGrenadePin realpin;
        public PinnedGrenade grenade;

        public AudioEvent clampoff;
        public AudioEvent spam;
        public AudioEvent glassbreak;
        public AudioEvent springunfold;


        public GameObject clampPrefab;
        public GameObject clampFake;
        public GameObject clampSpawnPos;
        public GameObject CLAMPF;
        public GameObject CoverFake;

        public Collider grabcol;
        public GameObject phys;
        public Collider col;
        public Rigidbody mainrig;
        public FVRPhysicalObject mainphys;
        public GameObject coverPrefab;
        public Transform coverSpawnPos;
        public GameObject fakepoint;
        public Transform mainpos;

        public WaggleJoint shellwag1;
        public WaggleJoint shellwag2;
        public GameObject shell1;
        public GameObject shell2;


        public GameObject clickbase2;

        void Start()
        {




        }

        /// <summary>
        /// Each contact while activated rebinds fakepoint to the object hit; both sounds play only
        /// on the first contact.
        /// </summary>
        void OnCollisionEnter(Collision collision)
        {

            if (activated)
            {
                if (!spammed)
                {
                    SM.PlayCoreSound(FVRPooledAudioType.Generic, spam, base.gameObject.transform.position);
                    SM.PlayCoreSound(FVRPooledAudioType.Generic, glassbreak, base.gameObject.transform.position);
                    spammed = true;
                }

                fakepoint.SetActive(true);
                fakepoint.transform.SetParent(collision.collider.gameObject.transform);
                mainphys.m_hand = null;
            }

        }

        void Update()
        {
            // Removes the fake point and this helper once the physical object is gone, before
            // anything below touches its parts.
            if (mainphys == null)
            {
                if (fakepoint != null)
                {
                    Destroy(fakepoint);
                }
                Destroy(gameObject);
                return;
            }

            // The pin counts as pulled while realpin is enabled and after it is destroyed; only a
            // realpin that exists but is disabled reads as still in.
            if (realpin != null)
            {
                if (realpin.enabled == true)
                {
                    grenade.m_isPinPulled = true;
                }
                else
                {
                    grenade.m_isPinPulled = false;
                }

            }
            else if (realpin == null)
            {
                grenade.m_isPinPulled = true;
            }

            // After fusing with the clamp off, the bomb can no longer be grabbed at range or kept
            // in hand. Once it has stuck (spammed), any hand is also dropped every frame.
            if (grenade.m_isFused)
            {
                if (clampOff)
                {
                    if (spammed)
                    {
                        grenade.m_hand = null;
                        grenade.ForceBreakInteraction();
                    }
                    mainphys.IsSimpleInteract = true;
                    grabcol.enabled = false;
                    mainphys.DistantGrabbable = false;
                    mainphys.EndInteractionDistance = 0;
                }

            }


            // clampmani stands at 90 degrees while clampmove is enabled or gone, and at 0 while
            // clampmove exists but is disabled.
            if (clampmove != null)
            {
                if (clampmove.enabled == true)
                {
                    clampmani.transform.localEulerAngles = new Vector3(90, 0, 0);
                }
                else
                {
                    clampmani.transform.localEulerAngles = new Vector3(0, 0, 0);
                }

            }
            else if (clampmove == null)
            {
                clampmani.transform.localEulerAngles = new Vector3(90, 0, 0);
            }


            // Past 0.95 the clamp counts as off. The sound, the spawned clamp and hiding CLAMPF
            // happen once through clampOff. Removing clickbase2 and enabling the shell waggle
            // joints repeat on every frame past the mark.
            if (clampFake.transform.localPosition.z > 0.95f)
            {
                if (!clampOff)
                {
                    SM.PlayCoreSound(FVRPooledAudioType.Generic, clampoff, base.gameObject.transform.position);
                    Instantiate(clampPrefab, clampSpawnPos.transform.position, clampSpawnPos.transform.rotation);
                    clampOff = true;
                    if (clampgrab != null)
                    { clampgrab.ForceBreakInteraction(); }
                    CLAMPF.SetActive(false);
                    

                }

                if (clickbase2 != null)
                {
                    Destroy(clickbase2);
                }



                shellwag1.enabled = true;
                shellwag2.enabled = true;

            }

            // Both shells must pass 65 degrees before the cover drops; a shell wobbling back past
            // 0 reads near 360 and does not count. Dropping the cover is the only place that sets
            // activated, so the bomb cannot stick until then.
            if (shell1.transform.localEulerAngles.x > 65 && shell1.transform.localEulerAngles.x < 180)
            {
                if (shell2.transform.localEulerAngles.x > 65 && shell2.transform.localEulerAngles.x < 180)
                {
                    if (!coverOff)
                    {
                        SM.PlayCoreSound(FVRPooledAudioType.Generic, springunfold, base.gameObject.transform.position);
                        CoverFake.SetActive(false);
                        Instantiate(coverPrefab, coverSpawnPos.transform.position, coverSpawnPos.transform.rotation);
                        coverOff = true;
                        activated = true;
                    }
                }
            }












            // fakepoint is null only once it has been destroyed, for example along with the object
            // it was parented to. The bomb then returns to a normal grabbable state, and resetting
            // activated keeps it from sticking.
            if (fakepoint == null)
            {

                phys.SetActive(true);
                mainphys.UsesGravity = true;
                mainrig.useGravity = true;
                grabcol.enabled = true;
                col.enabled = false;
                mainphys.EndInteractionDistance = 0.25f;
                mainphys.DistantGrabbable = true;
                activated = false;

            }

            // The helper follows mainpos every frame so its collider stays on the bomb.
            gameObject.transform.position = mainpos.transform.position;
            gameObject.transform.eulerAngles = mainpos.transform.eulerAngles;

            if (fakepoint != null)
            {
                if (fakepoint.activeInHierarchy)
                {
                    // While stuck, the bomb is released from any hand and pinned to fakepoint's
                    // pose each frame, with gravity off so it does not fall between frames.
                    // Because fakepoint is parented to the hit object, the bomb moves with that
                    // object.
                    mainphys.EndInteractionDistance = 0;
                    mainphys.EndInteractionIfDistant = true;
                    mainphys.DistantGrabbable = false;
                    mainphys.ForceBreakInteraction();
                    mainphys.gameObject.transform.position = fakepoint.transform.position;
                    mainphys.gameObject.transform.eulerAngles = fakepoint.transform.eulerAngles;
                    mainrig.useGravity = false;
                    mainphys.UsesGravity = false;
                    col.enabled = false;


                }
                else if (!fakepoint.activeInHierarchy)
                {
                    mainrig.useGravity = true;
                    mainphys.UsesGravity = true;
                    if (!activated)
                    {
                        phys.SetActive(true);
                        col.enabled = false;


                    }

                    else if (activated)
                    {
                        // Armed and not yet stuck: phys is turned off, col is turned on and
                        // grabbing is blocked, so the next contact sticks.
                        phys.SetActive(false);
                        col.enabled = true;
                        grabcol.enabled = false;
                        mainphys.DistantGrabbable = false;

                    }

                }
            }
        }
    }
}
