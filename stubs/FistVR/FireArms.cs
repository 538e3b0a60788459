// Stand-in for the game's firearm types (FistVR): guns, bolts, chambers, rounds and magazines, written for this project's scripts to build and run; not the game's code.
using UnityEngine;

namespace FistVR
{
    /// <summary>
    /// A gun. Firing spends the round in a chamber and tells the scene a shot was fired.
    /// </summary>
    public class FVRFireArm : FVRPhysicalObject
    {
        public FVRFireArmClip Clip;
        public FVRFireArmMagazine Magazine;
        public FVRFireArmRecoilProfile RecoilProfile;
        public Transform MagazineEjectPos;
        public Transform RoundPos_Ejection;
        public float TriggerFiringThreshold;

        /// <summary>
        /// How many times Recoil has kicked this gun.
        /// </summary>
        public int RecoilCount;

        /// <summary>
        /// Fires the live round in chamber: the round is spent and ShotFiredEvent is raised with
        /// this gun. Without a live round nothing happens and the result is false.
        /// </summary>
        public bool Fire(FVRFireArmChamber chamber, Transform muzzle, bool doBuzz, float velMult, float rangeOverride)
        {
            if (chamber == null || !chamber.SpendRound())
            {
                return false;
            }
            if (GM.CurrentSceneSettings != null)
            {
                GM.CurrentSceneSettings.OnShotFired(this);
            }
            return true;
        }

        /// <summary>
        /// Smoke is not drawn.
        /// </summary>
        public void FireMuzzleSmoke()
        {
        }

        public void Recoil(bool twoHandStabilized, bool foregripStabilized, bool shoulderStabilized, FVRFireArmRecoilProfile overrideprofile, float VerticalRecoilMult)
        {
            RecoilCount++;
        }

        /// <summary>
        /// Takes mag into an empty magazine well.
        /// </summary>
        public void LoadMag(FVRFireArmMagazine mag)
        {
            if (mag == null || Magazine != null)
            {
                return;
            }
            Magazine = mag;
            mag.FireArm = this;
        }

        /// <summary>
        /// Lets the magazine go, placing it at MagazineEjectPos when there is one.
        /// </summary>
        public void EjectMag(bool PhysicalRelease = false)
        {
            if (Magazine == null)
            {
                return;
            }
            FVRFireArmMagazine mag = Magazine;
            Magazine = null;
            mag.FireArm = null;
            if (MagazineEjectPos != null)
            {
                mag.transform.position = MagazineEjectPos.position;
                mag.transform.rotation = MagazineEjectPos.rotation;
            }
        }
    }

    /// <summary>
    /// A chamber: empty, holding a live round, or holding a spent one.
    /// </summary>
    public class FVRFireArmChamber : MonoBehaviour
    {
        public FVRFireArmRound m_round;
        public bool IsFull;
        public bool IsSpent;
        public bool IsManuallyChamberable;

        /// <summary>
        /// Puts round in the chamber as a live round; null empties it.
        /// </summary>
        public void SetRound(FVRFireArmRound round, bool animate)
        {
            m_round = round;
            IsFull = round != null;
            IsSpent = false;
        }

        /// <summary>
        /// Puts a fresh live round of class rclass in the chamber, made at overridePos and held by
        /// the chamber.
        /// </summary>
        public void SetRound(FireArmRoundClass rclass, Vector3 overridePos, Quaternion overrideRot)
        {
            FVRFireArmRound round = new GameObject("Round").AddComponent<FVRFireArmRound>();
            round.RoundClass = rclass;
            round.transform.position = overridePos;
            round.transform.rotation = overrideRot;
            round.transform.SetParent(transform);
            SetRound(round, false);
        }

        /// <summary>
        /// Chambers a fresh live round of class frClass.
        /// </summary>
        public void Autochamber(FireArmRoundClass frClass)
        {
            SetRound(frClass, transform.position, transform.rotation);
        }

        /// <summary>
        /// Empties the chamber; the round in it, if any, is let go at EjectionPosition.
        /// </summary>
        public void EjectRound(Vector3 EjectionPosition, Vector3 EjectionVelocity, Vector3 EjectionAngularVelocity, bool ForceCaseLessEject)
        {
            if (m_round != null)
            {
                m_round.transform.SetParent(null);
                m_round.transform.position = EjectionPosition;
            }
            m_round = null;
            IsFull = false;
            IsSpent = false;
        }

        /// <summary>
        /// Spends a live round; false when there is none.
        /// </summary>
        internal bool SpendRound()
        {
            if (!IsFull || IsSpent)
            {
                return false;
            }
            IsSpent = true;
            return true;
        }
    }

    /// <summary>
    /// A cartridge.
    /// </summary>
    public class FVRFireArmRound : MonoBehaviour
    {
        public GameObject BallisticProjectilePrefab;
        public FireArmRoundClass RoundClass;
    }

    public class BallisticProjectile : MonoBehaviour
    {
        public float MaxRange;
    }

    public enum FireArmRoundClass
    {
        FMJ30_S,
        _127x108
    }

    /// <summary>
    /// No magazine type is named in the scripts; they only compare two of them.
    /// </summary>
    public enum FireArmMagazineType
    {
    }

    /// <summary>
    /// A magazine: its rounds, top first at index 0, and the gun it is loaded in.
    /// </summary>
    public class FVRFireArmMagazine : FVRPhysicalObject
    {
        [System.Serializable]
        public class FVRLoadedRound
        {
            public FireArmRoundClass LR_Class;
        }

        public Collider[] m_colliders;
        public FVRFireArm FireArm;
        public FVRLoadedRound[] LoadedRounds;
        public FireArmMagazineType MagazineType;
        public bool IsIntegrated;
        public int m_capacity;
        public int m_numRounds;

        /// <summary>
        /// Takes out the round at index i; the rounds after it move up one place.
        /// </summary>
        public void RemoveRound(int i)
        {
            int count = LoadedRounds == null ? 0 : System.Math.Min(m_numRounds, LoadedRounds.Length);
            if (i < 0 || i >= count)
            {
                return;
            }
            for (int j = i; j < count - 1; j++)
            {
                LoadedRounds[j] = LoadedRounds[j + 1];
            }
            LoadedRounds[count - 1] = null;
            m_numRounds--;
        }
    }

    public class FVRFireArmClip : MonoBehaviour
    {
    }

    public class FVRFireArmRecoilProfile : ScriptableObject
    {
    }

    /// <summary>
    /// The trigger volume of a magazine, pointing at it.
    /// </summary>
    public class FVRFireArmReloadTriggerMag : MonoBehaviour
    {
        public FVRFireArmMagazine Magazine;
    }

    /// <summary>
    /// A closed-bolt rifle. While held, its trigger follows the hand's.
    /// </summary>
    public class ClosedBoltWeapon : FVRFireArm
    {
        public enum FireSelectorModeType
        {
            Burst,
            SuperFastBurst
        }

        [System.Serializable]
        public class FireSelectorMode
        {
            public FireSelectorModeType ModeType;
        }

        public ClosedBolt Bolt;
        public FireSelectorMode[] FireSelector_Modes;
        public bool m_isHammerCocked;
        public float m_triggerFloat;
        public int m_fireSelectorMode;

        public int FireSelectorModeIndex
        {
            get { return m_fireSelectorMode; }
        }

        public void CockHammer(bool isManual)
        {
            m_isHammerCocked = true;
        }

        /// <summary>
        /// Steps to the next fire selector mode, after the last back to the first.
        /// </summary>
        public void ToggleFireSelector()
        {
            if (FireSelector_Modes == null || FireSelector_Modes.Length == 0)
            {
                return;
            }
            m_fireSelectorMode = (m_fireSelectorMode + 1) % FireSelector_Modes.Length;
        }

        public override void UpdateInteraction(FVRViveHand hand)
        {
            base.UpdateInteraction(hand);
            m_triggerFloat = hand.Input.TriggerFloat;
        }
    }

    public class ClosedBolt : MonoBehaviour
    {
        public enum BoltPos
        {
            Forward,
            Rear
        }

        public BoltPos CurPos;
        public Transform Point_Bolt_Forward;
        public Transform Point_Bolt_LockPoint;
        public Transform Point_Bolt_Rear;
        public Transform Point_Bolt_SafetyLock;
        public bool m_isBoltLocked;
        public float Speed_Forward;
        public float Speed_Rearward;
        public float SpringStiffness;
    }

    public class ClosedBoltHandle : MonoBehaviour
    {
        public float Speed_Forward;
    }

    /// <summary>
    /// An open-bolt gun. While held, UpdateControls reads the hand's trigger.
    /// </summary>
    public class OpenBoltReceiver : FVRFireArm
    {
        public enum FireSelectorModeType
        {
            Burst,
            SuperFastBurst
        }

        [System.Serializable]
        public class FireSelectorMode
        {
            public FireSelectorModeType ModeType;
        }

        public FVRFireArmChamber Chamber;
        public FireSelectorMode[] FireSelector_Modes;
        public OpenBoltReceiverBolt Bolt;
        public bool m_hasTriggerCycled;
        public bool m_isSeerEngaged;
        public float m_triggerFloat;
        public int m_fireSelectorMode;

        public int FireSelectorModeIndex
        {
            get { return m_fireSelectorMode; }
        }

        /// <summary>
        /// Reads the holding hand's trigger into m_triggerFloat.
        /// </summary>
        public void UpdateControls()
        {
            if (m_hand != null)
            {
                m_triggerFloat = m_hand.Input.TriggerFloat;
            }
        }

        public override void UpdateInteraction(FVRViveHand hand)
        {
            base.UpdateInteraction(hand);
            UpdateControls();
        }
    }

    public class OpenBoltReceiverBolt : MonoBehaviour
    {
        public Transform Point_Bolt_LockPoint;
        public Transform Point_Bolt_Rear;
        public float BoltSpeed_Forward;
        public float BoltSpeed_Rearward;
        public float BoltSpringStiffness;
    }

    /// <summary>
    /// A pistol. While held, its trigger follows the hand's.
    /// </summary>
    public class Handgun : FVRFireArm
    {
        public enum FireSelectorModeType
        {
            SemiAuto,
            Burst,
            Auto
        }

        [System.Serializable]
        public class FireSelectorMode
        {
            public FireSelectorModeType ModeType;
        }

        public FVRFireArmChamber Chamber;
        public FireSelectorMode[] FireSelectorModes;
        public HandgunSlide Slide;
        public Transform Barrel;
        public Transform Trigger;
        public bool HasFireSelector;
        public bool HasSafety;
        public bool HasTiltingBarrel;
        public bool HasTriggerReset;
        public bool IsSafetyEngaged;
        public bool IsSlideLockUp;
        public float m_triggerFloat;
        public int FireSelectorModeIndex;

        /// <summary>
        /// Fires the round in the chamber, if it is live; the slide then cycles and chambers the
        /// magazine's next round, if it has one.
        /// </summary>
        public void Fire()
        {
            if (Fire(Chamber, transform, true, 1f, -1f) && Magazine != null && Magazine.m_numRounds > 0)
            {
                Chamber.Autochamber(Magazine.LoadedRounds[0].LR_Class);
                Magazine.RemoveRound(0);
            }
        }

        /// <summary>
        /// Steps to the next fire selector mode, after the last back to the first.
        /// </summary>
        public void CycleFireSelector()
        {
            if (FireSelectorModes == null || FireSelectorModes.Length == 0)
            {
                return;
            }
            FireSelectorModeIndex = (FireSelectorModeIndex + 1) % FireSelectorModes.Length;
        }

        public void ToggleSafety()
        {
            IsSafetyEngaged = !IsSafetyEngaged;
        }

        public void ReleaseMag()
        {
            EjectMag();
        }

        /// <summary>
        /// Lowers the slide lock.
        /// </summary>
        public void DropSlideRelease()
        {
            IsSlideLockUp = false;
        }

        public override void UpdateInteraction(FVRViveHand hand)
        {
            base.UpdateInteraction(hand);
            m_triggerFloat = hand.Input.TriggerFloat;
        }
    }

    public class HandgunSlide : FVRInteractiveObject
    {
        public enum SlidePos
        {
            Forward,
            Rear
        }

        public SlidePos CurPos;
        public float m_slideZ_current;
        public float m_slideZ_forward;
        public float m_slideZ_lock;
    }

    /// <summary>
    /// A bolt-action rifle; dropping the hammer fires the chamber.
    /// </summary>
    public class BoltActionRifle : FVRFireArm
    {
        /// <summary>
        /// A fire selector position; the stand-in needs only how many there are.
        /// </summary>
        [System.Serializable]
        public class FireSelectorMode
        {
        }

        public FVRFireArmChamber Chamber;
        public Transform Trigger_Display;
        public FireSelectorMode[] FireSelector_Modes;
        public int m_fireSelectorMode;

        /// <summary>
        /// Cocked by working the bolt (the host sets it); dropping the hammer uncocks it.
        /// </summary>
        public bool m_isHammerCocked;

        /// <summary>
        /// A cocked hammer falls and fires the round in the chamber, if it is live.
        /// </summary>
        public void DropHammer()
        {
            if (!m_isHammerCocked)
            {
                return;
            }
            m_isHammerCocked = false;
            Fire(Chamber, transform, true, 1f, -1f);
        }

        /// <summary>
        /// Steps to the next fire selector mode, after the last back to the first.
        /// </summary>
        public void ToggleFireSelector()
        {
            if (FireSelector_Modes == null || FireSelector_Modes.Length == 0)
            {
                return;
            }
            m_fireSelectorMode = (m_fireSelectorMode + 1) % FireSelector_Modes.Length;
        }
    }

    /// <summary>
    /// A simple launcher; firing spends its chamber's round.
    /// </summary>
    public class SimpleLauncher : MonoBehaviour
    {
        public FVRFireArmChamber Chamber;

        public void Fire()
        {
            if (Chamber != null)
            {
                Chamber.SpendRound();
            }
        }
    }

    /// <summary>
    /// An underbarrel grenade launcher; firing spends its chamber's round.
    /// </summary>
    public class GP25 : MonoBehaviour
    {
        public FVRFireArmChamber Chamber;
        public Transform Trigger;
        public Vector2 TriggerRange;
        public bool m_safetyEngaged;

        public void Fire(bool firedFromInterface)
        {
            if (Chamber != null)
            {
                Chamber.SpendRound();
            }
        }
    }

    /// <summary>
    /// The bolt of an underbarrel closed-bolt weapon.
    /// </summary>
    public class AttachableClosedBolt : MonoBehaviour
    {
        public bool m_isBoltLocked;

        public void ReleaseBolt()
        {
            m_isBoltLocked = false;
        }
    }

    /// <summary>
    /// An underbarrel closed-bolt weapon.
    /// </summary>
    public class AttachableClosedBoltWeapon : MonoBehaviour
    {
        /// <summary>
        /// A fire selector position; the stand-in needs only how many there are.
        /// </summary>
        [System.Serializable]
        public class FireSelectorMode
        {
        }

        public FVRFireArmAttachmentInterface Interface;
        public bool HasBoltReleaseButton;
        public bool IsBoltReleaseButtonHeld;
        public FireSelectorMode[] FireSelector_Modes;
        public int m_fireSelectorMode;

        /// <summary>
        /// Steps to the next fire selector mode, after the last back to the first.
        /// </summary>
        public void ToggleFireSelector()
        {
            if (FireSelector_Modes == null || FireSelector_Modes.Length == 0)
            {
                return;
            }
            m_fireSelectorMode = (m_fireSelectorMode + 1) % FireSelector_Modes.Length;
        }
    }

    public class G11RecoilingSystem : MonoBehaviour
    {
        public float CurveSpeed;
    }

    public class G11Handle : MonoBehaviour
    {
    }
}
