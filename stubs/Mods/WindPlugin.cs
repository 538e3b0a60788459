// Stand-in for the visSpace wind mod's WindPlugin, written for this project's scripts to build and run; not the mod's code.
using UnityEngine;

namespace visSpace
{
    /// <summary>
    /// The wind now blowing: a steady part and a gust, which the host sets.
    /// </summary>
    public static class WindPlugin
    {
        public static Vector3 WindVector;
        public static Vector3 ActiveGustVector;
    }
}
