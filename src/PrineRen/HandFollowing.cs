/*
 * Moves two hand-model transforms, _ZuoShouWeiZhi and _YouShouWeiZhi, to follow the player's left
 * and right controllers every frame. It also sets two Animator bools, named by the
 * handAnimaControName fields, to pick a pose. Start finds the player body and its two FVRViveHand
 * children by name, and HandFollow then reads which interactable each hand holds. Each hand has
 * three cases: empty, holding something with a PoseOverride_Touch, or holding something without
 * one.
 */
using UnityEngine;
using UnityEngine.Assertions;
using RootMotion.FinalIK;
using FistVR;

namespace PrineRen
{
    class HandFollowing : MonoBehaviour
    {
        public string handAnimaControName_Gun;
        public string handAnimaControName_Mag;

        private GameObject _player;
        private GameObject _POLeft;
        private GameObject _PORight;

        FVRViveHand leftHand;
        FVRViveHand rightHand;

        public Transform _ZuoShouWeiZhi;
        public Transform _YouShouWeiZhi;
        /// <summary>
        /// Start must find an FVRPlayerBody with children named exactly Controller (left) and
        /// Controller (right); Update relies on the hands found here.
        /// </summary>
        private void Start()
        {
            this._player = FindObjectOfType<FVRPlayerBody>().gameObject;
            leftHand = this._player.transform.Find("Controller (left)").GetComponent<FVRViveHand>();
            rightHand = this._player.transform.Find("Controller (right)").GetComponent<FVRViveHand>();
        }

        private void Update()
        {

            this.HandFollow();


        }
        private void HandFollow()
        {
            // Holding an object with a touch pose override copies that pose and sets the Gun bool.
            // Holding one without it puts the hand at the object's position with the controller's
            // rotation and sets the Mag bool. At most one bool is true, and both are false on an
            // empty hand.
            if (leftHand.CurrentInteractable != null)
            {

                if (leftHand.CurrentInteractable.GetComponent<FVRInteractiveObject>().PoseOverride_Touch != null)
                {
                    this._ZuoShouWeiZhi.position = leftHand.CurrentInteractable.GetComponent<FVRInteractiveObject>().PoseOverride_Touch.position;
                    this._ZuoShouWeiZhi.rotation = leftHand.CurrentInteractable.GetComponent<FVRInteractiveObject>().PoseOverride_Touch.rotation;
                    // Each bool is written every frame in both cases, so the Animator does not
                    // keep an old pose when the held object changes.
                    this._ZuoShouWeiZhi.GetComponentInChildren<Animator>().SetBool(this.handAnimaControName_Mag, false);
                    this._ZuoShouWeiZhi.GetComponentInChildren<Animator>().SetBool(this.handAnimaControName_Gun, true);
                }
                else
                {
                    this._ZuoShouWeiZhi.position = leftHand.CurrentInteractable.gameObject.transform.position;
                    this._ZuoShouWeiZhi.rotation = GM.CurrentMovementManager.LeftHand.rotation;
                    this._ZuoShouWeiZhi.GetComponentInChildren<Animator>().SetBool(this.handAnimaControName_Mag, true);
                    this._ZuoShouWeiZhi.GetComponentInChildren<Animator>().SetBool(this.handAnimaControName_Gun, false);
                }

            }
            else
            {
                // An empty hand follows the tracked hand pose from the current movement manager.
                this._ZuoShouWeiZhi.position = GM.CurrentMovementManager.LeftHand.position;
                this._ZuoShouWeiZhi.rotation = GM.CurrentMovementManager.LeftHand.rotation;
                this._ZuoShouWeiZhi.GetComponentInChildren<Animator>().SetBool(this.handAnimaControName_Mag, false);
                this._ZuoShouWeiZhi.GetComponentInChildren<Animator>().SetBool(this.handAnimaControName_Gun, false);
            }

            // The right hand repeats the left hand's three cases with the null check first, and
            // the results are the same.
            if (rightHand.CurrentInteractable == null)
            {
                this._YouShouWeiZhi.position = GM.CurrentMovementManager.RightHand.position;
                this._YouShouWeiZhi.rotation = GM.CurrentMovementManager.RightHand.rotation;
                this._YouShouWeiZhi.GetComponentInChildren<Animator>().SetBool(this.handAnimaControName_Mag, false);
                this._YouShouWeiZhi.GetComponentInChildren<Animator>().SetBool(this.handAnimaControName_Gun, false);
            }
            else
            {
                if (rightHand.CurrentInteractable.GetComponent<FVRInteractiveObject>().PoseOverride_Touch != null)
                {
                    this._YouShouWeiZhi.position = rightHand.CurrentInteractable.gameObject.GetComponent<FVRInteractiveObject>().PoseOverride_Touch.position;
                    this._YouShouWeiZhi.rotation = rightHand.CurrentInteractable.gameObject.GetComponent<FVRInteractiveObject>().PoseOverride_Touch.rotation;
                    this._YouShouWeiZhi.GetComponentInChildren<Animator>().SetBool(this.handAnimaControName_Mag, false);
                    this._YouShouWeiZhi.GetComponentInChildren<Animator>().SetBool(this.handAnimaControName_Gun, true);
                }
                else
                {
                    this._YouShouWeiZhi.position = rightHand.CurrentInteractable.gameObject.transform.position;
                    this._YouShouWeiZhi.rotation = GM.CurrentMovementManager.RightHand.rotation;
                    this._YouShouWeiZhi.GetComponentInChildren<Animator>().SetBool(this.handAnimaControName_Mag, true);
                    this._YouShouWeiZhi.GetComponentInChildren<Animator>().SetBool(this.handAnimaControName_Gun, false);
                }

            }
        }

    }
}
