// Stand-in for the Unity engine's UI and navigation types (UnityEngine.UI, UnityEngine.AI), and the
// namespaces that the scripts only import (UnityEngine.Events, .EventSystems, .Assertions), written so
// that this project's scripts build and run outside the engine. Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text { get; set; }
    }

    public class GridLayoutGroup : MonoBehaviour
    {
    }
}

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; internal set; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        // Walkable ground that the host lays down, as boxes (centre, size).
        public static readonly List<Bounds> Walkable = new List<Bounds>();

        // The nearest walkable point within maxDistance of the source.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit();
            float best = float.PositiveInfinity;
            foreach (Bounds b in Walkable)
            {
                Vector3 min = b.center - b.size / 2f, max = b.center + b.size / 2f;
                Vector3 p = new Vector3(Mathf.Clamp(sourcePosition.x, min.x, max.x), Mathf.Clamp(sourcePosition.y, min.y, max.y), Mathf.Clamp(sourcePosition.z, min.z, max.z));
                float d = Vector3.Distance(p, sourcePosition);
                if (d <= maxDistance && d < best)
                {
                    best = d;
                    hit.position = p;
                }
            }
            return !float.IsPositiveInfinity(best);
        }
    }

    // Moves straight to its destination at its speed, each frame.
    public class NavMeshAgent : Behaviour, IHostLoop
    {
        private Vector3 m_destination;
        private bool m_hasPath;

        public float speed { get; set; } = 3.5f;
        public float stoppingDistance { get; set; }

        public float remainingDistance
        {
            get { return m_hasPath ? Vector3.Distance(transform.position, m_destination) : 0f; }
        }

        public bool SetDestination(Vector3 target)
        {
            m_destination = target;
            m_hasPath = true;
            return true;
        }

        void IHostLoop.HostFixedUpdate()
        {
        }

        void IHostLoop.HostUpdate()
        {
            if (m_hasPath)
                transform.position = Vector3.MoveTowards(transform.position, m_destination, speed * Time.deltaTime);
        }
    }
}

namespace UnityEngine.Events
{
    internal static class NamespaceMarker
    {
    }
}

namespace UnityEngine.EventSystems
{
    internal static class NamespaceMarker
    {
    }
}

namespace UnityEngine.Assertions
{
    internal static class NamespaceMarker
    {
    }
}
