/*
 * Extends the lock-on reticle into an automatic fire mode for a Handgun. Trigger events maintain
 * currentAI. While the gun is held, the selector is off zero and the trigger is pulled past 15
 * degrees, FixedUpdate locks up to 18 links that are under 10 degrees from forward and not blocked
 * on lm, and it shows one mark per lock. After release, if ready was set, each physics step aims
 * lookAtObj at the nearest lock and calls Fire, until no lock is left or the magazine is empty.
 * Locks are dropped only beyond 15 degrees.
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
    public class SPMK6Upgraded : MonoBehaviour
    {
        /// <summary>
        /// Set while the trigger is pulled and cleared when locks run out or the magazine is empty.
        /// It decides whether a released trigger fires.
        /// </summary>
        public bool ready = false;

        public Handgun gunitself;

        public GameObject selector;

        public GameObject trigger;

        public GameObject mark;

        public Transform lookbase;

        /// <summary>
        /// A marker pool indexed like linkInAngle. It needs at least 18 entries, the lock cap, so
        /// that marks[i] stays in range.
        /// </summary>
        public List<GameObject> marks;

        /// <summary>
        /// Layers that count as blocking when line of sight to a candidate is checked.
        /// </summary>
        public LayerMask lm;

        public Transform nearestAI;

        public GameObject lookAtObj;

        public GameObject laserpoint;

        public GameObject muzzle;

        public FVRPhysicalObject obj;

        Vector3 velocity;

        public float cd = 0.5f;

        public List<SosigLink> currentAI = null;

        public float distanceNearest = 0;

        public List<SosigLink> linkInAngle = null;

        public float muzzleToTarget = 0;

        void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.name == "Sosig_Torso")
            {
                // A torso without a SosigLink adds a null entry, which FixedUpdate later prunes.
                currentAI.Add(other.gameObject.GetComponent<SosigLink>());
            }
        }

        void OnTriggerExit(Collider other)
        {
            if (other.gameObject.name == "Sosig_Torso")
            {
                if (other.gameObject.GetComponent<SosigLink>() != null)
                {
                    currentAI.Remove(other.gameObject.GetComponent<SosigLink>());
                }
            }
        }

        void Update()
        {
            // lookAtObj is detached every frame so the weapon's rotation does not carry it along;
            // only its position is copied from lookbase, and FixedUpdate sets its rotation.
            lookAtObj.transform.SetParent(null);
            lookAtObj.transform.position = lookbase.position;
        }

        private void FixedUpdate()
        {

            // Each physics step, every marker is unparented and turned to face the player's head,
            // so markers keep world positions set elsewhere.
            foreach (GameObject targetMark in marks)
            {
                targetMark.transform.SetParent(null);
                AxisLookAt(targetMark.transform, GM.CurrentPlayerBody.Head.position, Vector3.forward);
            }

            if (currentAI.Count > 0)
            {
                for (var i = currentAI.Count - 1; i >= 0; i--)
                {
                    if (currentAI[i] == null)
                    {
                        currentAI.RemoveAt(i);
                    }
                }
            }
            // The idle state covers two cases: not held, or the selector reading exactly 0
            // degrees. It shows the laser and hides the reticle and all marks.
            if (obj.m_hand == null || selector.transform.localEulerAngles.x == 0)
            {
                laserpoint.SetActive(true);
                mark.SetActive(false);
                mark.transform.localPosition = new Vector3(0f, 0f, 0f);
                lookAtObj.transform.eulerAngles = lookbase.eulerAngles;
                for (var i = 0; i < marks.Count; i++) //清除目标标记
                {
                    marks[i].SetActive(false);
                }
            }
            if (obj.m_hand != null)
            {
                if (selector.transform.localEulerAngles.x != 0 )
                {
                    // A trigger at or below 15 degrees counts as released, and above 15 as pulled.
                    // Pulled is the lock phase; released with ready set is the firing phase.
                    if (gunitself.Trigger.transform.localEulerAngles.x <= 15f)
                    {
                        laserpoint.SetActive(false);
                        if (ready == false)
                        {
                            // When not ready, nothing is armed, so the reticle and marks are
                            // cleared every step.
                            cd = 0.25f;
                            mark.SetActive(false);
                            mark.transform.localPosition = new Vector3(0f, 0f, 0f);
                            lookAtObj.transform.eulerAngles = lookbase.eulerAngles;
                            for (var i = 0; i < marks.Count; i++) //清除目标标记
                            {
                                marks[i].SetActive(false);
                            }
                        }
                        else if (ready == true)
                        {
                            // Mark i tracks lock i. A null lock hides its mark and parks it at
                            // this object's position.
                            for (var i = 0; i < linkInAngle.Count; i++) //脱离攻击时，确保标记消失
                            {
                                if (linkInAngle[i] != null)
                                {
                                    marks[i].SetActive(true);
                                    marks[i].transform.position = linkInAngle[i].gameObject.transform.position;
                                }
                                else if (linkInAngle[i] == null)
                                {
                                    marks[i].SetActive(false);
                                    marks[i].transform.position = base.gameObject.transform.position;
                                }
                            }
                            // Marks past the end of a shrunken lock list are hidden too.
                            for (var i = linkInAngle.Count; i < marks.Count; i++)
                            {
                                marks[i].SetActive(false);
                            }
                            if (nearestAI != null)
                            {
                                AxisLookAt(lookAtObj.transform, nearestAI.position, Vector3.forward); //使base指向target特定轴
                                // Fire is requested on every physics step that has a target while
                                // ready is set.
                                gunitself.Fire();
                            }
                            // This value of nearestAI is overwritten again at the end of
                            // FixedUpdate, after pruning.
                            if (linkInAngle.Count > 0)
                            {
                                nearestAI = GetNearestGameObject(base.transform, linkInAngle);
                            }
                            else if (linkInAngle.Count <= 0)
                            {
                                ready = false;
                            }
                            if (linkInAngle.Count <= 0)
                            {
                                ready = false;
                            }
                            // An empty magazine ends the firing phase; with no magazine attached,
                            // ready is left unchanged.
                            if (gunitself.Magazine != null)
                            {
                                if (gunitself.Magazine.m_numRounds <= 0)
                                {
                                    ready = false;
                                }

                            }
                        }
                        if (linkInAngle.Count > 0)
                        {
                            nearestAI = GetNearestGameObject(base.transform, linkInAngle);
                        }
                        //锁头阶段
                    }
                    else if (gunitself.Trigger.transform.localEulerAngles.x > 15f)
                    {
                        // Pulling the trigger arms the firing phase even with nothing locked.
                        // After release, ready is cleared on the first step that finds linkInAngle
                        // empty.
                        ready = true;
                        laserpoint.SetActive(false);

                        if (nearestAI != null)
                        {
                            distanceNearest = Vector3.Distance(base.transform.position, nearestAI.transform.position);
                            muzzleToTarget = Vector3.Angle(muzzle.transform.forward, nearestAI.transform.position - base.transform.position);
                            // The reticle limit here is 50 m, wider than the 30 m used by SPMK6.
                            if (muzzleToTarget < 10f && distanceNearest < 50f)
                            {
                                mark.SetActive(true);
                                mark.transform.position = Vector3.SmoothDamp(mark.transform.position, nearestAI.transform.position, ref velocity, 0.01f); //移动魔术准星位置
                                AxisLookAt(lookAtObj.transform, nearestAI.position, Vector3.forward); //使base指向target特定轴
                            }
                        }

                        // While the trigger is held, the marks are kept on the current locks each
                        // step, using the same index pairing as in the firing phase.
                        for (var i = 0; i < linkInAngle.Count; i++) //选中目标时标记
                        {
                            if (linkInAngle[i] != null)
                            {
                                marks[i].SetActive(true);
                                marks[i].transform.position = linkInAngle[i].gameObject.transform.position;
                            }
                            else if (linkInAngle[i] == null)
                            {
                                marks[i].SetActive(false);
                                marks[i].transform.position = base.gameObject.transform.position;
                            }
                        }
                        // Marks past the end of a shrunken lock list are hidden too.
                        for (var i = linkInAngle.Count; i < marks.Count; i++)
                        {
                            marks[i].SetActive(false);
                        }
                        if (GM.CurrentPlayerBody != null) //妙妙准星
                        {
                            // The sight mark is turned to face the player's head.
                            AxisLookAt(mark.transform, GM.CurrentPlayerBody.Head.position, Vector3.forward);
                        }
                    }
                }
            }
            // New locks are added only in the lock phase and only while fewer than 18 are held.
            // With 18 held, further candidates are ignored until one drops out.
            if (currentAI.Count > 0)
            {
                for (var i = 0; i < currentAI.Count; i++)
                {
                    if (currentAI[i] != null)
                    {
                        if (Vector3.Angle(base.transform.forward, currentAI[i].transform.position - base.transform.position) < 10f) //选取在目标夹角的AI
                        {
                            if (!(linkInAngle.Contains(currentAI[i])))
                            {
                                if (linkInAngle.Count < 18)
                                {
                                    if (obj.m_hand != null)
                                    {
                                        if (selector.transform.localEulerAngles.x != 0)
                                        {
                                            if (gunitself.Trigger.transform.localEulerAngles.x > 15f)
                                            {
                                                // The ray runs from lookbase toward the candidate's
                                                // torso.
                                                Ray testRay = new Ray(lookbase.transform.position, currentAI[i].gameObject.transform.position - lookbase.transform.position);


                                                // The hit itself is discarded, because only blocking
                                                // matters. The ray length equals the distance to the
                                                // torso, so colliders beyond it do not count.
                                                if (!Physics.Raycast(testRay, out _, Vector3.Distance(lookbase.transform.position, currentAI[i].gameObject.transform.position), lm))
                                                {
                                                    linkInAngle.Add(currentAI[i]);
                                                }
                                            }
                                        }
                                    }
                                }

                                 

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
            }

            if (linkInAngle.Count > 0)
            {
                // Walks backwards so a removal does not skip the next entry.
                for (var i = linkInAngle.Count - 1; i >= 0; i--)
                {
                    if (linkInAngle[i] != null)
                    {
                        // Entry needs under 10 degrees and removal needs over 15, so a lock
                        // between 10 and 15 degrees is kept while a new candidate there is
                        // refused.
                        if (Vector3.Angle(base.transform.forward, linkInAngle[i].transform.position - base.transform.position) > 15f)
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
            // The nearest target is chosen after pruning, and is null once no lock is left.
            nearestAI = GetNearestGameObject(base.transform, linkInAngle);
            //指向结束
        }

        /// <summary>
        /// This is the same rotation as in SPMK6: the shortest turn that brings the local
        /// directionAxis onto the direction from tr_self to lookPos, about their cross product.
        /// </summary>
        private void AxisLookAt(Transform tr_self, Vector3 lookPos, Vector3 directionAxis)
        {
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
        /// This returns the closest link's transform, the earlier entry on ties. It returns null
        /// for an empty list or a null first entry.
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
