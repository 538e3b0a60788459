using UnityEngine;

namespace PrineRen{
    public class TiltingBarrel : MonoBehaviour{
    public Transform targ;
    public Transform barrelRoot;

        /// <summary>
        /// Rotates by the shortest arc that turns directionAxis toward the target, then keeps only
        /// local X so the barrel only pitches.
        /// </summary>
        void AxisLookAt(Transform tr_self, Vector3 lookPos, Vector3 directionAxis){
            Quaternion fromto = tr_self.rotation;
            Vector3 forw = lookPos - tr_self.position;
            Vector3 fromDir = tr_self.rotation * directionAxis;
            Vector3 float3 = Vector3.Cross(fromDir, forw).normalized;
            float partialfrom = Vector3.Angle(fromDir, forw);
            tr_self.rotation = Quaternion.AngleAxis(partialfrom, float3) * fromto;
            tr_self.localEulerAngles = new Vector3(tr_self.localEulerAngles.x, 0, 0);   }

            void Update(){
                AxisLookAt(barrelRoot, targ.position, Vector3.forward);   }
    }
}
