/*
 * Each frame tilts barrelRoot so its forward axis points at targ, limited to rotation about its
 * local x axis.
 */
using UnityEngine;

namespace PrineRen{
    public class TiltingBarrel : MonoBehaviour{
    public Transform targ;
    public Transform barrelRoot;

        /// <summary>
        /// Rotates by the shortest turn from the given axis to the target direction, then drops the
        /// local y and z angles.
        /// </summary>
        void AxisLookAt(Transform tr_self, Vector3 lookPos, Vector3 directionAxis){
            Quaternion rot = tr_self.rotation;
            Vector3 dir = lookPos - tr_self.position;
            Vector3 fromDir = tr_self.rotation * directionAxis;
            Vector3 axis = Vector3.Cross(fromDir, dir).normalized;
            float angle = Vector3.Angle(fromDir, dir);
            tr_self.rotation = Quaternion.AngleAxis(angle, axis) * rot;
            tr_self.localEulerAngles = new Vector3(tr_self.localEulerAngles.x, 0, 0);   }

            void Update(){
                AxisLookAt(barrelRoot, targ.position, Vector3.forward);   }
    }
}
