// Stand-in for the rest of the game's types that the scripts use (FistVR): spray can, slingshot, wobble joint, spinner, aircraft target, written for this project's scripts to build and run; not the game's code.
using UnityEngine;

namespace FistVR
{
    public class HairsprayCan : FVRInteractiveObject
    {
        public Transform Muzzle;
        public bool m_isSpraying;
    }

    /// <summary>
    /// A slingshot; m_slungObject is what sits in its pouch.
    /// </summary>
    public class Slingshot : MonoBehaviour
    {
        public FVRPhysicalObject m_slungObject;
    }

    /// <summary>
    /// A dangling part that swings between two angle limits.
    /// </summary>
    public class WaggleJoint : MonoBehaviour
    {
        public Transform hingeGraphic;
        public float angleLimitLeft;
        public float angleLimitRight;
    }

    /// <summary>
    /// A spinner: turns its transform about its up axis while enabled.
    /// </summary>
    public class RotateOverTime : MonoBehaviour
    {
        private void Update()
        {
            transform.Rotate(new Vector3(0f, 90f * Time.deltaTime, 0f));
        }
    }

    /// <summary>
    /// An aircraft target; the radar finds it with FindObjectOfType.
    /// </summary>
    public class F18Steak : MonoBehaviour
    {
    }
}
