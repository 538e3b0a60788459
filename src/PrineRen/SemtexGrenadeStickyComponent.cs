/*
 * Makes a pinned grenade stick to what it hits once its lever is released. This helper object
 * follows mainpos every frame. A contact while activated parents fakepoint to the hit object, and
 * Update then holds the grenade at fakepoint's pose with gravity off and grabbing blocked. If
 * fakepoint is destroyed, grabbing and gravity are restored.
 */
using UnityEngine;
using FistVR;
using Valve.VR;
using RootMotion;

namespace PrineRen
{
    public class SemtexGrenadeStickyComponent : MonoBehaviour
    {
        public PinnedGrenade grenade;
        public bool spammed = false;
        public bool activated = false;
        public AudioEvent spam;
        public Collider grabcol;
        public GameObject phys;
        public Collider col;
        public Rigidbody mainrig;
        public GameObject fakepoint;
        public Transform mainpos;


        void Start()
        {




        }

        /// <summary>
        /// Each contact while activated rebinds fakepoint to the latest object hit, so the grenade
        /// follows that object afterwards; the sound plays only on the first contact.
        /// </summary>
        void OnCollisionEnter(Collision collision)
        {

            if (activated)
            {
                if (!spammed)
                {
                    SM.PlayCoreSound(FVRPooledAudioType.Generic, spam, base.gameObject.transform.position);
                    spammed = true;
                }

                fakepoint.SetActive(true);
                fakepoint.transform.SetParent(collision.collider.gameObject.transform);
                grenade.m_hand = null;
            }

        }

        void Update()
        {
            // Cleans up along with the grenade, before anything below touches its parts. Both the
            // fake point and this object are removed.
            if (grenade == null)
            {
                if (fakepoint != null)
                {
                    Destroy(fakepoint);
                }
                Destroy(gameObject);
                return;
            }

            if (grenade.m_isLeverReleased)
            {
                activated = true;

            }











            // fakepoint is null only once it has been destroyed, for example along with the object
            // it was parented to. The grenade then returns to a normal grabbable object, and
            // resetting activated here each frame keeps it from sticking again.
            if (fakepoint == null)
            {

                phys.SetActive(true);
                grenade.UsesGravity = true;
                mainrig.useGravity = true;
                grabcol.enabled = true;
                col.enabled = false;
                grenade.EndInteractionDistance = 0.25f;
                grenade.DistantGrabbable = true;
                activated = false;

            }

            // The helper is moved onto mainpos each frame so its collider tracks the grenade.
            gameObject.transform.position = mainpos.transform.position;
            gameObject.transform.eulerAngles = mainpos.transform.eulerAngles;

            if (fakepoint != null)
            {
                if (fakepoint.activeInHierarchy)
                {
                    // While stuck, the grenade is dropped from any hand and placed at fakepoint's
                    // pose each frame, with gravity off so it does not sag between frames.
                    grenade.EndInteractionDistance = 0;
                    grenade.EndInteractionIfDistant = true;
                    grenade.DistantGrabbable = false;
                    grenade.ForceBreakInteraction();
                    grenade.gameObject.transform.position = fakepoint.transform.position;
                    grenade.gameObject.transform.eulerAngles = fakepoint.transform.eulerAngles;
                    mainrig.useGravity = false;
                    grenade.UsesGravity = false;
                    col.enabled = false;


                }
                else if (!fakepoint.activeInHierarchy)
                {
                    mainrig.useGravity = true;
                    grenade.UsesGravity = true;
                    if (!activated)
                    {
                        phys.SetActive(true);
                        col.enabled = false;


                    }

                    else if (activated)
                    {
                        // Once activated and still free, phys is swapped out for col and grabbing
                        // is turned off, so the next contact sticks.
                        phys.SetActive(false);
                        col.enabled = true;
                        grabcol.enabled = false;
                        grenade.DistantGrabbable = false;

                    }

                }
            }
        }
    }
}
