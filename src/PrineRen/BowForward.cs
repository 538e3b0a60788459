/*
 * Each frame while the slingshot holds an object, that object is turned so its local forward axis
 * points at the muzzle, and its local roll is then cleared.
 */
using FistVR;
using UnityEngine;
 
namespace PrineRen
{
    public class BowForward : MonoBehaviour
    {
        public Slingshot SS; 
        
        public Transform muzzle;
        
        void Start()
        {
        }
         
        void Update()
        {
            if (SS.m_slungObject != null)
            {
                AxisLookAt(SS.m_slungObject.gameObject.transform,muzzle.position, Vector3.forward);
            }
        }
        
        /// <summary>
        /// Measures the angle between where directionAxis currently points and the target, rotates
        /// by that angle about their cross product in world space, then sets local Z to 0.
        /// </summary>
        void AxisLookAt(Transform tr_self, Vector3 lookPos, Vector3 directionAxis)
        {
            Quaternion fromRot = tr_self.rotation;
            Vector3 lookDirection = lookPos - tr_self.position;
            Vector3 selfDirection = tr_self.rotation * directionAxis;
            Vector3 cross = Vector3.Cross(selfDirection, lookDirection).normalized;
            float angle = Vector3.Angle(selfDirection, lookDirection);
            tr_self.rotation = Quaternion.AngleAxis(angle, cross) * fromRot;
            tr_self.localEulerAngles = new Vector3(tr_self.localEulerAngles.x,tr_self.localEulerAngles.y,0);
        }


    }
}
