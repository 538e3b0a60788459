/*
 * Destroys the four rig objects when this component is destroyed, tying their lifetime to it;
 * Start and Update do nothing.
 */
using UnityEngine;

namespace PrineRen
{
    public class deleterig : MonoBehaviour
    {
        private void Start()
        {
        }

        private void Update()
        {
        }

        private void OnDestroy()
        {
            Destroy(rig1);
            Destroy(rig2);
            Destroy(rig3);
            Destroy(rig4);
        }

        public GameObject rig1;

        public GameObject rig2;

        public GameObject rig3;

        public GameObject rig4;
    }
}
