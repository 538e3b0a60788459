/*
 * Each physics step, enables the collider exactly while the reference object is itself active.
 */
using UnityEngine;
using FistVR;

namespace PrineRen
{
    public class EnableOnAttach : MonoBehaviour
    {
        public GameObject refobj;

        public Collider col;

        void FixedUpdate()
        {
            col.enabled = refobj.activeSelf;
        }
    }
}
