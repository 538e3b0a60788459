/*
 * Drives a lock-on reticle for a held object. A trigger volume collects Sosig torso links into
 * currentAI, and each Update copies those within 10 degrees of this object's forward axis into
 * linkInAngle. The nearest of those becomes nearestAI. While the object is held and that target is
 * under 30 m and 10 degrees from the muzzle, the mark is eased onto it and lookAtObj is turned
 * toward it. currentAI must be assigned before any trigger fires, because the handlers call Add
 * and Remove on it directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using FistVR;
using HarmonyLib;
using UnityEngine;
using BepInEx;
using BepInEx.Configuration;

namespace PrineRen
{
    public class SPMK6 : MonoBehaviour
    {
        public GameObject mark;

        /// <summary>
        /// Chosen at the end of each Update from linkInAngle and used by the next Update.
        /// </summary>
        public Transform nearestAI;

        public GameObject lookAtObj;

        public GameObject muzzle;

        public FVRPhysicalObject obj;

        Vector3 velocity;

        /// <summary>
        /// Torso links inside the trigger volume. An entry turns null when its object is destroyed,
        /// and Update prunes it.
        /// </summary>
        public List<SosigLink> currentAI = null;

        public float distanceNearest = 0;

        /// <summary>
        /// The part of currentAI that lies inside the forward cone, kept without duplicates.
        /// </summary>
        public List<SosigLink> linkInAngle = null;

        public float muzzleToTarget = 0;

        void OnTriggerEnter(Collider other)
        {
            // Matches by exact object name. A torso without a SosigLink adds a null entry, which
            // Update later removes.
            if (other.gameObject.name == "Sosig_Torso")
            {
                currentAI.Add(other.gameObject.GetComponent<SosigLink>());
            }
        }

        void OnTriggerExit(Collider other)
        {

            if (other.gameObject.name == "Sosig_Torso")
            {
                // List.Remove deletes only the first matching entry and does nothing if the link
                // is absent.
                currentAI.Remove(other.gameObject.GetComponent<SosigLink>());
            }
        }

        private void Update()
        {
            // The distance and angle tested here are last frame's values, since they are
            // recomputed below; any failing condition hides the mark and resets the mark and aim
            // object.
            if (obj.m_hand == null || linkInAngle == null || currentAI == null || nearestAI == null || distanceNearest > 30 || muzzleToTarget > 10)
            {
                mark.SetActive(false);
                mark.transform.localPosition = new Vector3(0f, 0f, 0f);
                lookAtObj.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
            }

            if (nearestAI != null)
            {
                if (obj.m_hand != null)
                {
                    // Distance is measured from this object, but the angle is measured from the
                    // muzzle's forward axis: a target 20 m away and 5 degrees off the muzzle
                    // passes both limits.
                    distanceNearest = Vector3.Distance(base.transform.position, nearestAI.transform.position);
                    muzzleToTarget = Vector3.Angle(muzzle.transform.forward, nearestAI.transform.position - base.transform.position);
                    if (muzzleToTarget < 10f && distanceNearest < 30f)
                    {


                        mark.SetActive(true);
                        // A 0.01 s smoothing time makes the mark catch up almost at once; velocity
                        // carries the damping state between frames.
                        mark.transform.position = Vector3.SmoothDamp(mark.transform.position, nearestAI.transform.position, ref velocity, 0.01f); //移动魔术准星位置


                        AxisLookAt(lookAtObj.transform, nearestAI.position, Vector3.forward); //使base指向target特定轴
                    }
                }
            }
            // The mark is turned to face the aim object.
            AxisLookAt(mark.transform, lookAtObj.transform.position, Vector3.forward);

            if (linkInAngle != null)
            {
                for (var i = linkInAngle.Count - 1; i >= 0; i--)
                {
                    if (linkInAngle[i] != null)
                    {
                        // Drops links more than 10 degrees off forward. Destroyed (null) links are
                        // dropped as well. Walking backwards, a removal skips no entry.
                        if (Vector3.Angle(base.transform.forward, linkInAngle[i].transform.position - base.transform.position) > 10)
                        {
                            linkInAngle.RemoveAt(i);
                        }
                    }
                    else if (linkInAngle[i] == null)
                    {
                        linkInAngle.RemoveAt(i);
                    }
                }
            }

            if (currentAI != null)
            {
                // Links in the cone that are not yet locked are added. This cone uses this
                // transform's forward, not the muzzle's.
                for (var i = 0; i < currentAI.Count; i++)
                {
                    if (currentAI[i] != null)
                    {
                        if (Vector3.Angle(base.transform.forward, currentAI[i].transform.position - base.transform.position) < 10) //选取在目标夹角的AI
                        {
                            // linkInAngle is dereferenced here without a check, so it must be
                            // assigned whenever currentAI is.
                            if (!(linkInAngle.Contains(currentAI[i])))
                            {
                                linkInAngle.Add(currentAI[i]);

                            }
                        }
                    }
                }
                for (var i = currentAI.Count - 1; i >= 0; i--) //删去中途死亡的AI   
                {
                    if (currentAI[i] == null)
                    {
                        currentAI.RemoveAt(i);
                    }
                }

                if (linkInAngle != null)
                {
                    // This is null when linkInAngle is empty or when its first entry is null.
                    nearestAI = GetNearestGameObject(base.transform, linkInAngle);
                }
            }
        }
        //指向结束

        private void AxisLookAt(Transform tr_self, Vector3 lookPos, Vector3 directionAxis)
        {
            // Rotates tr_self by the shortest rotation that turns its local directionAxis onto the
            // direction to lookPos, leaving its position unchanged. For example, an axis 90
            // degrees off the target direction is turned 90 degrees about the cross product of the
            // two.
            var oldRotation = tr_self.rotation;

            //Get direction
            var lookDir = lookPos - tr_self.position; //base的位置仍旧不变
            var targetDir = tr_self.rotation * directionAxis; //目的地方向=当前fovtor的值相乘() ，previous=(self-> shoot）

            //Get axis and angle
            var axis = Vector3.Cross(targetDir, lookDir).normalized; //找出垂直于两个向量的值

            var angle = Vector3.Angle(targetDir, lookDir); //找出两个向量的夹角

            //Rotate towards then change to local Euler
            tr_self.rotation = Quaternion.AngleAxis(angle, axis) * oldRotation;//从self指向lookpos
            tr_self.localEulerAngles = new Vector3(tr_self.localEulerAngles.x, tr_self.localEulerAngles.y, tr_self.localEulerAngles.z);
        }

        /// <summary>
        /// A linear scan that returns the transform of the link closest to player; on a tie the
        /// earlier entry wins. It returns null for an empty list or a null first entry, even if
        /// later entries are valid, and it skips later null entries.
        /// </summary>
        public Transform GetNearestGameObject(Transform player, List<SosigLink> objects)
        {
            Transform selectedObject = null;
            if (objects.Count > 0)
            {
                if (objects[0] != null)
                {
                    selectedObject = objects[0].transform;
                    float minimumDistance = Vector3.Distance(player.position, objects[0].transform.position);
                    for (int i = 1; i < objects.Count; i++)
                    {
                        if (objects[i] != null)
                        {
                            float dist = Vector3.Distance(player.position, objects[i].transform.position);
                            if (minimumDistance > dist)
                            {
                                minimumDistance = dist;
                                selectedObject = objects[i].transform;
                            }
                        }
                    }
                }
            }
            return selectedObject;
        }
    }
}
