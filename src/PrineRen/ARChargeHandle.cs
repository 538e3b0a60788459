/*
 * Holds the charging handle back while the bolt is locked by zeroing its forward speed, and
 * restores handle1ForwardValue once the bolt releases.
 */
using FistVR;
using UnityEngine;

namespace PrineRen {
    public class ARChargeHandle : MonoBehaviour {
        public ClosedBoltHandle handle1;
        public ClosedBolt bolt;
        public float handle1ForwardValue;

        private void FixedUpdate() {
            if (bolt.m_isBoltLocked) {
                handle1.Speed_Forward = 0f;
            }
            else if (!bolt.m_isBoltLocked) {
                handle1.Speed_Forward = handle1ForwardValue;
            }
        }
    }
}
