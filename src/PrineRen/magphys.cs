/*
 * Each physics step shows phys while mag is not in a firearm and hides it once mag is in one.
 */
using UnityEngine;
using FistVR;

namespace PrineRen{
    public class magphys : MonoBehaviour{

        public FVRFireArmMagazine mag;
        public GameObject phys;

        private void FixedUpdate(){
            if(mag.FireArm == null){
                phys.SetActive(true);  }
            else if(mag.FireArm != null){
                phys.SetActive(false);     } }    }
}
