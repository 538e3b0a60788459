// Stand-in for the game's managers, scene, player and sound types (FistVR), written for this project's scripts to build and run; not the game's code.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FistVR
{
    /// <summary>
    /// The game manager: the current scene's settings, player body and movement manager, which
    /// the host sets up.
    /// </summary>
    public static class GM
    {
        public static FVRSceneSettings CurrentSceneSettings;
        public static FVRPlayerBody CurrentPlayerBody;
        public static FVRMovementManager CurrentMovementManager;
    }

    /// <summary>
    /// The sound manager. No sound is produced: each call is kept in Played, oldest first.
    /// </summary>
    public static class SM
    {
        public static List<(FVRPooledAudioType Type, AudioEvent ClipSet, Vector3 Position, Vector2 Volume, Vector2 Pitch, float Delay)> Played
            = new List<(FVRPooledAudioType Type, AudioEvent ClipSet, Vector3 Position, Vector2 Volume, Vector2 Pitch, float Delay)>();

        public static void PlayCoreSound(FVRPooledAudioType type, AudioEvent ClipSet, Vector3 pos)
        {
            Played.Add((type, ClipSet, pos, ClipSet != null ? ClipSet.VolumeRange : default(Vector2), ClipSet != null ? ClipSet.PitchRange : default(Vector2), 0f));
        }

        public static void PlayCoreSoundDelayedOverrides(FVRPooledAudioType type, AudioEvent ClipSet, Vector3 pos, Vector2 vol, Vector2 pitch, float delay)
        {
            Played.Add((type, ClipSet, pos, vol, pitch, delay));
        }

        public static void PlayGenericSound(AudioEvent ClipSet, Vector3 pos)
        {
            PlayCoreSound(FVRPooledAudioType.Generic, ClipSet, pos);
        }
    }

    /// <summary>
    /// The kinds of pooled sound. Only the names the scripts use are declared, numbered in
    /// declaration order; other numbers (such as the 10 that CBLauncher casts) pass through.
    /// </summary>
    public enum FVRPooledAudioType
    {
        GunShot,
        Impact,
        ImpactHeavyMetal,
        Generic,
        GenericClose,
        EnvironmentSmall,
        NPCFootstep,
        NPCVoice,
        UIChirp
    }

    /// <summary>
    /// A set of clips with the volume and pitch ranges they play at.
    /// </summary>
    [System.Serializable]
    public class AudioEvent
    {
        public Vector2 PitchRange = new Vector2(1f, 1f);
        public Vector2 VolumeRange = new Vector2(1f, 1f);
    }

    /// <summary>
    /// The item manager: spawner ids for the item prefabs the host registers in SpawnerPrefabs.
    /// </summary>
    public static class IM
    {
        public static Dictionary<string, GameObject> SpawnerPrefabs = new Dictionary<string, GameObject>();

        /// <summary>
        /// The spawner id of a registered item; null for an id nobody registered.
        /// </summary>
        public static ItemSpawnerID GetSpawnerID(string id)
        {
            if (id == null || !SpawnerPrefabs.ContainsKey(id))
            {
                return null;
            }
            ItemSpawnerID spawnerID = new ItemSpawnerID();
            spawnerID.ItemID = id;
            return spawnerID;
        }
    }

    /// <summary>
    /// Names one spawnable item.
    /// </summary>
    public class ItemSpawnerID : ScriptableObject
    {
        public string ItemID;
    }

    /// <summary>
    /// Spawns items. Works on an instance made with new, as the scripts make it.
    /// </summary>
    public class ItemSpawnerV2 : MonoBehaviour
    {
        /// <summary>
        /// Spawns the prefab registered for id at point; an unknown id spawns nothing.
        /// </summary>
        public IEnumerator SpawnItemsToRayPoint(ItemSpawnerID id, Vector3 point)
        {
            GameObject prefab;
            if (id != null && id.ItemID != null && IM.SpawnerPrefabs.TryGetValue(id.ItemID, out prefab) && prefab != null)
            {
                Instantiate(prefab, point, Quaternion.identity);
            }
            yield break;
        }
    }

    /// <summary>
    /// An item definition: gives the prefab the host put in Prefab.
    /// </summary>
    public class FVRObject : ScriptableObject
    {
        public GameObject Prefab;

        public GameObject GetGameObject()
        {
            return Prefab;
        }
    }

    /// <summary>
    /// Runs the game's coroutines. Here a routine is run through at once, nested routines
    /// included, since nothing the scripts hand it waits on a later frame.
    /// </summary>
    public static class AnvilManager
    {
        public static void Run(IEnumerator routine)
        {
            if (routine == null)
            {
                return;
            }
            while (routine.MoveNext())
            {
                IEnumerator inner = routine.Current as IEnumerator;
                if (inner != null)
                {
                    Run(inner);
                }
            }
        }
    }

    /// <summary>
    /// The scene's settings and its events.
    /// </summary>
    public class FVRSceneSettings : MonoBehaviour
    {
        public delegate void ShotFired(FVRFireArm firearm);

        public delegate void SosigGunFired(SosigWeapon weapon);

        public delegate void PlayerTookDamage(float percentOfLife);

        public event ShotFired ShotFiredEvent;

        public event SosigGunFired SosiggunFiredEvent;

        public event PlayerTookDamage PlayerTookDamageEvent;

        public bool DoesDamageGetRegistered = true;

        public void OnShotFired(FVRFireArm firearm)
        {
            if (ShotFiredEvent != null)
            {
                ShotFiredEvent(firearm);
            }
        }

        public void OnSosigGunFired(SosigWeapon weapon)
        {
            if (SosiggunFiredEvent != null)
            {
                SosiggunFiredEvent(weapon);
            }
        }

        public void OnPlayerTookDamage(float percentOfLife)
        {
            if (PlayerTookDamageEvent != null)
            {
                PlayerTookDamageEvent(percentOfLife);
            }
        }

        /// <summary>
        /// Tells the scene a powerup was used; nothing in the stand-in listens.
        /// </summary>
        public void OnPowerupUse(PowerupType type)
        {
        }
    }

    public enum PowerupType
    {
        Invincibility,
        MuscleMeat,
        QuadDamage,
        Regen
    }

    public enum PowerUpIntensity
    {
        Low,
        Medium,
        High
    }

    public enum PowerUpDuration
    {
        Full,
        Short,
        VeryShort
    }

    /// <summary>
    /// The player's body: head and hands, health, quickbelt slots and powers.
    /// </summary>
    public class FVRPlayerBody : MonoBehaviour
    {
        public Transform Head;
        public Transform LeftHand;
        public Transform RightHand;
        public float Health;
        public float m_startingHealth;
        public int m_playerIFF;
        public List<FVRQuickBeltSlot> QBSlots_Added = new List<FVRQuickBeltSlot>();
        public List<FVRQuickBeltSlot> QBSlots_Internal = new List<FVRQuickBeltSlot>();

        /// <summary>
        /// Every ActivatePower call, oldest first.
        /// </summary>
        public List<(PowerupType Type, PowerUpIntensity Intensity, PowerUpDuration Duration, bool IsPuke, bool IsInverted, float DurationOverride)> ActivatedPowers
            = new List<(PowerupType Type, PowerUpIntensity Intensity, PowerUpDuration Duration, bool IsPuke, bool IsInverted, float DurationOverride)>();

        public float GetMaxHealthPlayerRaw()
        {
            return m_startingHealth;
        }

        public void ActivatePower(PowerupType type, PowerUpIntensity intensity, PowerUpDuration d, bool isPuke, bool isInverted, float DurationOverride)
        {
            ActivatedPowers.Add((type, intensity, d, isPuke, isInverted, DurationOverride));
        }

        /// <summary>
        /// The player dies and comes back at full health.
        /// </summary>
        public void KillPlayer(bool KilledSelf)
        {
            Health = GetMaxHealthPlayerRaw();
        }
    }

    /// <summary>
    /// The player's rig: head, hands and the velocity a blast gives it.
    /// </summary>
    public class FVRMovementManager : MonoBehaviour
    {
        public FVRViveHand[] Hands;
        public Transform Head;
        public Transform LeftHand;
        public Transform RightHand;
        public Vector3 Velocity;

        /// <summary>
        /// Launches the player along dir at vel.
        /// </summary>
        public void Blast(Vector3 dir, float vel, bool forceBlast)
        {
            Velocity = dir * vel;
        }
    }
}
