/*
 * Spins a wheel object about its local x axis while the linked rigidbody moves, detecting motion
 * from a change in this object's world z position since the previous frame.
 */
using FistVR;
using UnityEngine;

namespace EvviLia
{
    public class move_wheels : MonoBehaviour
    {
        private float originValue = 0;

        public GameObject rot;

        private float Speed = 0;

        public Rigidbody root;

        private void Start()
        {
            originValue = base.transform.position.z;
            Speed = root.velocity.magnitude;
        }

        private void Update()
        {
            // A change of z in either direction gives the same rotation of 500 degrees per second,
            // provided speed is above 0.1; at 60 fps that is about 8.3 degrees per frame.
            if (originValue - base.transform.position.z > 0f)
            {
                if (root.velocity.magnitude > 0.1)
                {
                    rot.transform.Rotate(Vector3.right * Time.deltaTime * 500f);
                }

            }
            if (originValue - base.transform.position.z < 0f)
            {
                if (root.velocity.magnitude > 0.1)
                {
                    rot.transform.Rotate(Vector3.right * Time.deltaTime * 500f);
                }
            }
            // This is stored last, so the next frame compares against this frame's z.
            originValue = base.transform.position.z;
        }
    }
}
