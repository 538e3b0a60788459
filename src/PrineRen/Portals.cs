/*
 * Handles a pair of portal triggers. The player's ball or any rigidbody entering one portal is
 * moved to the partner portal's exit point, and a splode effect is spawned there. Teleporting only
 * happens while both portal objects are active, and each frame the face object is shown only in
 * that case.
 */
using UnityEngine;

namespace PrineRen
{
    public class Portals : MonoBehaviour
    {
        public PortalGun pGun;
        public GameObject splode;
        public GameObject face;
        public GameObject otherPotral;
        public Portals oppositeportal;
        public bool isYellowPortal = true;


        private void OnTriggerEnter(Collider other)
        {
            // When the partner portal itself touches this trigger, this portal turns itself off.
            // The activeInHierarchy check below then fails, so nothing is teleported.
            if (other.gameObject == otherPotral)
            {
                gameObject.SetActive(false);
            }
            if (otherPotral.activeInHierarchy && gameObject.activeInHierarchy)
            {
                // The player is moved by setting the movement manager's transform: first its yaw
                // is set to the exit portal's yaw, then its position is set to the out point.
                // Blast then pushes it out along the exit's forward axis with strength 15, and the
                // effect is parented to the out transform.
                if (other.gameObject == pGun.playerball)
                {
                    if (isYellowPortal)
                    {
                        FistVR.GM.CurrentMovementManager.transform.eulerAngles = new Vector3(0, pGun.bluePortal.transform.eulerAngles.y, 0);
                        FistVR.GM.CurrentMovementManager.transform.position = pGun.bluePortalOut.transform.position;
                        FistVR.GM.CurrentMovementManager.Blast(pGun.bluePortalOut.transform.forward, 15f, false);
                        Instantiate(splode, pGun.bluePortalOut.transform);
                    }
                    else
                    {
                        FistVR.GM.CurrentMovementManager.transform.eulerAngles = new Vector3(0, pGun.yellowPortal.transform.eulerAngles.y, 0);
                        FistVR.GM.CurrentMovementManager.transform.position = pGun.yellowPortalOut.transform.position;
                        FistVR.GM.CurrentMovementManager.Blast(pGun.yellowPortalOut.transform.forward, 15f, false);
                        Instantiate(splode, pGun.yellowPortalOut.transform);
                    }
                }
                // Checks Rigidbody first so that bodiless colliders are ignored. Velocity is
                // zeroed before the move, so an object arrives at the ObjOut point at rest rather
                // than keeping its entry speed.
                if (other.gameObject.GetComponent<Rigidbody>() != null)
                {
                    if (other.gameObject.GetComponent<FistVR.FVRPhysicalObject>() != null)
                    {
                        // Items sitting in a quickbelt slot are left where they are.
                        if (other.gameObject.GetComponent<FistVR.FVRPhysicalObject>().m_quickbeltSlot != null)
                        {
                            return;
                        }
                        if (isYellowPortal)
                        {
                            other.gameObject.GetComponent<Rigidbody>().velocity = Vector3.zero;
                            other.transform.position = pGun.bluePortalObjOut.transform.position;
                            // Unlike the player's effect, this one is placed at the out point's
                            // position and rotation without a parent.
                            Instantiate(splode, pGun.bluePortalOut.transform.position, pGun.bluePortalOut.transform.rotation);
                        }
                        else
                        {
                            other.gameObject.GetComponent<Rigidbody>().velocity = Vector3.zero;
                            other.transform.position = pGun.yellowPortalObjOut.transform.position;
                            Instantiate(splode, pGun.yellowPortalOut.transform.position, pGun.yellowPortalOut.transform.rotation);
                        }
                        return;
                    }
                    // This runs for every other rigidbody; physical objects were moved above.
                    if (isYellowPortal)
                    {
                        other.gameObject.GetComponent<Rigidbody>().velocity = Vector3.zero;
                        other.transform.position = pGun.bluePortalObjOut.transform.position;
                        Instantiate(splode, pGun.bluePortalOut.transform.position, pGun.bluePortalOut.transform.rotation);
                    }
                    else
                    {
                        other.gameObject.GetComponent<Rigidbody>().velocity = Vector3.zero;
                        other.transform.position = pGun.yellowPortalObjOut.transform.position;
                        Instantiate(splode, pGun.yellowPortalOut.transform.position, pGun.yellowPortalOut.transform.rotation);
                    }
                }
            }
        }
        /// <summary>
        /// The face stays hidden until both portals of the pair exist in the scene.
        /// </summary>
        void Update()
        {
            if (gameObject.activeInHierarchy && otherPotral.activeInHierarchy)
                face.SetActive(true);
            else
                face.SetActive(false);

        }
    }
}
