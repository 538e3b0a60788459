// Stand-in for the Unity engine's rendering, audio, animation and particle types (UnityEngine),
// written so that this project's scripts build and run outside the engine. Not Unity's code. They keep
// state that can be read back; no image, sound or animation is produced.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();

        // The shaders that the build holds; the host adds them.
        public static readonly HashSet<string> Available = new HashSet<string>();

        // Null when no shader has that name, as in Unity.
        public static Shader Find(string name)
        {
            if (!Available.Contains(name))
                return null;
            Shader s = new Shader();
            s.name = name;
            return s;
        }

        public static int PropertyToID(string name)
        {
            int id;
            if (!s_ids.TryGetValue(name, out id))
            {
                id = s_ids.Count + 1;
                s_ids[name] = id;
            }
            return id;
        }
    }

    public class Texture : Object
    {
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// The depth and format arguments are ignored in this stub, whereas Unity's RenderTexture
        /// keeps both.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; private set; }
        public int height { get; private set; }
        public bool created { get; private set; }

        public bool Create()
        {
            created = true;
            return true;
        }
    }

    public class Material : Object
    {
        private Dictionary<int, float> m_floats = new Dictionary<int, float>();
        private Dictionary<int, Texture> m_textures = new Dictionary<int, Texture>();
        private Dictionary<int, Vector2> m_offsets = new Dictionary<int, Vector2>();

        public Material(Shader shader)
        {
            this.shader = shader;
            color = new Color(1f, 1f, 1f, 1f);
        }

        public Shader shader { get; private set; }
        public Color color { get; set; }

        public void SetFloat(string name, float value)
        {
            SetFloat(Shader.PropertyToID(name), value);
        }

        public void SetFloat(int nameID, float value)
        {
            m_floats[nameID] = value;
        }

        public float GetFloat(string name)
        {
            float value;
            m_floats.TryGetValue(Shader.PropertyToID(name), out value);
            return value;
        }

        public void SetTexture(string name, Texture value)
        {
            m_textures[Shader.PropertyToID(name)] = value;
        }

        public Texture GetTexture(string name)
        {
            Texture value;
            m_textures.TryGetValue(Shader.PropertyToID(name), out value);
            return value;
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            m_offsets[Shader.PropertyToID(name)] = value;
        }

        public Vector2 GetTextureOffset(string name)
        {
            Vector2 value;
            m_offsets.TryGetValue(Shader.PropertyToID(name), out value);
            return value;
        }

        internal override Object CloneAsset()
        {
            Material copy = (Material)base.CloneAsset();
            copy.m_floats = new Dictionary<int, float>(m_floats);
            copy.m_textures = new Dictionary<int, Texture>(m_textures);
            copy.m_offsets = new Dictionary<int, Vector2>(m_offsets);
            return copy;
        }
    }

    public class Renderer : Component
    {
        private Material m_material;

        public bool enabled { get; set; } = true;

        public Material material
        {
            // The first read creates a new material with no shader, whereas Unity's
            // Renderer.material returns a per-renderer copy of the shared material.
            get { return m_material ?? (m_material = new Material(null)); }
            set { m_material = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        private readonly Vector3[] m_positions = new Vector3[2];

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;

        public void SetPosition(int index, Vector3 position)
        {
            // The stub always holds exactly two points and has no positionCount to change that,
            // unlike Unity's LineRenderer, so an index of 2 or more throws
            // IndexOutOfRangeException here.
            m_positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            return m_positions[index];
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public RenderTexture targetTexture { get; set; }
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
    }

    public class TextMesh : Component
    {
        public string text { get; set; }
    }

    public class Cloth : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.length = (float)lengthSamples / frequency;
            return clip;
        }
    }

    public class AudioSource : Behaviour
    {
        private bool m_playing;
        private bool m_paused;
        private float m_started;
        private float m_pausedAt;

        public AudioClip clip { get; set; }
        public float pitch { get; set; } = 1f;
        public float volume { get; set; } = 1f;

        // From Play until the clip's length has passed (at the pitch), unless paused or stopped.
        public bool isPlaying
        {
            get
            {
                if (!m_playing || m_paused || clip == null)
                    return false;
                float rate = Math.Abs(pitch);
                return rate > 0f && (Time.time - m_started) * rate < clip.length;
            }
        }

        public void Play()
        {
            m_playing = true;
            m_paused = false;
            m_started = Time.time;
        }

        public void Stop()
        {
            m_playing = false;
            m_paused = false;
        }

        public void Pause()
        {
            if (m_playing && !m_paused)
            {
                m_paused = true;
                m_pausedAt = Time.time;
            }
        }

        public void UnPause()
        {
            if (m_paused)
            {
                m_paused = false;
                m_started += Time.time - m_pausedAt;
            }
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency { get; set; } = 5000f;
    }

    public class AnimationClip : Object
    {
    }

    public enum AvatarIKGoal
    {
        LeftFoot = 0,
        RightFoot = 1,
        LeftHand = 2,
        RightHand = 3,
    }

    public struct AnimatorStateInfo
    {
        private readonly string m_tag;

        // Built by the host for the state it puts the animator in.
        public AnimatorStateInfo(string tag, float normalizedTime)
        {
            m_tag = tag;
            this.normalizedTime = normalizedTime;
        }

        public float normalizedTime { get; private set; }

        public bool IsTag(string tag)
        {
            return m_tag == tag;
        }
    }

    public class Animator : Behaviour
    {
        private Dictionary<string, float> m_floats = new Dictionary<string, float>();
        private Dictionary<string, bool> m_bools = new Dictionary<string, bool>();
        private Dictionary<int, float> m_weights = new Dictionary<int, float>();
        private Dictionary<AvatarIKGoal, float> m_ikWeights = new Dictionary<AvatarIKGoal, float>();

        // The triggers set and not yet consumed by a transition.
        public readonly HashSet<string> Triggers = new HashSet<string>();

        public float speed { get; set; } = 1f;

        public void SetFloat(string name, float value)
        {
            m_floats[name] = value;
        }

        public float GetFloat(string name)
        {
            float value;
            m_floats.TryGetValue(name, out value);
            return value;
        }

        public void SetBool(string name, bool value)
        {
            m_bools[name] = value;
        }

        public bool GetBool(string name)
        {
            bool value;
            m_bools.TryGetValue(name, out value);
            return value;
        }

        public void SetTrigger(string name)
        {
            // Nothing in this stub removes a name from Triggers once set, whereas Unity resets a
            // trigger when a transition consumes it.
            Triggers.Add(name);
        }

        public void SetLayerWeight(int layerIndex, float weight)
        {
            m_weights[layerIndex] = weight;
        }

        public float GetLayerWeight(int layerIndex)
        {
            float value;
            return m_weights.TryGetValue(layerIndex, out value) ? value : layerIndex == 0 ? 1f : 0f;
        }

        public void SetIKPositionWeight(AvatarIKGoal goal, float value)
        {
            m_ikWeights[goal] = Mathf.Clamp01(value);
        }

        public float GetIKPositionWeight(AvatarIKGoal goal)
        {
            float value;
            m_ikWeights.TryGetValue(goal, out value);
            return value;
        }

        // No state machine runs here, so every layer is in a plain state.
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // Returns a default struct for any layer index, so normalizedTime is 0 and IsTag is
            // false for any non-null tag. Unity reports the layer's actual current state.
            return new AnimatorStateInfo();
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public enum ParticleSystemSimulationSpace
    {
        Local = 0,
        World = 1,
    }

    public class ParticleSystem : Component
    {
        private Particle[] m_particles = new Particle[0];
        private Color m_startColor = new Color(1f, 1f, 1f, 1f);
        private ParticleSystemSimulationSpace m_space;

        public bool isPlaying { get; private set; }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(particles.Length, m_particles.Length);
            Array.Copy(m_particles, particles, n);
            return n;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            m_particles = new Particle[size];
            Array.Copy(particles, m_particles, size);
        }

        // A copy that writes through to its system, as Unity's module does.
        public struct MainModule
        {
            private readonly ParticleSystem m_system;

            internal MainModule(ParticleSystem system)
            {
                m_system = system;
            }

            public MinMaxGradient startColor
            {
                get { return new MinMaxGradient(m_system.m_startColor); }
                set { m_system.m_startColor = value.color; }
            }

            public ParticleSystemSimulationSpace simulationSpace
            {
                get { return m_system.m_space; }
                set { m_system.m_space = value; }
            }
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color)
            {
                this.color = color;
            }

            public Color color { get; set; }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
        }
    }
}
