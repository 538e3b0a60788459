/*
 * Lets the player ride a moving object: while a head-following proxy is inside this trigger, the
 * player's movement manager is parented to parent.
 */
using FistVR;
using UnityEngine;

namespace PrineRen
{
    public class RideWhenPlayerIsOn: MonoBehaviour
    {
        public Transform parent;
        public GameObject followhead;
        void Start()
        {
        }
        void OnTriggerStay(Collider other)
        {
            if (other.gameObject == followhead)
            {
                GM.CurrentMovementManager.gameObject.transform.SetParent(parent.transform);
            }
        }
        void OnTriggerExit(Collider other)
        {
            if (other.gameObject == followhead)
            {
                // Unparenting keeps only the yaw, so the player is left upright after riding a
                // tilted parent; OnDisable and OnDestroy do the same.
                GM.CurrentMovementManager.gameObject.transform.SetParent(null);
                GM.CurrentMovementManager.gameObject.transform.eulerAngles = new Vector3(0, GM.CurrentMovementManager.gameObject.transform.eulerAngles.y, 0);
            }
        }
        void Update()
        {
            // followhead must be inside the trigger for the stay and exit events to fire, so it is
            // moved to the head every frame.
            followhead.transform.position = GM.CurrentMovementManager.Head.transform.position;
        }
        void OnDisable()
        {
            GM.CurrentMovementManager.gameObject.transform.SetParent(null);
            GM.CurrentMovementManager.gameObject.transform.eulerAngles = new Vector3(0, GM.CurrentMovementManager.gameObject.transform.eulerAngles.y, 0);
        }
        void OnDestroy()
        {
            GM.CurrentMovementManager.gameObject.transform.SetParent(null);
            GM.CurrentMovementManager.gameObject.transform.eulerAngles = new Vector3(0, GM.CurrentMovementManager.gameObject.transform.eulerAngles.y, 0);
            Destroy(followhead.gameObject);
        }
    }
}
