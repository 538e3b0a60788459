// Stand-in for the game's hand and grabbing types (FistVR), written for this project's scripts to build and run; not the game's code.
using System.Collections.Generic;
using UnityEngine;

namespace FistVR
{
    /// <summary>
    /// The controller input of one hand, as the host sets it for a frame.
    /// </summary>
    [System.Serializable]
    public struct HandInput
    {
        public Vector2 TouchpadAxes;
        public Vector3 VelLinearWorld;
        public bool AXButtonPressed;
        public bool BYButtonPressed;
        public bool IsGrabbing;
        public bool TouchpadSouthPressed;
        public bool TriggerPressed;
        public float TriggerFloat;
    }

    /// <summary>
    /// One of the player's hands: its input and the object it holds.
    /// </summary>
    public class FVRViveHand : MonoBehaviour
    {
        public FVRInteractiveObject m_currentInteractable;
        public FVRViveHand OtherHand;
        public HandInput Input;
        public Transform PalmTransform;
        public bool IsInStreamlinedMode;

        public FVRInteractiveObject CurrentInteractable
        {
            get { return m_currentInteractable; }
            set { m_currentInteractable = value; }
        }

        /// <summary>
        /// Puts o in this hand: what the hand held before is let go, and o begins its
        /// interaction with this hand unless it already has it.
        /// </summary>
        public void ForceSetInteractable(FVRInteractiveObject o)
        {
            if (m_currentInteractable != null && m_currentInteractable != o && m_currentInteractable.m_hand == this)
            {
                m_currentInteractable.EndInteraction(this);
            }
            m_currentInteractable = o;
            if (o != null && o.m_hand != this)
            {
                o.BeginInteraction(this);
            }
        }
    }

    /// <summary>
    /// Anything a hand can grab. The game calls FVRFixedUpdate and FVRUpdate on every live one
    /// each frame, and UpdateInteraction on a held one; here the host does it through IHostLoop.
    /// </summary>
    public class FVRInteractiveObject : MonoBehaviour, IHostLoop
    {
        public FVRViveHand m_hand;
        public bool m_isHeld;
        public Transform PoseOverride_Touch;
        public bool EndInteractionIfDistant;
        public float EndInteractionDistance;
        public bool IsSimpleInteract;

        public bool IsHeld
        {
            get { return m_isHeld; }
        }

        public GameObject GameObject
        {
            get { return gameObject; }
        }

        /// <summary>
        /// Takes the object into hand; a hand that held it before lets go.
        /// </summary>
        public virtual void BeginInteraction(FVRViveHand hand)
        {
            if (hand == null)
            {
                return;
            }
            if (m_hand != null && m_hand != hand && m_hand.m_currentInteractable == this)
            {
                m_hand.m_currentInteractable = null;
            }
            m_hand = hand;
            m_isHeld = true;
            hand.m_currentInteractable = this;
        }

        /// <summary>
        /// Lets go: the object forgets its hand and the hand forgets the object.
        /// </summary>
        public virtual void EndInteraction(FVRViveHand hand)
        {
            if (m_hand != null && m_hand.m_currentInteractable == this)
            {
                m_hand.m_currentInteractable = null;
            }
            if (hand != null && hand.m_currentInteractable == this)
            {
                hand.m_currentInteractable = null;
            }
            m_hand = null;
            m_isHeld = false;
        }

        /// <summary>
        /// Ends the interaction of a held object; does nothing to one that is not held.
        /// </summary>
        public virtual void ForceBreakInteraction()
        {
            if (m_isHeld || m_hand != null)
            {
                EndInteraction(m_hand);
            }
        }

        /// <summary>
        /// Hover highlighting is not modelled, so there is nothing to end.
        /// </summary>
        public virtual void OnHoverEnd()
        {
        }

        public virtual void FVRFixedUpdate()
        {
        }

        public virtual void FVRUpdate()
        {
        }

        public virtual void UpdateInteraction(FVRViveHand hand)
        {
        }

        void IHostLoop.HostFixedUpdate()
        {
            FVRFixedUpdate();
        }

        void IHostLoop.HostUpdate()
        {
            FVRUpdate();
            if (m_isHeld && m_hand != null)
            {
                UpdateInteraction(m_hand);
            }
        }
    }

    /// <summary>
    /// A grabbable object with a body: size, slot, attachments and melee settings.
    /// </summary>
    public class FVRPhysicalObject : FVRInteractiveObject
    {
        public enum FVRPhysicalObjectSize
        {
            Medium,
            Tiny
        }

        [System.Serializable]
        public class MeleeParams
        {
            public Vector3 BaseDamageBCP;
            public Vector3 HighDamageBCP;
        }

        public FVRPhysicalObjectSize Size;
        public MeleeParams MP;
        public FVRQuickBeltSlot m_quickbeltSlot;
        public FVRQuickBeltSlot.QuickbeltSlotType QBSlotType;
        public List<FVRFireArmAttachment> AttachmentsList = new List<FVRFireArmAttachment>();
        public List<FVRFireArmAttachmentMount> AttachmentMounts = new List<FVRFireArmAttachmentMount>();
        public Rigidbody RootRigidbody;
        public bool DistantGrabbable;
        public bool IsAltHeld;
        public bool UseGripRotInterp;
        public bool UsesGravity;
        public float MoveIntensity;
        public float RotIntensity;

        public FVRQuickBeltSlot QuickbeltSlot
        {
            get { return m_quickbeltSlot; }
        }

        /// <summary>
        /// Lets go of the object into a quickbelt slot.
        /// </summary>
        public virtual void EndInteractionIntoInventorySlot(FVRViveHand hand, FVRQuickBeltSlot slot)
        {
            base.EndInteraction(hand);
            m_quickbeltSlot = slot;
        }

        /// <summary>
        /// Impact effects are not modelled.
        /// </summary>
        public virtual void OnCollisionEnter(Collision col)
        {
        }

        /// <summary>
        /// Moves the colliders of this object and its active children to the named layer; triggers only
        /// when triggersToo.
        /// </summary>
        public void SetAllCollidersToLayer(bool triggersToo, string layerName)
        {
            int layer = LayerMask.NameToLayer(layerName);
            foreach (Collider c in gameObject.GetComponentsInChildren<Collider>())
            {
                if (triggersToo || !c.isTrigger)
                {
                    c.gameObject.layer = layer;
                }
            }
        }
    }

    /// <summary>
    /// A quickbelt slot that holds an object.
    /// </summary>
    public class FVRQuickBeltSlot : MonoBehaviour
    {
        public enum QuickbeltSlotType
        {
            Standard
        }

        public bool IsPlayer;
    }

    /// <summary>
    /// A second grip on a gun.
    /// </summary>
    public class FVRAlternateGrip : FVRInteractiveObject
    {
    }

    /// <summary>
    /// A grab point on a rope or ladder, linked to its neighbours.
    /// </summary>
    public class FVRHandGrabPoint : MonoBehaviour
    {
        public FVRHandGrabPoint ConnectedGrabPoint_Base;
        public FVRHandGrabPoint ConnectedGrabPoint_End;
    }
}
