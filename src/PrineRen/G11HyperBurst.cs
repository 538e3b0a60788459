/*
 * Drives an open-bolt receiver's visible mechanism and its fire behavior from a flipper that acts
 * as a slow-motion switch. Update poses the levers and the ejection port from the charging wheel
 * and the reference points. FixedUpdate picks the burst type for selector mode 2 and tunes bolt
 * speed, spring stiffness and recoil profile. It also ejects the chambered round once per rearward
 * stroke, and counts lock-point crossings while the trigger is held to switch to rapid bolt
 * settings. The counter flags persist across physics steps until the seer engages.
 */
using UnityEngine;
using FistVR;

namespace PrineRen{
    public class G11HyperBurst : MonoBehaviour{

        public AR15HandleSightFlipper slowmo;
        public OpenBoltReceiver G11;
        public FVRFireArmRecoilProfile norecoil;
        public FVRFireArmRecoilProfile hasrecoil;
        public GameObject GearF;
        public GameObject GearR;
        public GameObject LeverR;
        public GameObject LeverF;
        public GameObject RefPF;
        public GameObject RefPR;
        public GameObject PF;
        public GameObject PR;
        public GameObject pfb;
        public GameObject prb;
        public GameObject EjectPort;
        public GameObject ChargingWheel;
        public GameObject wholeF;
        public GameObject wholeR;
        public G11RecoilingSystem recoil;

        public bool isFullAuto = false;
        public bool triggerpulled = false;
        public bool isrear = false;
        public bool one = false;
        public bool two = false;
        public bool three = false;
        public bool four = false;
        public bool five = false;
        public bool eject = false;

        private void Update(){
            RefPF.transform.position = pfb.transform.position;
            RefPR.transform.position = prb.transform.position;
            // Each lever is aimed at its point and then keeps only its local yaw, so it swings in
            // one plane.
            LeverF.transform.LookAt(PF.transform.position);
            LeverR.transform.LookAt(PR.transform.position);
            LeverF.transform.localEulerAngles = new Vector3(0, LeverF.transform.localEulerAngles.y, 0);
            LeverR.transform.localEulerAngles = new Vector3(0, LeverR.transform.localEulerAngles.y, 0);
            wholeF.transform.localEulerAngles = new Vector3(0, 0, -ChargingWheel.transform.localEulerAngles.z);
            wholeR.transform.localEulerAngles = new Vector3(0, 0, -ChargingWheel.transform.localEulerAngles.z);
            EjectPort.transform.localEulerAngles = new Vector3(0, ChargingWheel.transform.localEulerAngles.z, 0);
         }

        private void FixedUpdate(){
            //firemode Check
            if(G11.FireSelectorModeIndex == 2){
                if(slowmo.m_isLargeAperture == false){
                    G11.FireSelector_Modes[2].ModeType = OpenBoltReceiver.FireSelectorModeType.Burst;    }
                else if(slowmo.m_isLargeAperture == true){
                    G11.FireSelector_Modes[2].ModeType = OpenBoltReceiver.FireSelectorModeType.SuperFastBurst;    } }
            // Selector indices 1 and 3 force isFullAuto on every step. Setting three here does not
            // feed the counter below, which only runs while isFullAuto is false.
            if(G11.FireSelectorModeIndex == 3 || G11.FireSelectorModeIndex == 1){
                three = true;
                isFullAuto = true;  }

            //Check rear
            if(G11.Bolt.gameObject.transform.localPosition.z > G11.Bolt.Point_Bolt_LockPoint.localPosition.z){
                eject = false; }
            else if(G11.Bolt.gameObject.transform.localPosition.z < G11.Bolt.Point_Bolt_LockPoint.localPosition.z){
                if(G11.Bolt.gameObject.transform.localPosition.z > G11.Bolt.Point_Bolt_Rear.localPosition.z && eject == false){
                    eject = true;   }   }
            
            //Eject
            if(G11.Bolt.gameObject.transform.localPosition.z <= G11.Bolt.Point_Bolt_Rear.localPosition.z+0.01f && eject == true){
                G11.Chamber.EjectRound(G11.RoundPos_Ejection.transform.position, new Vector3(0, 0, 0), new Vector3(0, 0, 0), false);
                eject = false;  }

            //trigger Check
            if(G11.m_triggerFloat > 0.8f){
                triggerpulled = true;   }
            if(G11.m_triggerFloat < 0.8f){
                triggerpulled = false;  } 

            //RapidCheck
            if(isFullAuto == true){
                if(slowmo.m_isLargeAperture == false){
                recoil.CurveSpeed = 2.5f;
                G11.Bolt.BoltSpeed_Forward = 0.5f;
                G11.Bolt.BoltSpeed_Rearward = -0.5f;
                G11.Bolt.BoltSpringStiffness = 0.5f;
                G11.RecoilProfile = hasrecoil;  }   
                else if(slowmo.m_isLargeAperture == true){
                recoil.CurveSpeed = 5f;
                G11.Bolt.BoltSpeed_Forward = 1.0f;
                G11.Bolt.BoltSpeed_Rearward = -1.0f;
                G11.Bolt.BoltSpringStiffness = 25f;
                G11.RecoilProfile = hasrecoil;  }   }

            //bolt Check
            else if(isFullAuto == false){
                if(slowmo.m_isLargeAperture == false){
                recoil.CurveSpeed = 2.5f;
                G11.Bolt.BoltSpeed_Forward = 1;
                G11.Bolt.BoltSpeed_Rearward = -2;
                G11.Bolt.BoltSpringStiffness = 5;
                G11.RecoilProfile = norecoil;   }   
                else if(slowmo.m_isLargeAperture == true){
                recoil.CurveSpeed = 5f;
                G11.Bolt.BoltSpeed_Forward = 100;
                G11.Bolt.BoltSpeed_Rearward = -150;
                G11.Bolt.BoltSpringStiffness = 1000;
                G11.RecoilProfile = hasrecoil;   }   }

            //cyclecheckerX3        
            if(triggerpulled == true && isFullAuto == false && slowmo.m_isLargeAperture == false){
                if(G11.Bolt.gameObject.transform.localPosition.z < G11.Bolt.Point_Bolt_LockPoint.localPosition.z && one == false && two == false && three == false && four == false && five == false){
                    one = true; }
                if(G11.Bolt.gameObject.transform.localPosition.z > G11.Bolt.Point_Bolt_LockPoint.localPosition.z && one == true && two == false && three == false && four == false && five == false){
                    two = true; }
                if(G11.Bolt.gameObject.transform.localPosition.z < G11.Bolt.Point_Bolt_LockPoint.localPosition.z && one == true && two == true && three == false && four == false && five == false){
                    three = true;   }
                if(G11.Bolt.gameObject.transform.localPosition.z > G11.Bolt.Point_Bolt_LockPoint.localPosition.z && one == true && two == true && three == true && four == false && five == false){
                    four = true;    }
                if(G11.Bolt.gameObject.transform.localPosition.z < G11.Bolt.Point_Bolt_LockPoint.localPosition.z && one == true && two == true && three == true && four == true && five == false){
                    five = true;    }
                if(four == true){
                    isFullAuto = true;  } 
                    }

            //reset
            if(G11.m_isSeerEngaged == true){
                if(G11.FireSelectorModeIndex == 2 && four == true){   
                    G11.Recoil(false, false, false, null, 1f);
                    four = false;
                }
                one = false;
                two = false;
                three = false;
                four = false;
                five = false;
                isFullAuto = false;
            }
        }
    }
}
