// Stand-in for the Unity engine's player loop (UnityEngine): the host's part, which the tests and
// the example drive. It keeps the scene, steps frames calling the scripts' messages in Unity's order,
// delivers messages, presses keys and clicks buttons, and seeds Random. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // Implemented by components that the host drives each frame besides their messages (the game's
    // interactive objects, navigation agents).
    public interface IHostLoop
    {
        void HostFixedUpdate();
        void HostUpdate();
    }

    public static class Host
    {
        internal struct Invocation
        {
            public MonoBehaviour Target;
            public string Method;
            public float Time;

            public Invocation(MonoBehaviour target, string method, float time)
            {
                Target = target;
                Method = method;
                Time = time;
            }
        }

        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> s_invokes = new List<Invocation>();
        private static readonly List<KeyValuePair<Object, float>> s_destroys = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();

        // What Debug.Log and the messages' exceptions printed, in order.
        public static readonly List<string> Log = new List<string>();

        // Empties the scene and puts time, input, physics and the level back to their start.
        public static void Reset()
        {
            foreach (GameObject go in s_objects.ToArray())
                go.DestroyNow();
            s_objects.Clear();
            s_coroutines.Clear();
            s_invokes.Clear();
            s_destroys.Clear();
            Log.Clear();
            Time.Reset();
            Input.Reset();
            GUI.s_clicked.Clear();
            Application.s_loadedLevel = 0;
            Application.levelCount = 1;
            Physics.Reset();
            AudioListener.volume = 1f;
            Seed(0);
        }

        // Makes Random repeatable.
        public static void Seed(int seed)
        {
            Random.s_random = new System.Random(seed);
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
                Frame();
        }

        private static void Frame()
        {
            Time.BeginFrame();
            StartPending();
            // FixedUpdate, the hosts' fixed steps and one physics step of fixedDeltaTime run
            // exactly once per frame here, whereas Unity runs the fixed step zero or more times
            // per frame, depending on how much time has passed since the last one.
            Time.s_inFixedStep = true;
            Broadcast("FixedUpdate");
            foreach (IHostLoop loop in Live<IHostLoop>())
                Guard(loop.HostFixedUpdate, loop);
            Physics.Simulate(Time.fixedDeltaTime);
            Time.s_inFixedStep = false;
            StartPending();
            Broadcast("Update");
            foreach (IHostLoop loop in Live<IHostLoop>())
                Guard(loop.HostUpdate, loop);
            RunInvokes();
            RunCoroutines();
            Broadcast("LateUpdate");
            // OnGUI is called once per frame here, whereas Unity calls it once for each GUI event,
            // so at least twice per frame (layout and repaint). Clicks are then cleared, so a
            // label given to Click is seen by this single pass only.
            Broadcast("OnGUI");
            GUI.s_clicked.Clear();
            RunDestroys(false);
            Input.EndFrame();
        }

        // Sends a message to every script on the object, disabled ones included, as Unity does for
        // contacts (OnTriggerEnter, OnCollisionEnter, ...).
        public static void Send(GameObject go, string message, object arg = null)
        {
            if (!go.activeInHierarchy)
                return;
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                Call(mb, message, arg);
        }

        public static void Press(KeyCode key)
        {
            Input.Press(key);
        }

        public static void Release(KeyCode key)
        {
            Input.Release(key);
        }

        public static void PressMouse(int button)
        {
            Input.Press((KeyCode)(Input.Mouse0 + button));
        }

        public static void ReleaseMouse(int button)
        {
            Input.Release((KeyCode)(Input.Mouse0 + button));
        }

        // The next OnGUI pass sees a click on the button with this label.
        public static void Click(string label)
        {
            GUI.s_clicked.Add(label);
        }

        internal static List<T> Live<T>()
        {
            List<T> found = new List<T>();
            foreach (GameObject go in s_objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.m_components.ToArray())
                        if (c is T && (!(c is Behaviour) || ((Behaviour)c).enabled))
                            found.Add((T)(object)c);
            return found;
        }

        private static void StartPending()
        {
            foreach (MonoBehaviour mb in Live<MonoBehaviour>())
                if (!mb.m_started && !mb.m_destroyed && mb.isActiveAndEnabled)
                {
                    mb.m_started = true;
                    Call(mb, "Start");
                }
        }

        private static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in Live<MonoBehaviour>())
                if (mb.m_started && mb.isActiveAndEnabled)
                    Call(mb, message);
        }

        private static void RunInvokes()
        {
            foreach (Invocation inv in s_invokes.ToArray())
            {
                if (inv.Time > Time.time)
                    continue;
                s_invokes.Remove(inv);
                if (inv.Target)
                    Call(inv.Target, inv.Method);
            }
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine c in s_coroutines.ToArray())
            {
                if (!c.m_owner || !c.m_owner.gameObject.activeInHierarchy)
                {
                    s_coroutines.Remove(c);
                    continue;
                }
                bool more = false;
                Guard(() => more = c.Step(), c.m_owner);
                if (!more)
                    s_coroutines.Remove(c);
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        private static void RunDestroys(bool all)
        {
            foreach (KeyValuePair<Object, float> pair in s_destroys.ToArray())
            {
                if (!all && pair.Value > Time.time)
                    continue;
                s_destroys.Remove(pair);
                if (pair.Key)
                    pair.Key.DestroyNow();
            }
        }

        // Awake, then OnEnable, as a component comes alive in an active object.
        internal static void Awaken(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.m_awoken)
                return;
            mb.m_awoken = true;
            Call(mb, "Awake");
            if (mb.enabled && !mb.m_destroyed && mb.gameObject.activeInHierarchy)
                Call(mb, "OnEnable");
        }

        internal static List<GameObject> ActiveIn(GameObject root)
        {
            List<GameObject> active = new List<GameObject>();
            Collect(root, active);
            return active;
        }

        private static void Collect(GameObject go, List<GameObject> active)
        {
            if (!go.activeInHierarchy)
                return;
            active.Add(go);
            foreach (Transform child in go.transform.m_children)
                Collect(child.gameObject, active);
        }

        // Calls Awake/OnEnable on what became active and OnDisable on what became inactive.
        internal static void ActivationChanged(List<GameObject> before, GameObject root)
        {
            List<GameObject> after = ActiveIn(root);
            foreach (GameObject go in before)
                if (!after.Contains(go))
                    foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                        if (mb.m_awoken && mb.enabled)
                            Call(mb, "OnDisable");
            foreach (GameObject go in after)
                if (!before.Contains(go))
                    foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                    {
                        if (!mb.m_awoken)
                            Awaken(mb);
                        else if (mb.enabled)
                            Call(mb, "OnEnable");
                    }
        }

        internal static Object[] FindObjects(Type type, bool includeInactive)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in s_objects.ToArray())
            {
                if (go.m_destroyed || (!includeInactive && !go.activeInHierarchy))
                    continue;
                if (type.IsInstanceOfType(go))
                    found.Add(go);
                foreach (Component c in go.m_components)
                    if (!c.m_destroyed && type.IsInstanceOfType(c))
                        found.Add(c);
            }
            Array array = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++)
                array.SetValue(found[i], i);
            return (Object[])array;
        }

        // Calls a script's message by name, whatever its access; an exception is logged and the
        // frame goes on, as in Unity.
        internal static void Call(object target, string message, object arg = null)
        {
            MethodInfo m = Find(target.GetType(), message, arg != null);
            if (m != null)
                Guard(() => m.Invoke(target, m.GetParameters().Length == 0 ? null : new object[] { arg }), target);
        }

        // What the engine does with an exception from a script: logs it and goes on.
        private static void Guard(Action action, object target)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                Log.Add("Exception: " + inner.GetType().Name + ": " + inner.Message + " in " + target.GetType().Name);
            }
        }

        private static MethodInfo Find(Type type, string message, bool withArg)
        {
            string key = type.FullName + ":" + message + ":" + withArg;
            MethodInfo found;
            if (s_methods.TryGetValue(key, out found))
                return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(flags))
                    if (m.Name == message && m.GetParameters().Length <= (withArg ? 1 : 0))
                    {
                        found = m;
                        break;
                    }
            s_methods[key] = found;
            return found;
        }
    }
}
