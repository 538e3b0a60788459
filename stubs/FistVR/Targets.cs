// Stand-in for the game's damage, target, NPC and grenade types (FistVR), written for this project's scripts to build and run; not the game's code.
using System.Collections.Generic;
using UnityEngine;

namespace FistVR
{
    /// <summary>
    /// One hit: its class, where and how it struck, how much and from which team.
    /// </summary>
    [System.Serializable]
    public class Damage
    {
        public enum DamageClass
        {
            Other,
            Projectile,
            Melee,
            Explosive
        }

        public DamageClass Class;
        public Vector3 hitNormal;
        public Vector3 point;
        public Vector3 strikeDir;
        public float Dam_Blunt;
        public float Dam_TotalKinetic;
        public int Source_IFF;
    }

    /// <summary>
    /// Something that takes damage.
    /// </summary>
    public interface IFVRDamageable
    {
        void Damage(Damage dam);
    }

    /// <summary>
    /// A steel plate that rings when hit.
    /// </summary>
    public class ReactiveSteelTarget : MonoBehaviour, IFVRDamageable
    {
        /// <summary>
        /// A hit rings the plate.
        /// </summary>
        public void Damage(Damage dam)
        {
            PlayHitSound(1f);
        }

        /// <summary>
        /// Plays the ring through SM at the plate, at soundMultiplier times full volume.
        /// </summary>
        public void PlayHitSound(float soundMultiplier)
        {
            SM.PlayCoreSoundDelayedOverrides(FVRPooledAudioType.ImpactHeavyMetal, null, transform.position, new Vector2(soundMultiplier, soundMultiplier), new Vector2(1f, 1f), 0f);
        }
    }

    /// <summary>
    /// A sausage NPC: its body parts, its state and its team.
    /// </summary>
    public class Sosig : MonoBehaviour
    {
        public enum SosigBodyState
        {
            Alive,
            Dead
        }

        public List<SosigLink> Links = new List<SosigLink>();
        public SosigBodyState BodyState;
        public AIEntity E;

        public int GetIFF()
        {
            return E.IFFCode;
        }
    }

    /// <summary>
    /// One body part of a sosig.
    /// </summary>
    public class SosigLink : MonoBehaviour
    {
        public Sosig S;
    }

    public class SosigWeapon : MonoBehaviour
    {
    }

    /// <summary>
    /// What the AI sees of an agent: its team.
    /// </summary>
    public class AIEntity : MonoBehaviour
    {
        public int IFFCode;
    }

    /// <summary>
    /// The teams of a team-match scene.
    /// </summary>
    public class MF_TeamManager : MonoBehaviour
    {
        public List<int> IFFsBlue = new List<int>();
        public List<int> IFFsRed = new List<int>();
    }

    public class PinnedGrenade : FVRPhysicalObject
    {
        public bool m_isFused;
        public bool m_isLeverReleased;
        public bool m_isPinPulled;
    }

    public class PinnedGrenadePin : MonoBehaviour
    {
    }
}
