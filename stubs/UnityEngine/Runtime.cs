// Stand-in for the Unity engine's runtime services (UnityEngine: Time, Debug, Input, GUI, Screen,
// Application, Resources, attributes; UnityEngine.SceneManagement), written so that this project's
// scripts build and run outside the engine. Not Unity's code. Input and clicks come from the Host.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        internal static bool s_inFixedStep;
        private static float s_time;

        public static float fixedDeltaTime { get; set; }

        // Inside FixedUpdate this is the fixed step, as in Unity; one frame is one fixed step here.
        public static float deltaTime
        {
            get { return fixedDeltaTime; }
        }

        public static float time
        {
            get { return s_time; }
        }

        internal static void Reset()
        {
            s_time = 0f;
            fixedDeltaTime = 0.02f;
        }

        internal static void BeginFrame()
        {
            s_time += fixedDeltaTime;
        }

        static Time()
        {
            Reset();
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Host.Log.Add(message == null ? "Null" : message.ToString());
        }

        public static void LogError(object message)
        {
            Host.Log.Add("Error: " + message);
        }

        /// <summary>
        /// Draws nothing here, nor does DrawRay; Unity shows both in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
        {
        }
    }

    public enum KeyCode
    {
        None = 0,
        UpArrow = 273,
        DownArrow = 274,
        Mouse0 = 323,
    }

    public static class Input
    {
        internal const int Mouse0 = (int)KeyCode.Mouse0;
        private static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();

        internal static void Press(KeyCode key)
        {
            if (s_held.Add(key))
                s_down.Add(key);
        }

        internal static void Release(KeyCode key)
        {
            s_held.Remove(key);
        }

        internal static void EndFrame()
        {
            s_down.Clear();
        }

        internal static void Reset()
        {
            s_held.Clear();
            s_down.Clear();
        }

        public static bool GetKey(KeyCode key)
        {
            return s_held.Contains(key);
        }

        // True in the one frame after the key went down.
        public static bool GetKeyDown(KeyCode key)
        {
            return s_down.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return s_held.Contains((KeyCode)(Mouse0 + button));
        }
    }

    public class GUI
    {
        internal static readonly List<string> s_clicked = new List<string>();

        public static void Box(Rect position, string text)
        {
        }

        /// <summary>
        /// True once for each queued click whose label equals text, and that entry is removed;
        /// nothing is drawn, unlike Unity.
        /// </summary>
        public static bool Button(Rect position, string text)
        {
            return s_clicked.Remove(text);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080, where Unity reports the real screen height.
        /// </summary>
        public static int height
        {
            get { return 1080; }
        }
    }

    public static class Application
    {
        internal static int s_loadedLevel;

        /// <summary>
        /// Always true, where Unity gives false in the editor outside Play mode.
        /// </summary>
        public static bool isPlaying
        {
            get { return true; }
        }

        public static int loadedLevel
        {
            get { return s_loadedLevel; }
        }

        // How many scenes the build holds; the host sets it.
        public static int levelCount { get; set; }

        /// <summary>
        /// Loads no scene content and only destroys every hosted object; Unity creates the new
        /// scene's objects.
        /// </summary>
        public static void LoadLevel(int index)
        {
            if (index < 0 || index >= levelCount)
                throw new ArgumentException("Scene with build index " + index + " couldn't be loaded.");
            s_loadedLevel = index;
            foreach (GameObject go in Host.s_objects.ToArray())
                Object.Destroy(go);
        }
    }

    public static class Resources
    {
        // Every object of the type, inactive ones too, in an array of that type.
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            return Host.FindObjects(type, true);
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type m_Type;

        public RequireComponent(Type t)
        {
            m_Type = t;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex)
        {
            Application.LoadLevel(sceneBuildIndex);
        }
    }
}
