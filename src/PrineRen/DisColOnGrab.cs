/*
 * Turns colliders off while an object is held and back on when it is let go, checked each physics
 * step. The first block handles a plain held object and its cols. The second handles a physical
 * object with a main and an alternate grip, switching between cols and subcols. held and subheld
 * record which set is currently disabled, so a set is re-enabled once on release rather than on
 * every step.
 */
using UnityEngine;
using FistVR;

namespace PrineRen
{
    public class DisColOnGrab : MonoBehaviour
    {
        public FVRInteractiveObject subgrip;

        public FVRInteractiveObject mainobj;

        public FVRPhysicalObject maingrip;

        public Collider[] cols;

        public Collider[] subcols;

        public bool held;

        public bool subheld;


        void FixedUpdate()
        {
            // Skipped when no plain object is assigned, so the component can serve the grip pair
            // on its own.
            if (mainobj != null)
            {
                if (mainobj.m_isHeld)
                {
                    held = true;
                    foreach (Collider col in cols)
                    {
                        col.enabled = false;
                    }
                }
                if (!mainobj.m_isHeld)
                {
                    if (held)
                    {
                        foreach (Collider col in cols)
                        {
                            col.enabled = true;
                        }
                        held = false;
                    }
                }
            }

            if (maingrip != null && subgrip != null)
            {
                // Held by the main grip: cols go off, and subcols follow whether the sub grip is
                // also held.
                if (maingrip.m_isHeld && !maingrip.IsAltHeld)
                {
                    held = true;
                    foreach (Collider col in cols)
                    {
                        col.enabled = false;
                    }
                    if (subgrip.m_isHeld)
                    {
                        subheld = true;
                        foreach (Collider col in subcols)
                        {
                            col.enabled = false;
                        }
                    }
                    if (!subgrip.m_isHeld)
                    {
                        if (subheld)
                        {
                            foreach (Collider col in subcols)
                            {
                                col.enabled = true;
                            }
                            subheld = false;
                        }
                    }
                }
                // Held by the alternate grip: the roles swap, so subcols go off and cols are
                // restored.
                if (maingrip.m_isHeld && maingrip.IsAltHeld)
                {
                    subheld = true;
                    foreach (Collider col in subcols)
                    {
                        col.enabled = false;
                    }
                    if (held)
                    {
                        foreach (Collider col in cols)
                        {
                            col.enabled = true;
                        }
                        held = false;
                    }
                }
                // Not held at all: cols are restored once and subcols are kept off, so subcols are
                // active only while the main grip holds the object and the sub grip does not.
                if (!maingrip.m_isHeld)
                {
                    if (held)
                    {
                        foreach (Collider col in cols)
                        {
                            col.enabled = true;
                        }
                        held = false;
                    }
                    foreach (Collider col in subcols)
                    {
                        col.enabled = false;
                    }
                    subheld = true;
                }
            }
        }
    }
}
