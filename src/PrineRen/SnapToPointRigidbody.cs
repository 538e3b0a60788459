/*
 * Pulls a rigidbody toward the snapTo transform, then locks it there as kinematic, and destroys
 * the object once the target is gone. dropTimer reaches 1 after half of snapTime, and the pull
 * grows steeply until that lock.
 */
using System;
using UnityEngine;

namespace PrineRen
{
    public class SnapToPointRigidbody : MonoBehaviour
    {
        public void Start()
        {
            body = GetComponent<Rigidbody>();
        }

        public void FixedUpdate()
        {
            if (snapTo == null)
            {
                Destroy(gameObject);
                return;
            }
            // With snapTime 2, dropTimer grows by one per second and passes 1 after about one
            // second.
            dropTimer += Time.deltaTime / (snapTime / 2f);
            body.isKinematic = (dropTimer > 1f);
            if (dropTimer > 1f)
            {
                transform.position = snapTo.position;
                transform.rotation = snapTo.rotation;
            }
            else
            {
                // pull rises from 1 at dropTimer 0 to 35 at dropTimer 1, so the lerp factors climb
                // sharply as the lock nears.
                float pull = Mathf.Pow(35f, dropTimer);
                body.velocity = Vector3.Lerp(body.velocity, Vector3.zero, Time.fixedDeltaTime * 4f);
                if (body.useGravity)
                {
                    // A force opposite to gravity is added while the body is being pulled.
                    body.AddForce(-Physics.gravity);
                }
                transform.position = Vector3.Lerp(transform.position, snapTo.position, Time.fixedDeltaTime * pull * 3f);
                transform.rotation = Quaternion.Slerp(transform.rotation, snapTo.rotation, Time.fixedDeltaTime * pull * 2f);
            }
        }

        public Transform snapTo;

        [NonSerialized]
        private Rigidbody body;

        [NonSerialized]
        private float dropTimer;

        public float snapTime = 2f;
    }
}
