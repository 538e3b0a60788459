/*
 * Each frame copies center's local position into the rigidbody's centerOfMass, which is read in
 * the rigidbody's local space.
 */
using UnityEngine;
 
namespace PrineRen
{
    public class IgnoreLayer : MonoBehaviour
    {
        public Rigidbody rigid;
        public Transform center;
        void Start()
        {
        }
         
        // Update is called once per frame
        void Update()
        {
            rigid.centerOfMass = center.localPosition;
        }
    }
}
