/*
 * Scrolls a tread texture while the linked rigidbody moves. It detects motion by comparing this
 * object's world x position with its value from the previous frame.
 */
using FistVR;
using UnityEngine;

namespace EvviLia
{
    public class move_tracks : MonoBehaviour
    {
        /// <summary>
        /// Holds the world x position from the previous frame. It is refreshed at the end of every
        /// Update.
        /// </summary>
        private float originValue = 0;

        private float Speed = 0;

        public Rigidbody root;

        public MeshRenderer rend;

        private float HorSpeed = 0;

        private float VerSpeed = -1000;

        public float scrollSpeed = 0.5f;

        private float HorMin = 0;

        private float HorMax = 0;

        private float VerMin = -0.01f;

        private float VerMax = -0.02f;

        private void Start()
        {
            originValue = base.transform.position.x;
            Speed = root.velocity.magnitude;
        }

        private void Update()
        {
            // Both branches apply the same offset, so the texture scrolls whenever x changed this
            // frame and the body's speed is above 0.1. An unchanged x leaves the offset where it
            // was.
            if (originValue - base.transform.position.x > 0)
            {
                if (root.velocity.magnitude > 0.1)
                {
                    // The offset follows elapsed time, not distance travelled, so the direction of
                    // travel never changes the scroll direction: with scrollSpeed 0.5 at Time.time
                    // 10, the offset is 5.
                    float y = Time.time * scrollSpeed;
                    rend.material.SetTextureOffset("_MainTex", new Vector2(0, y));
                }

            }
            if (originValue - base.transform.position.x < 0)
            {
                if (root.velocity.magnitude > 0.1)
                {
                    float y2 = Time.time * scrollSpeed;
                    rend.material.SetTextureOffset("_MainTex", new Vector2(0, y2));
                }
            }
            originValue = base.transform.position.x;
        }
    }
}
