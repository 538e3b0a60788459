/*
 * Runs the field strip of a closed-bolt rifle each physics step by turning attachment mounts and
 * colliders on and off according to what is currently mounted. The dust cover locks the recoil
 * spring and bolt in place. The bolt being present decides whether the handguard or the spring can
 * be reached. The spring sets the bolt's forward speed and stiffness, and the bolt's position
 * decides whether it can be lifted out. The method also drives the hammer from the gun's cocked
 * flag and snaps a released selector to one of three detents that set the fire mode. Later blocks
 * run after earlier ones in the same step, so where two touch the same mount or collider the last
 * write wins.
 */
using UnityEngine;
using FistVR;
using H3VRUtils.MonoScripts.VisualModifiers;

namespace PrineRen
{
    public class AKS74NDis : MonoBehaviour
    {

        public FVRFireArmAttachmentMount DustCover;

        public FVRFireArmAttachmentMount RecoilSpring;

        public FVRFireArmAttachmentMount Bolt;

        public FVRFireArmAttachmentMount HandGuard;

        public AR15HandleSightFlipper flipper;

        public Collider DCC;

        public Collider RSC;

        public Collider BC;

        public Collider HGC;

        public GameObject Hammer;

        public ManipulateObject HammerMani;

        public ClosedBolt closedbolt;

        public ClosedBoltWeapon gun;

        /// <summary>
        /// Latches once the handguard is mounted, so the sight flipper is forced to the small
        /// aperture only on the step the handguard arrives, not on every step.
        /// </summary>
        public bool isHGed = false;

        public Collider boltbrab;

        public MagFold selector;

        /// <summary>
        /// True while the gun reports the hammer cocked, so the hammer is turned to 90 degrees only
        /// once, on the first step after it uncocks.
        /// </summary>
        public bool ishammerready = false;

        public GameObject HandGuardLatch;

        public AudioEvent click;

        /// <summary>
        /// The mounted bolt's first child attachment, tracked together with bolt while the bolt
        /// sits on its mount.
        /// </summary>
        public FVRFireArmAttachment bolthead;

        public FVRFireArmAttachment bolt;

        /// <summary>
        /// Set when the selector snap sound plays and cleared only while the selector is held, so
        /// each release gives a single click.
        /// </summary>
        public bool clicked = false;


        void Start()
        {
            // Starting cocked makes the first FixedUpdate lock the hammer manipulator and pose the
            // hammer at rest.
            gun.m_isHammerCocked = true;
        }

        void FixedUpdate()
        {
            if (gun.m_isHammerCocked)
            {
                HammerMani.enabled = false;
                Hammer.transform.localEulerAngles = new Vector3(0, 0, 0);
                ishammerready = true;
            }
            else if (!gun.m_isHammerCocked)
            {
                // Only the first uncocked step snaps the hammer to 90 degrees; after that it is
                // left wherever the manipulator puts it.
                if (ishammerready)
                {
                    Hammer.transform.localEulerAngles = new Vector3(90f, 0, 0);
                    ishammerready = false;
                }
                HammerMani.enabled = true;
            }

            if (HandGuard.HasAttachmentsOnIt() && !isHGed)
            {
                flipper.m_isLargeAperture = false;
                isHGed = true;
            }
            else if (!HandGuard.HasAttachmentsOnIt())
            {
                isHGed = false;
            }

            // Captures the bolt and its first child only when the bolt mount gains an attachment
            // and nothing is tracked yet, so the capture happens once per mounting.
            if (Bolt.HasAttachmentsOnIt() && bolthead == null && bolt == null)
            {
                bolt = Bolt.AttachmentsList[0];
                if (Bolt.AttachmentsList[0].AttachmentsList.Count > 0)
                {
                    bolthead = Bolt.AttachmentsList[0].AttachmentsList[0];
                    gun.AttachmentsList.Add(bolthead);
                }
            }
            else if (!Bolt.HasAttachmentsOnIt() && bolt != null)
            {
                // If the bolt head is still on some mount when the bolt leaves, it is moved onto
                // the bolt's first mount so the two stay together.
                if (bolthead != null && bolthead.curMount != null)
                {
                    bolthead.DetachFromMount();
                    bolthead.AttachToMount(bolt.AttachmentMounts[0], false);
                }

                // The tracked pair is reset so the next bolt that is mounted is captured again by
                // the block above.
                gun.AttachmentsList.Remove(bolthead);
                bolthead = null;
                if (bolt.curMount != null)
                {
                    bolt.DetachFromMount();
                }
                bolt = null;
            }

            // Dust cover on: the spring and bolt mounts, their mount colliders and the mounted
            // parts' own colliders are all switched off.
            if (DustCover.HasAttachmentsOnIt())
            {
                if (RecoilSpring.HasAttachmentsOnIt())
                {
                    Collider[] springColliders = RecoilSpring.AttachmentsList[0].AttachmentInterface.GameObject.GetComponents<Collider>();
                    foreach (Collider col in springColliders)
                    {
                        col.enabled = false;
                    }
                }
                if (Bolt.HasAttachmentsOnIt())
                {
                    Collider[] boltColliders = Bolt.AttachmentsList[0].AttachmentInterface.GameObject.GetComponents<Collider>();
                    foreach (Collider col in boltColliders)
                    {
                        col.enabled = false;
                    }
                }

                RecoilSpring.enabled = false;
                RSC.enabled = false;
                Bolt.enabled = false;
                BC.enabled = false;
            }
            else if (!DustCover.HasAttachmentsOnIt())
            {
                // Dust cover off: the spring becomes reachable only while the bolt is still in;
                // the bolt's own colliders are left to the position block at the end.
                if (Bolt.HasAttachmentsOnIt())
                {
                    if (RecoilSpring.HasAttachmentsOnIt())
                    {
                        Collider[] springColliders = RecoilSpring.AttachmentsList[0].AttachmentInterface.GameObject.GetComponents<Collider>();
                        foreach (Collider col in springColliders)
                        {
                            col.enabled = true;
                        }
                    }
                    RecoilSpring.enabled = true;
                    RSC.enabled = true;
                }
            }


            if (!selector.m_isHeld)
            {
                // A released selector snaps by its local y angle. For example, y = 50 snaps to 48
                // for mode 2, y = 58 lies in (54, 64] and snaps to 60 for mode 1, and y = 70 snaps
                // to 68 for mode 0.
                if (selector.gameObject.transform.localEulerAngles.y <= 54)
                {
                    if (!clicked)
                    {
                        SM.PlayCoreSound(FVRPooledAudioType.ImpactHeavyMetal, click, transform.position);
                        clicked = true;
                    }
                    selector.gameObject.transform.localEulerAngles = new Vector3(0, 48, 0);
                    gun.m_fireSelectorMode = 2;
                }

                else if (selector.gameObject.transform.localEulerAngles.y > 54 && selector.gameObject.transform.localEulerAngles.y <= 64)
                {
                    if (!clicked)
                    {
                        SM.PlayCoreSound(FVRPooledAudioType.ImpactHeavyMetal, click, transform.position);
                        clicked = true;
                    }
                    selector.gameObject.transform.localEulerAngles = new Vector3(0, 60f, 0);
                    gun.m_fireSelectorMode = 1;
                }
                else if (selector.gameObject.transform.localEulerAngles.y > 64)
                {
                    if (!clicked)
                    {
                        SM.PlayCoreSound(FVRPooledAudioType.ImpactHeavyMetal, click, transform.position);
                        clicked = true;
                    }
                    selector.gameObject.transform.localEulerAngles = new Vector3(0, 68, 0);
                    gun.m_fireSelectorMode = 0;
                }
            }
            else if (selector.IsHeld)
            {
                // Holding the selector rearms the click for its next release.
                clicked = false;
            }



            // Bolt in: the charging-handle collider works and the handguard is locked. With no
            // spring fitted, the selector is parked at 68, which the next released-selector check
            // reads as mode 0.
            if (Bolt.HasAttachmentsOnIt())
            {
                if (!RecoilSpring.HasAttachmentsOnIt())
                {
                    selector.gameObject.transform.localEulerAngles = new Vector3(0, 68, 0);
                }
                boltbrab.enabled = true;
                HandGuard.enabled = false;
                HGC.enabled = false;
                if (HandGuard.HasAttachmentsOnIt())
                {
                    Collider[] handGuardColliders = HandGuard.AttachmentsList[0].AttachmentInterface.GameObject.GetComponents<Collider>();
                    foreach (Collider col in handGuardColliders)
                    {
                        col.enabled = false;
                    }
                }
                if (!DustCover.HasAttachmentsOnIt())
                {
                    RecoilSpring.enabled = true;
                    RSC.enabled = true;
                }
            }
            else if (!Bolt.HasAttachmentsOnIt())
            {
                // Bolt out: the selector is parked at 68, and the handguard comes free only with
                // the latch rotated past 45 degrees on x. At exactly 45 neither branch runs, so
                // the handguard keeps its last state.
                selector.gameObject.transform.localEulerAngles = new Vector3(0, 68, 0);
                if (HandGuardLatch.transform.localEulerAngles.x > 45)
                {
                    if (HandGuard.HasAttachmentsOnIt())
                    {
                        Collider[] handGuardColliders = HandGuard.AttachmentsList[0].AttachmentInterface.GameObject.GetComponents<Collider>();
                        foreach (Collider col in handGuardColliders)
                        {
                            col.enabled = true;
                        }
                    }
                    HandGuard.enabled = true;
                    HGC.enabled = true;
                }
                else if (HandGuardLatch.transform.localEulerAngles.x < 45)
                {
                    if (HandGuard.HasAttachmentsOnIt())
                    {
                        Collider[] handGuardColliders = HandGuard.AttachmentsList[0].AttachmentInterface.GameObject.GetComponents<Collider>();
                        foreach (Collider col in handGuardColliders)
                        {
                            col.enabled = false;
                        }
                    }
                    HandGuard.enabled = false;
                    HGC.enabled = false;
                }
                // With no bolt, the spring mount and the charging-handle collider stay off
                // whatever the latch does.
                RecoilSpring.enabled = false;
                RSC.enabled = false;
                boltbrab.enabled = false;
            }

            // A fitted spring sets the bolt to speed 2 and stiffness 200 and switches off the
            // bolt's own colliders; without a spring, both values are zeroed.
            if (RecoilSpring.HasAttachmentsOnIt())
            {
                if (Bolt.HasAttachmentsOnIt())
                {
                    Collider[] boltColliders = Bolt.AttachmentsList[0].AttachmentInterface.GameObject.GetComponents<Collider>();
                    foreach (Collider col in boltColliders)
                    {
                        col.enabled = false;
                    }
                }
                closedbolt.Speed_Forward = 2;
                closedbolt.SpringStiffness = 200;
            }
            else if (!RecoilSpring.HasAttachmentsOnIt())
            {
                closedbolt.Speed_Forward = 0;
                closedbolt.SpringStiffness = 0;
            }

            // Past 0.1 local z the bolt is out of its removal position, so its mount and colliders
            // are turned off. At its removal position they come back only with the dust cover off
            // and, for the bolt's own colliders, the spring out.
            if (closedbolt.gameObject.transform.localPosition.z > 0.1f)
            {
                Bolt.enabled = false;
                if (Bolt.HasAttachmentsOnIt())
                {
                    Collider[] boltColliders = Bolt.AttachmentsList[0].AttachmentInterface.GameObject.GetComponents<Collider>();
                    foreach (Collider col in boltColliders)
                    {
                        col.enabled = false;
                    }
                }
                BC.enabled = false;
            }
            else if (closedbolt.gameObject.transform.localPosition.z <= 0.1f && !DustCover.HasAttachmentsOnIt())
            {
                Bolt.enabled = true;
                if (Bolt.HasAttachmentsOnIt() && !RecoilSpring.HasAttachmentsOnIt())
                {
                    Collider[] boltColliders = Bolt.AttachmentsList[0].AttachmentInterface.GameObject.GetComponents<Collider>();
                    foreach (Collider col in boltColliders)
                    {
                        col.enabled = true;
                    }
                }
                BC.enabled = true;
            }
        }
    }
}
