/*
 * Poses a closed-bolt weapon's mechanism from its charging wheel and slides a barrel back on each
 * shot, then returns it. OnShotFired starts a countdown cd of 0.05 s with slow motion on, or 0.25
 * s with it off. Update moves the target Zpos back while cd runs and forward after it ends, and
 * the barrel follows through SmoothDamp. FixedUpdate sets the burst type and bolt tuning from the
 * selector and the slow-motion flipper. It also counts three lock-point crossings with the trigger
 * held to switch to rapid bolt settings until the bolt returns forward. Awake and OnDestroy add
 * and remove the shot handler as a pair.
 */
using UnityEngine;
using FistVR;

namespace PrineRen{
    public class G11HyperBurstCBW : MonoBehaviour{

        public AR15HandleSightFlipper slowmo;
        public ClosedBoltWeapon G11;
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
        public GameObject Barrel;
        public G11Handle chargingwheel;
        float Z;

        public bool isFullAuto = false;
        public bool triggerpulled = false;
        public bool isrear = false;
        public bool one = false;
        public bool two = false;
        public bool three = false;
        public bool four = false;
        public bool eject = false;
        public bool rotated = false;
        public bool isHyper = false;

        public float cd;
        /// <summary>
        /// Velocity state that SmoothDamp reads and updates; it must carry over between frames for
        /// the barrel motion to stay smooth.
        /// </summary>
        public Vector3 refz;
        public float Zpos;

        private void OnShotFired(FVRFireArm firearm){
            if(firearm == G11){
                if(slowmo.m_isLargeAperture == true){
                    cd = 0.05f; }
                else if(slowmo.m_isLargeAperture == false){
                    cd = 0.25f;    }   } 
        }

        private void Awake(){
            GM.CurrentSceneSettings.ShotFiredEvent += OnShotFired;
        }

        private void Start(){
            Z = ChargingWheel.transform.localEulerAngles.z;
        }

        private void Update(){
            RefPF.transform.position = pfb.transform.position;
            RefPR.transform.position = prb.transform.position;
            LeverF.transform.LookAt(PF.transform.position);
            LeverR.transform.LookAt(PR.transform.position);
            LeverF.transform.localEulerAngles = new Vector3(0, LeverF.transform.localEulerAngles.y, 0);
            LeverR.transform.localEulerAngles = new Vector3(0, LeverR.transform.localEulerAngles.y, 0);
            wholeF.transform.localEulerAngles = new Vector3(0, 0, ChargingWheel.transform.localEulerAngles.z);
            wholeR.transform.localEulerAngles = new Vector3(0, 0, ChargingWheel.transform.localEulerAngles.z);
            EjectPort.transform.localEulerAngles = new Vector3(0, -ChargingWheel.transform.localEulerAngles.z, 0);

            // The barrel and Zpos are both kept within -0.12 to 0 on z, and this barrel clamp also
            // zeroes its x and y.
            if(Barrel.transform.localPosition.z < -0.12f){
                Barrel.transform.localPosition = new Vector3(0, 0, -0.12f); }
            if(Barrel.transform.localPosition.z > 0){
                Barrel.transform.localPosition = new Vector3(0, 0, 0); }

            if(Zpos > 0){
                Zpos = 0;   }

            if(Zpos < -0.12f){
                Zpos = -0.12f;  }

            //CurveSmoothing1
            if(slowmo.m_isLargeAperture == true){
                if(cd > 0){
                    cd -= Time.deltaTime;
                    if(Zpos > -0.12f){
                        Zpos -= 5*Time.deltaTime;   }
                    Barrel.transform.localPosition = Vector3.SmoothDamp(Barrel.transform.localPosition, new Vector3(0, 0, Zpos), ref refz, 0.05f, 10f);  }
                else if(cd <= 0){
                    if(Zpos < 0){
                        Zpos += 2.5f*Time.deltaTime;
                    }
                    Barrel.transform.localPosition = Vector3.SmoothDamp(Barrel.transform.localPosition, new Vector3(0, 0, Zpos), ref refz, 0.05f, 10f);  }   }

            //CurveSmoothing2
            else if(slowmo.m_isLargeAperture == false){
                if(cd > 0){
                 cd -= Time.deltaTime;
                    if(Zpos > -0.12f){
                        Zpos -= 1f*Time.deltaTime;  }
                    Barrel.transform.localPosition = Vector3.SmoothDamp(Barrel.transform.localPosition, new Vector3(0, 0, Zpos), ref refz, 0.25f, 2.5f);  }
                else if(cd <= 0){
                    if(Zpos < 0){
                        Zpos += 0.5f*Time.deltaTime;    }
                    Barrel.transform.localPosition = Vector3.SmoothDamp(Barrel.transform.localPosition, new Vector3(0, 0, Zpos), ref refz, 0.25f, 2.5f);  }   }
            }

        private void FixedUpdate(){
            //firemode Check
            if(G11.FireSelectorModeIndex == 2){
                if(slowmo.m_isLargeAperture == false){
                    G11.FireSelector_Modes[2].ModeType = ClosedBoltWeapon.FireSelectorModeType.Burst;    }
                else if(slowmo.m_isLargeAperture == true){
                    G11.FireSelector_Modes[2].ModeType = ClosedBoltWeapon.FireSelectorModeType.SuperFastBurst;    } }
            // Modes 1 and 3 hold isFullAuto and four true, which keeps the crossing counter below
            // from running. isHyper is cleared so that entering mode 2 resets these flags once.
            if(G11.FireSelectorModeIndex == 3 || G11.FireSelectorModeIndex == 1){
                four = true;
                isFullAuto = true;  
                isHyper = false;    }
            // isHyper limits this reset to the first step in mode 2, so the counter can then build
            // up isFullAuto without being cleared every step.
            if(G11.FireSelectorModeIndex == 2 && isHyper == false){
                four = false;
                isFullAuto = false;
                isHyper = true; }

            //trigger Check
            if(G11.m_triggerFloat > 0.8f){
                triggerpulled = true;   }
            if(G11.m_triggerFloat < 0.8f){
                triggerpulled = false;  }
            
            //RapidCheck
            if(isFullAuto == true){
                if(slowmo.m_isLargeAperture == false){
                G11.Bolt.Speed_Forward = 0.5f;
                G11.Bolt.Speed_Rearward = -0.5f;
                G11.Bolt.SpringStiffness = 0.5f;
                G11.RecoilProfile = norecoil;  }   
                else if(slowmo.m_isLargeAperture == true){
                G11.Bolt.Speed_Forward = 1.0f;
                G11.Bolt.Speed_Rearward = -1.0f;
                G11.Bolt.SpringStiffness = 25f;
                G11.RecoilProfile = hasrecoil;  }   }

            //bolt Check
            else if(isFullAuto == false){
                if(slowmo.m_isLargeAperture == false){
                G11.Bolt.Speed_Forward = 1;
                G11.Bolt.Speed_Rearward = -2;
                G11.Bolt.SpringStiffness = 5;
                G11.RecoilProfile = norecoil;   }   
                else if(slowmo.m_isLargeAperture == true){
                G11.Bolt.Speed_Forward = 100;
                G11.Bolt.Speed_Rearward = -150;
                G11.Bolt.SpringStiffness = 1000;
                G11.RecoilProfile = hasrecoil;   }   }

            //cyclecheckerX3
            if(triggerpulled == true && isFullAuto == false && slowmo.m_isLargeAperture == false){
                if(G11.Bolt.gameObject.transform.localPosition.z < G11.Bolt.Point_Bolt_LockPoint.localPosition.z && one == false && two == false && three == false && four == false){
                    one = true; }
                if(G11.Bolt.gameObject.transform.localPosition.z > G11.Bolt.Point_Bolt_LockPoint.localPosition.z && one == true && two == false && three == false && four == false){
                    two = true; }
                if(G11.Bolt.gameObject.transform.localPosition.z < G11.Bolt.Point_Bolt_LockPoint.localPosition.z && one == true && two == true && three == false && four == false){
                    three = true;   }
                if(three == true){
                    isFullAuto = true;  } }
            // The chain clears once the bolt is forward of the lock point again, so the full-auto
            // set holds from the step after three until then.
            if(isFullAuto == true && one == true && two == true && three == true ){
                if(G11.Bolt.gameObject.transform.localPosition.z > G11.Bolt.Point_Bolt_LockPoint.localPosition.z){
                    one = false;
                    two = false;
                    three = false;
                    isFullAuto = false; }   } }

        /// <summary>
        /// Removes the handler added in Awake, so the scene event stops calling this destroyed
        /// component.
        /// </summary>
        void OnDestroy(){
            GM.CurrentSceneSettings.ShotFiredEvent -= OnShotFired;  }
                }
    }
