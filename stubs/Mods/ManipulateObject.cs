// Stand-in for the H3VRUtils mod's ManipulateObject component, written for this project's scripts to build and run; not the mod's code.
using UnityEngine;

namespace H3VRUtils.MonoScripts.VisualModifiers
{
    /// <summary>
    /// Moves a part with another; the scripts only switch it on and off through enabled.
    /// </summary>
    public class ManipulateObject : MonoBehaviour
    {
    }
}
