/*
 * Fires two portal markers onto surfaces and keeps a helper object and two portal cameras
 * following the player's head. Start detaches both portals so they stay put in the world while the
 * gun moves, and OnDestroy removes them for that reason. Each Update moves playerball toward a
 * height taken from the nearer portal, turns the cameras, and then reads three trigger objects,
 * each counted as pulled once its local x rotation passes 45 degrees.
 */
using UnityEngine;
using UnityEngine.UI;
using FistVR;

namespace PrineRen
{
    public class PortalGun : MonoBehaviour
    {
        public GameObject playerball;
        public float YHeight;
        public GameObject blue;
        public GameObject yellow;
        public GameObject none;
        public AudioEvent shoot;
        public AudioEvent clear;
        public LayerMask lm;
        public Transform aperture;
        /// <summary>
        /// Overwritten by each raycast in shootYellow or shootBlue.
        /// </summary>
        public RaycastHit hit;
        public GameObject triggerClear;
        public GameObject yellowTrigger;
        public GameObject blueTrigger;
        public GameObject yellowPortal;
        public GameObject bluePortal;
        public GameObject yellowPortalObjOut;
        public GameObject bluePortalObjOut;
        public GameObject yellowPortalOut;
        public GameObject bluePortalOut;
        public GameObject yellowPortalCam;
        public GameObject bluePortalCam;
        public GameObject yellowPortalCamRef;
        public GameObject bluePortalCamRef;
        public GameObject yellowRot;
        public GameObject blueRot;
        public Vector3 vel = Vector3.zero;
        /// <summary>
        /// Latch that stops a held trigger from acting every frame; set after any action and
        /// cleared only when all three triggers read below 45 degrees.
        /// </summary>
        public bool fired = false;
        void Start()
        {
            // After unparenting, each portal's local values equal its world values, which is why
            // the clear branch can write a world position into localPosition.
            yellowPortal.transform.SetParent(null);
            bluePortal.transform.SetParent(null);
            blue.SetActive(false);
            yellow.SetActive(false);
            none.SetActive(true);
            yellowPortal.SetActive(false);
            bluePortal.SetActive(false);
        }
        /// <summary>
        /// Turns tr_self by the smallest rotation that swings its directionAxis, taken in world
        /// space, onto the direction toward lookPos. The cross product gives the turning axis and
        /// Vector3.Angle gives the unsigned angle. The local z angle is then zeroed so the object
        /// keeps no roll.
        /// </summary>
        void AxisLookAt(Transform tr_self, Vector3 lookPos, Vector3 directionAxis)
        {
            Quaternion rot = tr_self.rotation;
            Vector3 toPos = lookPos - tr_self.position;
            Vector3 localAxis = tr_self.rotation * directionAxis;
            Vector3 c = Vector3.Cross(localAxis, toPos).normalized;
            float angle = Vector3.Angle(localAxis, toPos);
            tr_self.rotation = Quaternion.AngleAxis(angle, c) * rot;
            tr_self.localEulerAngles = new Vector3(tr_self.localEulerAngles.x, tr_self.localEulerAngles.y, 0);
        }
        void Update()
        {
            // The nearer portal decides the height; on an exact tie the blue branch runs.
            if (Vector3.Distance(playerball.transform.position, yellowPortal.transform.position) < Vector3.Distance(playerball.transform.position, bluePortal.transform.position))
            {
                // If the portal lies strictly between 2 units below the head and head height,
                // playerball eases to the head's x and z at the portal's height over about 0.1 s.
                // For example, with the head at y 1.7 and the portal at 0.5, the target y is 0.5.
                if (yellowPortal.transform.position.y < GM.CurrentPlayerBody.Head.transform.position.y
                    && yellowPortal.transform.position.y > (GM.CurrentPlayerBody.Head.transform.position.y - 2))
                {
                    playerball.transform.position = Vector3.SmoothDamp(playerball.transform.position, new Vector3(GM.CurrentPlayerBody.Head.transform.position.x, yellowPortal.transform.position.y, GM.CurrentPlayerBody.Head.transform.position.z), ref vel, 0.1f);
                }
                else
                {
                    // Outside that band, playerball snaps to the nearer edge. A portal lying
                    // exactly on an edge matches neither test and leaves playerball where it was.
                    if (yellowPortal.transform.position.y < (GM.CurrentPlayerBody.Head.transform.position.y - 2))
                    {
                        playerball.transform.position = new Vector3(GM.CurrentPlayerBody.Head.transform.position.x, GM.CurrentPlayerBody.Head.transform.position.y - 2, GM.CurrentPlayerBody.Head.transform.position.z);
                    }
                    else if (yellowPortal.transform.position.y > (GM.CurrentPlayerBody.Head.transform.position.y))
                    {
                        playerball.transform.position = new Vector3(GM.CurrentPlayerBody.Head.transform.position.x, GM.CurrentPlayerBody.Head.transform.position.y, GM.CurrentPlayerBody.Head.transform.position.z);
                    }
                }
            }
            else
            {
                if (bluePortal.transform.position.y < GM.CurrentPlayerBody.Head.transform.position.y
                    && bluePortal.transform.position.y > (GM.CurrentPlayerBody.Head.transform.position.y - 2))
                {
                    playerball.transform.position = Vector3.SmoothDamp(playerball.transform.position, new Vector3(GM.CurrentPlayerBody.Head.transform.position.x, bluePortal.transform.position.y, GM.CurrentPlayerBody.Head.transform.position.z), ref vel, 0.1f);
                }
                else
                {
                    if (bluePortal.transform.position.y < (GM.CurrentPlayerBody.Head.transform.position.y - 2))
                    {
                        playerball.transform.position = new Vector3(GM.CurrentPlayerBody.Head.transform.position.x, GM.CurrentPlayerBody.Head.transform.position.y - 2, GM.CurrentPlayerBody.Head.transform.position.z);
                    }
                    else if (bluePortal.transform.position.y > (GM.CurrentPlayerBody.Head.transform.position.y))
                    {
                        playerball.transform.position = new Vector3(GM.CurrentPlayerBody.Head.transform.position.x, GM.CurrentPlayerBody.Head.transform.position.y, GM.CurrentPlayerBody.Head.transform.position.z);
                    }
                }
            }
            // Each camera copies its reference's rotation before the reference is re-aimed below,
            // so the camera follows the previous frame's aim.
            yellowPortalCam.transform.localRotation = yellowPortalCamRef.transform.localRotation;
            bluePortalCam.transform.localRotation = bluePortalCamRef.transform.localRotation;
            AxisLookAt(yellowPortalCamRef.transform, GM.CurrentPlayerBody.Head.transform.position, Vector3.forward);
            AxisLookAt(bluePortalCamRef.transform, GM.CurrentPlayerBody.Head.transform.position, Vector3.forward);

            // Yellow is checked first. If both triggers pass 45 degrees in one frame, yellow fires
            // and sets fired, so blue needs a fresh pull.
            if (yellowTrigger.transform.localEulerAngles.x > 45f && fired == false)
            {
                blue.SetActive(false);
                yellow.SetActive(true);
                none.SetActive(false);
                SM.PlayGenericSound(shoot, transform.position);
                shootYellow();
                fired = true;
            }
            if (blueTrigger.transform.localEulerAngles.x > 45f && fired == false)
            {
                blue.SetActive(true);
                yellow.SetActive(false);
                none.SetActive(false);
                SM.PlayGenericSound(shoot, transform.position);
                shootBlue();
                fired = true;
            }
            else if (yellowTrigger.transform.localEulerAngles.x < 45f && blueTrigger.transform.localEulerAngles.x < 45f && triggerClear.transform.localEulerAngles.x < 45f)
            {
                fired = false;
            }
            // Clearing hides both portals and parks them at the gun's position and rotation.
            if (triggerClear.transform.localEulerAngles.x > 45f && fired == false)
            {
                blue.SetActive(false);
                yellow.SetActive(false);
                none.SetActive(true);
                SM.PlayGenericSound(clear, transform.position);
                yellowPortal.SetActive(false);
                bluePortal.SetActive(false);
                yellowPortal.transform.localPosition = transform.position;
                yellowPortal.transform.localEulerAngles = transform.eulerAngles;
                bluePortal.transform.localPosition = transform.position;
                bluePortal.transform.localEulerAngles = transform.eulerAngles;
                fired = true;
            }
        }
        /// <summary>
        /// Casts up to 1000 units along the aperture's forward axis, hitting only layers in lm. On
        /// a hit, the portal appears at the point with its forward along the surface normal. On a
        /// miss nothing moves, even though Update has already played the sound and switched the
        /// indicator.
        /// </summary>
        public void shootYellow()
        {
            if (Physics.Raycast(aperture.position, aperture.forward, out hit, 1000, lm))
            {
                yellowPortal.SetActive(true);
                yellowPortal.transform.position = hit.point;
                yellowPortal.transform.rotation = Quaternion.LookRotation(hit.normal);
            }
        }
        public void shootBlue()
        {
            if (Physics.Raycast(aperture.position, aperture.forward, out hit, 1000, lm))
            {
                bluePortal.SetActive(true);
                bluePortal.transform.position = hit.point;
                bluePortal.transform.rotation = Quaternion.LookRotation(hit.normal);
            }
        }
        /// <summary>
        /// The portals no longer have a parent, so destroying the gun alone would leave them in the
        /// scene.
        /// </summary>
        void OnDestroy()
        {
            Destroy(yellowPortal.gameObject);
            Destroy(bluePortal.gameObject);
        }
    }
}
