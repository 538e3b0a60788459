/*
 * Lets the lamp's two hinges swing only while it is held, mounted or in a quickbelt slot, and
 * rests them at 270 degrees on x otherwise. It also sizes its light from the flame's height.
 */
using FistVR;
using UnityEngine;

namespace PrineRen {
    public class OilLamp : MonoBehaviour {
        public FVRFireArmAttachment lamp;
        public WaggleJoint wag1;
        public WaggleJoint wag2;
        public GameObject flame;
        public Light light;

        void Start() {
        }
        void Update() {
            if (!lamp.m_isHeld && lamp.curMount == null && lamp.m_quickbeltSlot == null) {
                wag1.enabled = false;
                wag2.enabled = false;
                wag1.hingeGraphic.transform.localEulerAngles = new Vector3(270, 0, 0);
                wag2.hingeGraphic.transform.localEulerAngles = new Vector3(270, 0, 0);
            }
            else if (lamp.m_isHeld || lamp.curMount != null || lamp.m_quickbeltSlot != null) {
                wag1.enabled = true;
                wag2.enabled = true;
            }
            // A flame y scale of 0.5 gives range 5 and intensity 0.5.
            light.range = flame.transform.localScale.y * 10;
            light.intensity = flame.transform.localScale.y;
        }
    }
}
