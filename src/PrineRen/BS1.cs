/*
 * Links an attachment to a bolt-action rifle. When the rifle fires, a loaded launcher fires with
 * it. Each physics step, the rifle's trigger is driven by whichever hand holds the attachment, or
 * holds the grip on the object it is mounted on. Awake subscribes to the scene-wide shot event and
 * OnDestroy unsubscribes, so the two must stay paired. While the safety flipper's large-aperture
 * flag is true, trigger input is ignored.
 */
using UnityEngine;
using FistVR;

namespace PrineRen{
    public class BS1 : MonoBehaviour{

        public FVRFireArmAttachment Attachment;
        public BoltActionRifle bbb1;
        public SimpleLauncher bb1;
        public AttachableForegrip grip;
        public AR15HandleSightFlipper safety;

        /// <summary>
        /// Fires bb1 only for shots from bbb1, and only while bb1's chamber holds a round that is
        /// not spent, so an empty or fired chamber never relaunches.
        /// </summary>
        private void OnShotFired(FVRFireArm firearm){
            if(firearm == bbb1 && bb1.Chamber.IsFull == true && bb1.Chamber.IsSpent != true){
                bb1.Fire(); }
        }

        private void Awake(){
            GM.CurrentSceneSettings.ShotFiredEvent += OnShotFired;
        }

        private void FixedUpdate(){

            //curmount check 1
            if(Attachment.curMount != null){

                //foregrip check 1
                if(Attachment.curMount.MyObject.gameObject.GetComponentInChildren<FVRAlternateGrip>() != null){
                    grip.gameObject.SetActive(true);
 
                    //alternategrip trigger check 1
                    if(Attachment.curMount.MyObject.gameObject.GetComponentInChildren<FVRAlternateGrip>().m_isHeld == true && safety.m_isLargeAperture == false){
                        // A trigger pull from 0 to 1 turns the rifle's trigger model 0 to 15
                        // degrees on x; for example, a pull of 0.6 shows 9 degrees.
                        bbb1.Trigger_Display.gameObject.transform.localEulerAngles = new Vector3(Attachment.curMount.MyObject.gameObject.GetComponentInChildren<FVRAlternateGrip>().m_hand.Input.TriggerFloat*15, 0f, 0f);
                        if(Attachment.curMount.MyObject.gameObject.GetComponentInChildren<FVRAlternateGrip>().m_hand.Input.TriggerFloat > bbb1.TriggerFiringThreshold){
                            bbb1.DropHammer();  }   }
                        
                        //alternategrip trigger check 2
                        else if(grip.m_isHeld == false || safety.m_isLargeAperture == true){
                            bbb1.Trigger_Display.gameObject.transform.localEulerAngles = new Vector3(0, 0, 0);  }   }   }

            //curmount check 2
            if(Attachment.curMount == null){
                // With nothing mounted, the alternate grip is hidden and the hand holding the
                // attachment itself drives the trigger.
                grip.gameObject.SetActive(false);

                //handgrip trigger check 1
                if(Attachment.m_isHeld == true && safety.m_isLargeAperture == false){
                    bbb1.Trigger_Display.gameObject.transform.localEulerAngles = new Vector3(Attachment.m_hand.Input.TriggerFloat*15, 0f, 0f);
                    if(Attachment.m_hand.Input.TriggerFloat > bbb1.TriggerFiringThreshold){
                        bbb1.DropHammer();  }   }
                    
                    //handgrip trigger check 2
                    else if(Attachment.m_isHeld == false || safety.m_isLargeAperture == true){
                        bbb1.Trigger_Display.gameObject.transform.localEulerAngles = new Vector3(0, 0, 0);  }   }
                }

        void OnDestroy(){
            GM.CurrentSceneSettings.ShotFiredEvent -= OnShotFired;  }
        }
    }
