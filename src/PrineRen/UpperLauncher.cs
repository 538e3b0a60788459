/*
 * Launches a weapon's upper when the gun fires with both sight flippers in their small-aperture
 * state, and later catches a returned upper. OnShotFired sets shot and enables the trigger
 * collider. The next Update clears the chamber, ejects the magazine, hides upperold, and spawns
 * the upper prefab and an explosion. While shot is set, an object whose name matches uppername
 * that enters the trigger is parented to shootpos and eased to a zero local pose. It is then
 * destroyed, which clears shot, disables the collider and shows upperold again.
 */
using FistVR;
using PrineRen;
using UnityEngine;

namespace PrineRen
{
    public class UpperLauncher : MonoBehaviour
    {
        public AR15HandleSightFlipper forepin;

        public AR15HandleSightFlipper rearpin;

        public GameObject upper;

        public FVRFireArm main;

        public FVRFireArmChamber chamber;

        public FVRAlternateGrip grip;

        public Transform shootpos;

        public GameObject upperold;

        public GameObject explosion;

        public GameObject muzzleblock;

        public GameObject uppernew;

        public Collider col;

        /// <summary>
        /// Set by a qualifying shot, and cleared only when a captured upper finishes its approach
        /// and is destroyed.
        /// </summary>
        public bool shot = false;

        /// <summary>
        /// Matched exactly against the entering object's name, including the clone suffix.
        /// </summary>
        public string uppername = "Pen15UpperMeleeProp(Clone)";

        private void OnShotFired(FVRFireArm firearm)
        {
            // Shots from other firearms, or with either flipper at large aperture, are ignored.
            if (!forepin.m_isLargeAperture && !rearpin.m_isLargeAperture && firearm == main) 
            {
                shot = true;
                // Enables the trigger so that OnTriggerEnter can catch a returning upper.
                col.enabled = true;
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            // A later matching entry replaces the object already held in uppernew.
            if (other.gameObject.name == uppername && shot)
            {
                uppernew = other.gameObject;
            }
        }

        private void Awake()
        {
            // Paired with the removal in OnDestroy so the scene event stops calling this component
            // once it is gone.
            GM.CurrentSceneSettings.ShotFiredEvent += OnShotFired;
        }

        private void Update()
        {
            if (uppernew != null) 
            {
                // Reparenting makes the following local pose relative to shootpos.
                uppernew.gameObject.transform.SetParent(shootpos.transform);
                if (uppernew.gameObject.GetComponent<Rigidbody>() != null)
                {
                    uppernew.gameObject.GetComponent<Rigidbody>().useGravity = false;
                    // Kinematic and gravity-free, so physics does not fight the per-frame easing.
                    uppernew.gameObject.GetComponent<Rigidbody>().isKinematic = true;
                }
                if (uppernew.GetComponent<FVRPhysicalObject>() != null)
                {
                    uppernew.GetComponent<FVRPhysicalObject>().SetAllCollidersToLayer(false, "Interactable");
                }
                // Moves 10% of the remaining distance each frame, so a local z of 1 becomes 0.9,
                // then 0.81, and shrinks geometrically toward zero.
                uppernew.transform.localPosition = Vector3.Lerp(uppernew.transform.localPosition, new Vector3(0f, 0f, 0f), 0.1f);
                // Each axis eases at its own rate: x by half, y by three quarters and z by a
                // quarter of the remaining angle per frame.
                uppernew.transform.localEulerAngles = new Vector3(Mathf.Lerp(uppernew.transform.localEulerAngles.x, 0f, 0.5f), Mathf.Lerp(uppernew.transform.localEulerAngles.y, 0f, 0.75f), Mathf.Lerp(uppernew.transform.localEulerAngles.z, 0f, 0.25f));
                if (uppernew.GetComponent<FVRPhysicalObject>() != null)
                {
                    // Repeated every frame so the player cannot keep hold of the upper or its
                    // attachments while it is drawn in.
                    uppernew.GetComponent<FVRPhysicalObject>().ForceBreakInteraction();
                    if (uppernew.GetComponent<FVRPhysicalObject>().AttachmentsList.Count > 0)
                    {
                        for (var i = 0; i < uppernew.GetComponent<FVRPhysicalObject>().AttachmentsList.Count; i++)
                        {
                            uppernew.GetComponent<FVRPhysicalObject>().AttachmentsList[i].DetachFromMount();
                        }
                    }
                }
                // Vector3 equality allows a small tolerance, so the geometric easing can
                // eventually pass this check.
                if (uppernew.transform.localPosition == new Vector3(0f, 0f, 0f) && uppernew.transform.localEulerAngles == new Vector3(0f,0f,0f)) 
                {
                    Destroy(uppernew.gameObject);
                    shot = false;
                    col.enabled = false;
                    upperold.SetActive(true);
                }
            }
            // The muzzle block is active only while both flippers are at small aperture.
            if (forepin.m_isLargeAperture == false && rearpin.m_isLargeAperture == false)
            {
                muzzleblock.SetActive(true);
            }
            if (forepin.m_isLargeAperture == true || rearpin.m_isLargeAperture == true)
            {
                muzzleblock.SetActive(false);
            }
            // Runs once per shot, because hiding upperold makes this condition false on later
            // frames.
            if (upperold.activeInHierarchy && shot)
            {
                chamber.SetRound(null, false);
                grip.ForceBreakInteraction();
                main.EjectMag(false);
                upperold.SetActive(false);
                // The launched copy takes shootpos's pose, and the explosion takes this object's
                // pose.
                Instantiate(upper, shootpos.position, shootpos.rotation);
                Instantiate(explosion, this.gameObject.transform.position, this.gameObject.transform.rotation);
            }
            // While shot is set, every attachment on the firearm is detached each frame.
            if(shot == true)
            {
                if (main.AttachmentsList != null)
                {
                    if (main.AttachmentsList.Count > 0)
                    {
                        for (var i = 0; i < main.AttachmentsList.Count; i++)
                        {
                            main.AttachmentsList[i].DetachFromMount();
                        }
                    }
                }
            }
        }

        private void OnDestroy()
        {
            GM.CurrentSceneSettings.ShotFiredEvent -= OnShotFired;
        }
    }
}
