/*
 * Drives a turret's animator flags from whether it is held and from raycasts along its local
 * forward axis against layers in lm. When it is not held, a ray from the bottom point decides
 * whether it stands. Short rays from the top, left, right and rear points then choose between
 * falling over and being in the air.
 */
using UnityEngine;
using FistVR;
using BepInEx;
namespace PrineRen
{
    public class FrankenTurret : MonoBehaviour
    {
        public Animator ani;
        public FVRPhysicalObject obj;
        public LayerMask lm;
        public Transform bottom;
        public Transform top;
        public Transform left;
        public Transform right;
        public Transform rear;
        /// <summary>
        /// Reach of the bottom ray, so ground up to 0.5 units away still counts as standing.
        /// </summary>
        public float length = 0.5f;
        /// <summary>
        /// Reach of the four side rays, so a side only counts when it is almost touching something.
        /// </summary>
        public float lengthshort = 0.05f;



        void Start()
        {

        }

        void Update()
        {
            RaycastHit hit;

            if (obj.m_isHeld)
            {
                ani.SetBool("Grabbed", true);
                ani.SetBool("InTheAir", false);
                ani.SetBool("FallOver", false);
            }
            else
            {
                ani.SetBool("Grabbed", false);
                // A bottom hit is checked first and wins, so an upright turret leaning on a wall
                // is not marked as fallen over.
                if (Physics.Raycast(bottom.position, transform.TransformDirection(Vector3.forward), out hit, length, lm))
                {
                    ani.SetBool("InTheAir", false);
                    ani.SetBool("FallOver", false);
                }
                else if (Physics.Raycast(top.position, transform.TransformDirection(Vector3.forward), out hit, lengthshort, lm) ||
                Physics.Raycast(left.position, transform.TransformDirection(Vector3.forward), out hit, lengthshort, lm) ||
                Physics.Raycast(right.position, transform.TransformDirection(Vector3.forward), out hit, lengthshort, lm) ||
                Physics.Raycast(rear.position, transform.TransformDirection(Vector3.forward), out hit, lengthshort, lm))
                {
                    ani.SetBool("InTheAir", false);
                    ani.SetBool("FallOver", true);
                }
                else if (!Physics.Raycast(top.position, transform.TransformDirection(Vector3.forward), out hit, lengthshort, lm) &&
                !Physics.Raycast(left.position, transform.TransformDirection(Vector3.forward), out hit, lengthshort, lm) &&
                !Physics.Raycast(right.position, transform.TransformDirection(Vector3.forward), out hit, lengthshort, lm) &&
                !Physics.Raycast(rear.position, transform.TransformDirection(Vector3.forward), out hit, lengthshort, lm))
                {
                    ani.SetBool("InTheAir", true);
                    ani.SetBool("FallOver", false);
                }
            }
        }
    }
}
