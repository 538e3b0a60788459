/*
 * Runs a sentry turret built on the FistVR types. Melee hits from the player build it up through
 * three levels and refill its ammo, while any other damage wears its life down until it bursts
 * into gibs. Each FixedUpdate step runs in a fixed order: grab rules, remote aiming by a held
 * remoter and a laser mark, packing and unpacking, an idle sweep or tracking of the chosen sosig,
 * firing by level, build-speed easing, the upgrade sequence, and per-level upkeep. Damage and
 * FixedUpdate share state only through fields: levelup and cd tie hits to upgrades and animation
 * speed, curlevel picks which joints, guns and level objects are live, and fire, search, bypassed
 * and laserMark carry aiming decisions from one stage or step to the next. Start must run first so
 * the AI entities carry a team IFF.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine;
using FistVR;
using UnityEngine.SceneManagement;

namespace PrineRen
{
    /// <summary>
    /// Implements IFVRDamageable so the game can deliver hits to Damage; everything else is driven
    /// by Unity's Start and FixedUpdate. Most fields are public and set in the inspector, and their
    /// defaults describe an unbuilt sentry at level 0 with full ammo.
    /// </summary>
    public class UpgradeSentry : MonoBehaviour, IFVRDamageable
    {
        /// <summary>
        /// Sorts every hit into one of two kinds by comparing its source IFF with the player's IFF
        /// and its class with Melee. A player melee hit is a build or refill hit; anything else is
        /// harm. The second test is the exact complement of the first, so exactly one branch acts
        /// on any hit.
        /// </summary>
        public void Damage(Damage d)
        {
            if (d.Source_IFF == GM.CurrentPlayerBody.m_playerIFF && d.Class == FistVR.Damage.DamageClass.Melee)
            {
                // Build hits count only while a level object or the toolbox is active. While only
                // build geometry or a pack or unpack animation is showing, they add nothing.
                if (Level1.activeInHierarchy == true || Level2.activeInHierarchy == true || Level3.activeInHierarchy == true || toolbox.activeInHierarchy == true)
                {
                    
                    // cd is shared with FixedUpdate, which counts it down every step, so build
                    // hits are accepted at most once per 1.5 seconds. While cd is above zero,
                    // FixedUpdate also eases build animation speed and build audio pitch toward
                    // double.
                    if (cd <= 0f)
                    {
                        life += 250f;
                        // Random.Range with int arguments excludes its upper bound, so each hit
                        // adds 400 to 499. Level 1 needs only 100, so one hit is enough. Levels 2
                        // and 3 need 1000, which takes exactly three hits: two give at most 998,
                        // and three give at least 1200.
                        levelup += UnityEngine.Random.Range(400, 500);
                        cd = 1.5f;
                        // The refills are not capped here; FixedUpdate clamps the counts back to
                        // 500, 1000 and 10 on its next step.
                        cannonnum += 250f;
                        lmgLnum += 250f; lmgRnum += 250f; lmgLnum2 += 250f; lmgRnum2 += 250f;
                        rocketnum += 5f;
                    }
                }
                // With no level object active (packed, toolbox showing, or mid-animation), every
                // player melee hit restarts the 1.5 second wait, including hits the cd check above
                // rejected.
                if (Level1.activeInHierarchy == false && Level2.activeInHierarchy == false && Level3.activeInHierarchy == false)
                {
                    cd = 1.5f;
                }
            }
            if (d.Source_IFF != GM.CurrentPlayerBody.m_playerIFF || d.Class != FistVR.Damage.DamageClass.Melee)
            {
                // At level 0 the sentry takes no harm. From level 1 on, each harmful hit removes
                // 250 to 399 life regardless of the damage's own size. Example: at level 1 with
                // the full 5000 and no repairs, at least 13 hits are needed, since 12 hits remove
                // at most 4788.
                if (curlevel >= 1)
                {
                    life -= UnityEngine.Random.Range(250, 400);
                    if (life <= 0f)
                    {
                        // On death it plays the death sound, spawns the four gib prefabs and the
                        // explosion at the sentry's position and rotation, then destroys the whole
                        // sentry object.
                        SM.PlayCoreSound(FVRPooledAudioType.Impact, death, base.gameObject.transform.position);
                        Instantiate(gibs1, base.gameObject.transform.position, base.gameObject.transform.rotation);
                        Instantiate(gibs2, base.gameObject.transform.position, base.gameObject.transform.rotation);
                        Instantiate(gibs3, base.gameObject.transform.position, base.gameObject.transform.rotation);
                        Instantiate(gibs4, base.gameObject.transform.position, base.gameObject.transform.rotation);
                        Instantiate(explosion, base.gameObject.transform.position, base.gameObject.transform.rotation);
                        Destroy(base.gameObject);
                    }
                }
            }
        }
        
        public bool selfdestroy = false;
        public float sdcd = 0;


        /// <summary>
        /// True while a remoter in one hand steers the sentry toward the laser mark of the object
        /// in the other hand. It switches aiming from automatic tracking to the mark, and firing
        /// from the angle check to the remoter's trigger.
        /// </summary>
        public bool bypassed = false;

        /// <summary>
        /// Looks up the scene's MF_TeamManager and caches it in TMM; SearchTarget later uses it to
        /// limit targets to blue-team sosigs. With a manager, all three AI entities take the first
        /// red IFF; without one they take IFF 0.
        /// </summary>
        private void Start()
        {
            if (UnityEngine.Object.FindObjectOfType<MF_TeamManager>() != null)
            {
                TMM = UnityEngine.Object.FindObjectOfType<MF_TeamManager>();

                ai1.IFFCode = TMM.IFFsRed[0];

                ai2.IFFCode = TMM.IFFsRed[0];

                ai3.IFFCode = TMM.IFFsRed[0];
            }
            else if (UnityEngine.Object.FindObjectOfType<MF_TeamManager>() == null)
            {
                ai1.IFFCode = 0;

                ai2.IFFCode = 0;

                ai3.IFFCode = 0;
            }
        }

        /// <summary>
        /// Grace time in seconds that a bypass survives with no laser mark before FixedUpdate hands
        /// control back to automatic aiming. It is refilled to 2 on every step a mark exists.
        /// </summary>
        public float BPCD = 2f;

        /// <summary>
        /// Runs the whole sentry each physics step, and the order of stages matters. The firing
        /// block acts on the fire value set earlier this step by the remote, or at the end of the
        /// previous step by the per-level block. A sosigLink found by SearchTarget is aimed at from
        /// the next step, though the per-level fire check at the end already uses it.
        /// </summary>
        private void FixedUpdate()
        {

            // If any of the nine weapon references is gone, the sentry destroys itself and skips
            // the rest of the step, so no later stage touches a missing gun.
            if (cannon == null || lmgL == null || lmgR == null || lmgL2 == null || lmgR2 == null || rocket1 == null || rocket2 == null || rocket3 == null || rocket4 == null)
            {
                Destroy(base.gameObject);
                return;
            }


            // While any unpack animation is active, the sentry is forced out of any hand holding
            // it, and its interaction flags are switched to simple and non-distant.
            if (Rev11.activeInHierarchy == true || Rev22.activeInHierarchy == true || Rev33.activeInHierarchy == true)
            {
                if (maingrab.IsHeld == true)
                {
                    maingrab.ForceBreakInteraction();
                }
                    maingrab.IsSimpleInteract = true;
                    maingrab.DistantGrabbable = false;
            }
            // With no unpack animation and no build geometry showing, the flags are set back to
            // normal, distant-grabbable interaction.
            if (Rev11.activeInHierarchy == false && Rev22.activeInHierarchy == false && Rev33.activeInHierarchy == false && Level1Geo.activeInHierarchy == false && Level2Geo.activeInHierarchy == false && Level3Geo.activeInHierarchy == false)
            {
                maingrab.IsSimpleInteract = false;
                maingrab.DistantGrabbable = true;
            }

            // Build geometry shows during an upgrade. The same release and flag switch apply, and
            // because the remote block below is skipped while it shows, the flags stay that way
            // for the step.
            if (Level1Geo.activeInHierarchy == true || Level2Geo.activeInHierarchy == true || Level3Geo.activeInHierarchy == true)
            {
                if (maingrab.IsHeld == true)
                {
                    maingrab.ForceBreakInteraction();
                }
                maingrab.IsSimpleInteract = true;
                maingrab.DistantGrabbable = false;
            }
            // With no level object active the turret cannot act, so bypass, laser mark and
            // searching are all cleared. An active level turns search on here, and later stages
            // may clear it again.
            if (Level1.activeInHierarchy == false && Level2.activeInHierarchy == false && Level3.activeInHierarchy == false)
            {
                bypassed = false;
                laserMark = null;
                search = false;
            }
            if (Level1.activeInHierarchy == true || Level2.activeInHierarchy == true || Level3.activeInHierarchy == true)
            {
                search = true;
            }
            // Remote control is only checked while no build geometry shows. Each hand is tested
            // the same way. If it holds the object named TF2SentryRemoter(Clone), and the other
            // hand holds an object whose GrabToEnable has an OBJtoEnable2, that object becomes
            // laserMark and bypass is switched on. If any link in that chain is missing, the mark
            // and the bypass are cleared.
            if (Level1Geo.activeInHierarchy == false && Level2Geo.activeInHierarchy == false && Level3Geo.activeInHierarchy == false)
            {
                if (GM.CurrentMovementManager.Hands[0].m_currentInteractable != null)
                {

                    if (GM.CurrentMovementManager.Hands[0].m_currentInteractable.gameObject.name == "TF2SentryRemoter(Clone)")
                    {

                        if (GM.CurrentMovementManager.Hands[0].OtherHand.m_currentInteractable != null)
                        {

                            if (GM.CurrentMovementManager.Hands[0].OtherHand.m_currentInteractable.gameObject.GetComponent<GrabToEnable>() != null)
                            {

                                if (GM.CurrentMovementManager.Hands[0].OtherHand.m_currentInteractable.gameObject.GetComponent<GrabToEnable>().OBJtoEnable2 != null)
                                {
                                    // The remoter hand's analogue trigger sets fire directly, with
                                    // a hard threshold: 0.81 fires, and 0.8 or less does not.
                                    if (GM.CurrentMovementManager.Hands[0].Input.TriggerFloat > 0.8f)
                                    {
                                        fire = true;
                                    }
                                    else if (GM.CurrentMovementManager.Hands[0].Input.TriggerFloat <= 0.8f)
                                    {
                                        fire = false;
                                    }
                                    bypassed = true;
                                    laserMark = GM.CurrentMovementManager.Hands[0].OtherHand.m_currentInteractable.gameObject.GetComponent<GrabToEnable>().OBJtoEnable2.gameObject;
                                }
                                else if (GM.CurrentMovementManager.Hands[0].OtherHand.m_currentInteractable.gameObject.GetComponent<GrabToEnable>().OBJtoEnable2 == null)
                                {

                                    laserMark = null;
                                    bypassed = false;

                                }
                            }
                            else if (GM.CurrentMovementManager.Hands[0].OtherHand.m_currentInteractable.gameObject.GetComponent<GrabToEnable>() == null)
                            {
                                laserMark = null;
                                bypassed = false;

                            }
                        }
                        else if (GM.CurrentMovementManager.Hands[0].OtherHand.m_currentInteractable == null)
                        {
                            laserMark = null;
                            bypassed = false;

                        }
                    }
                }

                // Mirror of the hand 0 test with the hands swapped. It runs second, so whatever it
                // sets stands for the rest of the step.
                if (GM.CurrentMovementManager.Hands[1].m_currentInteractable != null)
                {

                    if (GM.CurrentMovementManager.Hands[1].m_currentInteractable.gameObject.name == "TF2SentryRemoter(Clone)")
                    {

                        if (GM.CurrentMovementManager.Hands[1].OtherHand.m_currentInteractable != null)
                        {

                            if (GM.CurrentMovementManager.Hands[1].OtherHand.m_currentInteractable.gameObject.GetComponent<GrabToEnable>() != null)
                            {

                                if (GM.CurrentMovementManager.Hands[1].OtherHand.m_currentInteractable.gameObject.GetComponent<GrabToEnable>().OBJtoEnable2 != null)
                                {
                                    if (GM.CurrentMovementManager.Hands[1].Input.TriggerFloat > 0.8f)
                                    {
                                        fire = true;
                                    }
                                    else if (GM.CurrentMovementManager.Hands[1].Input.TriggerFloat <= 0.8f)
                                    {
                                        fire = false;
                                    }
                                    bypassed = true;
                                    laserMark = GM.CurrentMovementManager.Hands[1].OtherHand.m_currentInteractable.gameObject.GetComponent<GrabToEnable>().OBJtoEnable2.gameObject;
                                }
                                else if (GM.CurrentMovementManager.Hands[1].OtherHand.m_currentInteractable.gameObject.GetComponent<GrabToEnable>().OBJtoEnable2 == null)
                                {

                                    laserMark = null;
                                    bypassed = false;

                                }
                            }
                            else if (GM.CurrentMovementManager.Hands[1].OtherHand.m_currentInteractable.gameObject.GetComponent<GrabToEnable>() == null)
                            {
                                laserMark = null;
                                bypassed = false;
                            }
                        }
                        else if (GM.CurrentMovementManager.Hands[1].OtherHand.m_currentInteractable == null)
                        {
                            laserMark = null;
                            bypassed = false;

                        }
                    }
                }

                // Empty hands cancel the bypass.
                if (GM.CurrentMovementManager.Hands[0].m_currentInteractable == null && GM.CurrentMovementManager.Hands[1].m_currentInteractable == null)
                {

                    bypassed = false;
                    laserMark = null;

                }

                // When both hands hold something, two non-remoter objects cancel the bypass, and
                // so do two remoters: with two remoters, neither pairing is honoured.
                if (GM.CurrentMovementManager.Hands[0].m_currentInteractable != null && GM.CurrentMovementManager.Hands[1].m_currentInteractable != null)
                {

                    if (GM.CurrentMovementManager.Hands[0].m_currentInteractable.gameObject.name != "TF2SentryRemoter(Clone)" && GM.CurrentMovementManager.Hands[1].m_currentInteractable.gameObject.name != "TF2SentryRemoter(Clone)")
                    {
                        bypassed = false;
                        laserMark = null;

                    }
                    if (GM.CurrentMovementManager.Hands[0].m_currentInteractable.gameObject.name == "TF2SentryRemoter(Clone)" && GM.CurrentMovementManager.Hands[1].m_currentInteractable.gameObject.name == "TF2SentryRemoter(Clone)")
                    {
                        bypassed = false;
                        laserMark = null;
                    }

                }
                maingrab.IsSimpleInteract = false;
                maingrab.DistantGrabbable = true;
            }
            

            // While the sentry is held or stowed in a quickbelt slot, the current level's hinge
            // objects are reset to zero local rotation, that level's grabbed flag is set, and
            // search and fire are cleared at this point. The grabbed flags drive the pack and
            // unpack sequences below.
            if (maingrab.IsHeld || maingrab.m_quickbeltSlot != null) { if (curlevel == 1) { HX1.gameObject.transform.localEulerAngles = new Vector3(0, 0, 0); HY1.gameObject.transform.localEulerAngles = new Vector3(0, 0, 0); grabbed1 = true; search = false; fire = false; } };
            if (maingrab.IsHeld || maingrab.m_quickbeltSlot != null) { if (curlevel == 2) { HX2.gameObject.transform.localEulerAngles = new Vector3(0, 0, 0); HY2.gameObject.transform.localEulerAngles = new Vector3(0, 0, 0); grabbed2 = true; search = false; fire = false; } };
            if (maingrab.IsHeld || maingrab.m_quickbeltSlot != null) { if (curlevel == 3) { HX3.gameObject.transform.localEulerAngles = new Vector3(0, 0, 0); HY3.gameObject.transform.localEulerAngles = new Vector3(0, 0, 0); grabbed3 = true; search = false; fire = false; } };
            // Once the sentry is neither held nor stowed, only the current level's grabbed flag is
            // cleared.
            if (!maingrab.IsHeld && maingrab.m_quickbeltSlot == null && curlevel == 1)
            {
                grabbed1 = false;
            }
            if (!maingrab.IsHeld && maingrab.m_quickbeltSlot == null && curlevel == 2)
            {
                grabbed2 = false;
            }
            if (!maingrab.IsHeld && maingrab.m_quickbeltSlot == null && curlevel == 3)
            {
                grabbed3 = false;
            }

            // Level 1 packing: cd1 runs from 1 down to 0 with Level1 hidden and Rev1 playing, then
            // the toolbox geometry is shown. Packing and unpacking share cd1 as a progress value,
            // so an interrupted pack resumes where it stopped. None of these sequences run until
            // cdupgrade reaches 0 or less, which happens only once a build has finished.
            if (grabbed1 == true && curlevel == 1 && cdupgrade <= 0)
            {
                anit11.SetBool("Play", false);
                Rev11.SetActive(false);
                if (cd1 > 0f)
                {
                    Level1.SetActive(false);
                    Rev1.SetActive(true);
                    anit1.SetBool("Play", true);
                    cd1 -= Time.deltaTime;
                }
                else if (cd1 <= 0f)
                {
                    
                    anit1.SetBool("Play", false);
                    Rev1.SetActive(false);
                    toolboxGeo.SetActive(true);
                    cd1 = 0f;
                }
            }
            // Unpacking reverses it: the toolbox is hidden, and Rev11 plays while cd1 climbs back
            // to 1 over about a second. Then Level1 is shown again and cd1 is pinned at 1.
            if (grabbed1 == false && curlevel == 1 && cdupgrade <= 0)
            {
                anit1.SetBool("Play", false);
                Rev1.SetActive(false);
                if (cd1 < 1f)
                {
                    toolboxGeo.SetActive(false);
                    Rev11.SetActive(true);
                    anit11.SetBool("Play", true);
                    cd1 += Time.deltaTime;
                }
                else if (cd1 >= 1f)
                {
                    Level1.SetActive(true);
                    anit11.SetBool("Play", false);
                    Rev11.SetActive(false);
                    cd1 = 1f;
                }
            }

            // Level 2 packs in two stages: cd2 runs from 0.25 to 0 with Rev2, then cd1 runs from 1
            // to 0 with Rev1, ending on the toolbox. Example: a fully deployed level 2 takes about
            // 0.25 + 1 = 1.25 seconds of steps to pack.
            if (grabbed2 == true && curlevel == 2 && cdupgrade <= 0)
            {
                anit11.SetBool("Play", false);
                Rev11.SetActive(false);
                anit22.SetBool("Play", false);
                Rev22.SetActive(false);
                if (cd2 > 0f)
                {
                    Level2.SetActive(false);
                    Rev2.SetActive(true);
                    anit2.SetBool("Play", true);
                    cd2 -= Time.deltaTime;
                }
                else if (cd2 <= 0f)
                {
                    anit2.SetBool("Play", false);
                    Rev2.SetActive(false);
                    cd2 = 0f;
                    if (cd1 > 0f)
                    {
                        Rev1.SetActive(true);
                        anit1.SetBool("Play", true);
                        cd1 -= Time.deltaTime;
                    }
                    else if (cd1 <= 0f)
                    {

                        anit1.SetBool("Play", false);
                        Rev1.SetActive(false);
                        toolboxGeo.SetActive(true);
                        cd1 = 0f;
                    }


                }
            }
            // Level 2 unpacks in the opposite order: cd1 rises to 1 with Rev11, then cd2 rises to
            // 0.25 with Rev22, and only then is Level2 shown.
            if (grabbed2 == false && curlevel == 2 && cdupgrade <= 0)
            {
                anit1.SetBool("Play", false);
                Rev1.SetActive(false);
                anit2.SetBool("Play", false);
                Rev2.SetActive(false);
                if (cd1 < 1f)
                {
                    toolboxGeo.SetActive(false);
                    Rev11.SetActive(true);
                    anit11.SetBool("Play", true);
                    cd1 += Time.deltaTime;
                }
                else if (cd1 >= 1f)
                {
                    
                    anit11.SetBool("Play", false);
                    Rev11.SetActive(false);

                    cd1 = 1f;
                    if (cd2 < 0.25f)
                    {
                        Rev22.SetActive(true);
                        anit22.SetBool("Play", true);
                        cd2 += Time.deltaTime;
                    }
                    else if (cd2 >= 0.25f)
                    {
                        Level2.SetActive(true);
                        anit22.SetBool("Play", false);
                        Rev22.SetActive(false);
                        cd2 = 0.25f;
                    }

                }
            }

            // Level 3 adds a cd3 stage with Rev3 ahead of the level 2 and level 1 stages, so a
            // full pack takes about 0.25 + 0.25 + 1 = 1.5 seconds.
            if (grabbed3 == true && curlevel == 3 && cdupgrade <= 0)
            {
                anit11.SetBool("Play", false);
                Rev11.SetActive(false);
                anit22.SetBool("Play", false);
                Rev22.SetActive(false);
                anit33.SetBool("Play", false);
                Rev33.SetActive(false);
                if (cd3 > 0f)
                {
                    Level3.SetActive(false);
                    Rev3.SetActive(true);
                    anit3.SetBool("Play", true);
                    cd3 -= Time.deltaTime;
                }
                else if (cd3 <= 0f)
                {
                    anit3.SetBool("Play", false);
                    Rev3.SetActive(false);
                    cd3 = 0f;
                    if (cd2 > 0f)
                    {
                        Rev2.SetActive(true);
                        anit2.SetBool("Play", true);
                        cd2 -= Time.deltaTime;
                    }
                    else if (cd2 <= 0f)
                    {
                        anit2.SetBool("Play", false);
                        Rev2.SetActive(false);
                        cd2 = 0f;
                        if (cd1 > 0f)
                        {
                            Rev1.SetActive(true);
                            anit1.SetBool("Play", true);
                            cd1 -= Time.deltaTime;
                        }
                        else if (cd1 <= 0f)
                        {

                            anit1.SetBool("Play", false);
                            Rev1.SetActive(false);
                            toolboxGeo.SetActive(true);
                            cd1 = 0f;
                        }


                    }
                }
            }
            // Level 3 unpacks through all three stages. Level3 stays hidden while Rev33 plays and
            // is shown once cd3 reaches 0.25.
            if (grabbed3 == false && curlevel == 3 && cdupgrade <= 0)
            {
                anit1.SetBool("Play", false);
                Rev1.SetActive(false);
                anit2.SetBool("Play", false);
                Rev2.SetActive(false);
                anit3.SetBool("Play", false);
                Rev3.SetActive(false);
                if (cd1 < 1f)
                {
                    toolboxGeo.SetActive(false);
                    Rev11.SetActive(true);
                    anit11.SetBool("Play", true);
                    cd1 += Time.deltaTime;
                }
                else if (cd1 >= 1f)
                {
                    
                    anit11.SetBool("Play", false);
                    Rev11.SetActive(false);

                    cd1 = 1f;
                    if (cd2 < 0.25f)
                    {
                        Rev22.SetActive(true);
                        anit22.SetBool("Play", true);
                        cd2 += Time.deltaTime;
                    }
                    else if (cd2 >= 0.25f)
                    {
                        anit22.SetBool("Play", false);
                        Rev22.SetActive(false);
                        cd2 = 0.25f;
                        if (cd3 < 0.25f)
                        {
                            Level3.SetActive(false);
                            Rev33.SetActive(true);
                            anit33.SetBool("Play", true);
                            cd3 += Time.deltaTime;
                        }
                        else if (cd3 >= 0.25)
                        {
                            anit33.SetBool("Play", false);
                            Rev33.SetActive(false);
                            Level3.SetActive(true);
                            cd3 = 0.25f;
                        }
                    }

                }
            }

            // Automatic mode: the lasers are off, and the aim transforms HX and HY either sweep or
            // track sosigLink.
            if (bypassed != true)
            {
                
                laser1.IsActive = false;

                laser2.IsActive = false;

                laser3.IsActive = false;

                if (sosigLink == null)
                {
                    if (search == true)
                    {
                        if (reverse == false)
                        {
                            // The idle sweep turns HX yaw by 20 degrees per second. reverse flips
                            // at 45 and at 315 (that is, -45), so the head scans a 90 degree arc
                            // at 4.5 seconds per pass.
                            HX.transform.localEulerAngles = new Vector3(0, HX.transform.localEulerAngles.y + 20f * Time.deltaTime, 0);
                        }
                        else if (reverse == true)
                        {
                            HX.transform.localEulerAngles = new Vector3(0, HX.transform.localEulerAngles.y - 20f * Time.deltaTime, 0);
                        }
                        // localEulerAngles reports yaw as 0 to 360, so the 180 split tells the two
                        // sides apart: 50 counts as past the right limit, and 300 as past the
                        // left.
                        if (HX.transform.localEulerAngles.y >= 45f && HX.transform.localEulerAngles.y <= 180f)
                        {
                            reverse = true;
                        }
                        if (HX.transform.localEulerAngles.y <= 315f && HX.transform.localEulerAngles.y > 180f)
                        {
                            reverse = false;
                        }
                        // Pitch (HY's x angle, read as -180 to 180) eases back toward 0.
                        HY.transform.localEulerAngles = new Vector3(Mathf.SmoothDamp(HY.transform.localEulerAngles.x > 180 ? HY.transform.localEulerAngles.x - 360 : HY.transform.localEulerAngles.x, 0f, ref refy1, 0.25f), 0, 0);
                    }
                    alert.SetActive(false);
                }
                else if (sosigLink != null)
                {
                    // After the look-at helpers run, sightX holds only the pitch error to the
                    // target and sightY only the yaw error. Their signs, read through the 0 to 360
                    // reporting, decide which way to step the head.
                    XAxisLookAt(sightX.transform, sosigLink.gameObject.transform.position, Vector3.forward);
                    YAxisLookAt(sightY.transform, sosigLink.gameObject.transform.position, Vector3.forward);
                    // HX and HY chase that error at a fixed 100 degrees per second instead of
                    // snapping, so the head keeps turning until the error changes side. An error
                    // of exactly 0 or 180 leaves that axis still.
                    if (sightY.transform.localEulerAngles.y > 0 && sightY.transform.localEulerAngles.y < 180)
                    {
                        HX.transform.localEulerAngles = new Vector3(0, HX.transform.localEulerAngles.y + 100f * Time.deltaTime, 0);
                    }
                    if (sightY.transform.localEulerAngles.y < 360 && sightY.transform.localEulerAngles.y > 180)
                    {
                        HX.transform.localEulerAngles = new Vector3(0, HX.transform.localEulerAngles.y - 100f * Time.deltaTime, 0);
                    }
                    if (sightX.transform.localEulerAngles.x > 0 && sightX.transform.localEulerAngles.x < 180)
                    {
                        HY.transform.localEulerAngles = new Vector3(HY.transform.localEulerAngles.x + 100f * Time.deltaTime, 0, 0);
                    }
                    if (sightX.transform.localEulerAngles.x > 180 && sightX.transform.localEulerAngles.x < 360)
                    {
                        HY.transform.localEulerAngles = new Vector3(HY.transform.localEulerAngles.x - 100f * Time.deltaTime, 0, 0);
                    }
                    // alert shows exactly while a target is tracked in automatic mode.
                    alert.SetActive(true);
                }
            }
            else if (bypassed == true)
            {
                // Manual mode with a mark: the lasers are on, alert is off, and the head steps
                // toward laserMark the same way automatic tracking steps toward a sosig.
                if (laserMark != null)
                {
                    laser1.IsActive = true;

                    laser2.IsActive = true;

                    laser3.IsActive = true;

                    alert.SetActive(false);
                    XAxisLookAt(sightX.transform, laserMark.gameObject.transform.position, Vector3.forward);
                    YAxisLookAt(sightY.transform, laserMark.gameObject.transform.position, Vector3.forward);
                    if (sightY.transform.localEulerAngles.y > 0 && sightY.transform.localEulerAngles.y < 180)
                    {
                        HX.transform.localEulerAngles = new Vector3(0, HX.transform.localEulerAngles.y + 100f * Time.deltaTime, 0);
                    }
                    if (sightY.transform.localEulerAngles.y < 360 && sightY.transform.localEulerAngles.y > 180)
                    {
                        HX.transform.localEulerAngles = new Vector3(0, HX.transform.localEulerAngles.y - 100f * Time.deltaTime, 0);
                    }
                    if (sightX.transform.localEulerAngles.x > 0 && sightX.transform.localEulerAngles.x < 180)
                    {
                        HY.transform.localEulerAngles = new Vector3(HY.transform.localEulerAngles.x + 100f * Time.deltaTime, 0, 0);
                    }
                    if (sightX.transform.localEulerAngles.x > 180 && sightX.transform.localEulerAngles.x < 360)
                    {
                        HY.transform.localEulerAngles = new Vector3(HY.transform.localEulerAngles.x - 100f * Time.deltaTime, 0, 0);
                    }
                    BPCD = 2f;
                }
                else if (laserMark == null)
                {
                    laser1.IsActive = false;

                    laser2.IsActive = false;

                    laser3.IsActive = false;

                    // With the mark gone, BPCD counts down 2 seconds before bypass ends, so a
                    // brief loss of the mark does not drop straight back to automatic.
                    if (BPCD > 0)
                    {
                        BPCD -= Time.deltaTime;
                    }
                    else if (BPCD <= 0)
                    {
                        BPCD = 2f;
                        bypassed = false;
                    }
                }
            }
            
            // Clamping every step caps the refills from Damage. Rockets are counted in volleys of
            // four, so 10 means ten volleys.
            cannonnum = Mathf.Clamp(cannonnum, 0f, 500f);
            lmgLnum = Mathf.Clamp(lmgLnum, 0f, 1000f);
            lmgRnum = Mathf.Clamp(lmgRnum, 0f, 1000f);
            lmgLnum2 = Mathf.Clamp(lmgLnum2, 0f, 1000f);
            lmgRnum2 = Mathf.Clamp(lmgRnum2, 0f, 1000f);
            rocketnum = Mathf.Clamp(rocketnum, 0f, 10f);
            // Each level fires only its own guns, and cooldowns tick only while fire is set. When
            // a gun is ready, its chamber is loaded with a fresh round and fired from the muzzle
            // transform with sound and smoke. An empty gun plays a click at the same rate instead.
            if (fire == true)
            {
                if (curlevel == 1)
                {
                    cannoncd -= Time.deltaTime;
                    if (cannonnum > 0 && cannoncd <= 0)
                    {
                        // The level 1 cannon fires every 0.25 seconds, so 500 rounds last about
                        // 125 seconds of continuous fire.
                        cannonC.SetRound(FireArmRoundClass.FMJ30_S, cannonC.gameObject.transform.position, cannonC.gameObject.transform.rotation);
                        SM.PlayCoreSound(FVRPooledAudioType.Impact, shotgun, cannonmuzzle.transform.position);
                        cannon.Fire(cannonC, cannonmuzzle.transform, false, 1f, -1f);
                        cannon.FireMuzzleSmoke();
                        cannoncd = 0.25f;
                        cannonnum--;
                    }
                    if (cannonnum <= 0 && cannoncd <= 0)
                    {
                        SM.PlayCoreSound(FVRPooledAudioType.Impact, click, cannonmuzzle.transform.position);
                        cannoncd = 0.25f;
                    }
                }
                if (curlevel == 2)
                {
                    // The two level 2 guns each fire every 0.1 seconds from separate counts, about
                    // 100 seconds each from 1000 rounds.
                    lmgLcd -= Time.deltaTime;
                    lmgRcd -= Time.deltaTime;
                    if (lmgLnum > 0 && lmgLcd <= 0)
                    {
                        lmgLC.SetRound(FireArmRoundClass.FMJ30_S, lmgLC.gameObject.transform.position, lmgLC.gameObject.transform.rotation);
                        SM.PlayCoreSound(FVRPooledAudioType.Impact, shotgun, lmgLmuzzle.transform.position);
                        lmgL.Fire(lmgLC, lmgLmuzzle.transform, false, 1f, -1f);
                        lmgL.FireMuzzleSmoke();
                        lmgLcd = 0.1f;
                        lmgLnum--;
                    }
                    if (lmgLnum <= 0 && lmgLcd <= 0)
                    {
                        SM.PlayCoreSound(FVRPooledAudioType.Impact, click, lmgLmuzzle.transform.position);
                        lmgLcd = 0.1f;
                    }
                    if (lmgRnum > 0 && lmgRcd <= 0)
                    {
                        lmgRC.SetRound(FireArmRoundClass.FMJ30_S, lmgRC.gameObject.transform.position, lmgRC.gameObject.transform.rotation);
                        SM.PlayCoreSound(FVRPooledAudioType.Impact, shotgun, lmgRmuzzle.transform.position);
                        lmgR.Fire(lmgRC, lmgRmuzzle.transform, false, 1f, -1f);
                        lmgR.FireMuzzleSmoke();
                        lmgRcd = 0.1f;
                        lmgRnum--;
                    }
                    if (lmgRnum <= 0 && lmgRcd <= 0)
                    {
                        SM.PlayCoreSound(FVRPooledAudioType.Impact, click, lmgRmuzzle.transform.position);
                        lmgRcd = 0.1f;
                    }
                }
                if (curlevel == 3)
                {
                    lmgLcd2 -= Time.deltaTime;
                    lmgRcd2 -= Time.deltaTime;
                    if (lmgLnum2 > 0 && lmgLcd2 <= 0)
                    {
                        lmgLC2.SetRound(FireArmRoundClass.FMJ30_S, lmgLC2.gameObject.transform.position, lmgLC2.gameObject.transform.rotation);
                        SM.PlayCoreSound(FVRPooledAudioType.Impact, shotgun, lmgLmuzzle2.transform.position);
                        lmgL2.Fire(lmgLC2, lmgLmuzzle2.transform, false, 1f, -1f);
                        lmgL2.FireMuzzleSmoke();
                        lmgLcd2 = 0.1f;
                        lmgLnum2--;
                    }
                    if (lmgLnum2 <= 0 && lmgLcd2 <= 0)
                    {
                        SM.PlayCoreSound(FVRPooledAudioType.Impact, click, lmgLmuzzle2.transform.position);
                        lmgLcd2 = 0.1f;
                    }
                    if (lmgRnum2 > 0 && lmgRcd2 <= 0)
                    {
                        lmgRC2.SetRound(FireArmRoundClass.FMJ30_S, lmgRC2.gameObject.transform.position, lmgRC2.gameObject.transform.rotation);
                        SM.PlayCoreSound(FVRPooledAudioType.Impact, shotgun, lmgRmuzzle2.transform.position);
                        lmgR2.Fire(lmgRC2, lmgRmuzzle2.transform, false, 1f, -1f);
                        lmgR2.FireMuzzleSmoke();
                        lmgRcd2 = 0.1f;
                        lmgRnum2--;
                    }
                    if (lmgRnum2 <= 0 && lmgRcd2 <= 0)
                    {
                        SM.PlayCoreSound(FVRPooledAudioType.Impact, click, lmgRmuzzle2.transform.position);
                        lmgRcd2 = 0.1f;
                    }
                    // A capsule cast whose two ends coincide acts as a sphere cast: a ball of
                    // radius 0.25 swept 10 units along laserdetect's forward against mask LM. The
                    // rocket cooldown only counts down, and rockets only fire, while nothing in LM
                    // lies within that range.
                    if (Physics.CapsuleCast(laserdetect.transform.position, laserdetect.transform.position, 0.25f, laserdetect.transform.forward, 10, LM) == false)
                    {

                        rocketcd -= Time.deltaTime;
                        if (rocketnum > 0 && rocketcd <= 0)
                        {

                            rocket1C.SetRound(FireArmRoundClass._127x108, rocket1C.gameObject.transform.position, rocket1C.gameObject.transform.rotation);
                            SM.PlayCoreSound(FVRPooledAudioType.Impact, shotrocket, rocket1muzzle.transform.position);
                            rocket1.Fire(rocket1C, rocket1muzzle.transform, false, 1f, -1f);

                            rocket2C.SetRound(FireArmRoundClass._127x108, rocket2C.gameObject.transform.position, rocket2C.gameObject.transform.rotation);
                            SM.PlayCoreSound(FVRPooledAudioType.Impact, shotrocket, rocket2muzzle.transform.position);
                            rocket2.Fire(rocket2C, rocket2muzzle.transform, false, 1f, -1f);

                            rocket3C.SetRound(FireArmRoundClass._127x108, rocket3C.gameObject.transform.position, rocket3C.gameObject.transform.rotation);
                            SM.PlayCoreSound(FVRPooledAudioType.Impact, shotrocket, rocket3muzzle.transform.position);
                            rocket3.Fire(rocket3C, rocket3muzzle.transform, false, 1f, -1f);

                            rocket4C.SetRound(FireArmRoundClass._127x108, rocket4C.gameObject.transform.position, rocket4C.gameObject.transform.rotation);
                            SM.PlayCoreSound(FVRPooledAudioType.Impact, shotrocket, rocket4muzzle.transform.position);
                            rocket4.Fire(rocket4C, rocket4muzzle.transform, false, 1f, -1f);

                            // All four launchers fire together, then wait 5 seconds. The whole
                            // volley costs one from rocketnum.
                            rocketcd = 5f;
                            rocketnum--;
                        }

                    }
                }
            }
            else if (fire == false)
            {
                // Releasing fire refills these cooldowns, so the first shot after fire turns back
                // on comes a full interval later: 0.25 seconds for the cannon, 0.1 for the first
                // gun pair, 1 for rockets.
                cannoncd = 0.25f;
                lmgLcd = 0.1f;
                lmgRcd = 0.1f;
                rocketcd = 1f;
            }
            // The search runs only while search is set. Its result replaces sosigLink even when it
            // is null, which drops a target that has died, left the 50 unit range, or become
            // hidden.
            if (search == true)
            {
                sosigLink = SearchTarget();
            }
            // cd is the build-hit timer set by Damage. While it runs, the three build animators
            // and build sounds ease toward double speed and pitch; once it expires, they ease back
            // to 1. SmoothDamp keeps its velocity in the ref field passed to it between steps, so
            // each eased value needs its own.
            cd -= Time.deltaTime;
            if (cd <= 0f)
            {
                ani1.speed = Mathf.SmoothDamp(ani1.speed, 1f, ref a1ref, 0.1f);
                build1.pitch = Mathf.SmoothDamp(build1.pitch, 1f, ref b1ref, 0.1f);
                ani2.speed = Mathf.SmoothDamp(ani2.speed, 1f, ref a2ref, 0.1f);
                build2.pitch = Mathf.SmoothDamp(build2.pitch, 1f, ref b2ref, 0.1f);
                ani3.speed = Mathf.SmoothDamp(ani3.speed, 1f, ref a3ref, 0.1f);
                build3.pitch = Mathf.SmoothDamp(build3.pitch, 1f, ref b3ref, 0.1f);
                cd = 0f;
            }
            else if (cd > 0)
            {
                ani1.speed = Mathf.SmoothDamp(ani1.speed, 2f, ref a1ref, 0.1f);
                build1.pitch = Mathf.SmoothDamp(build1.pitch, 2f, ref b1ref, 0.1f);
                ani2.speed = Mathf.SmoothDamp(ani2.speed, 2f, ref a2ref, 0.1f);
                build2.pitch = Mathf.SmoothDamp(build2.pitch, 2f, ref b2ref, 0.1f);
                ani3.speed = Mathf.SmoothDamp(ani3.speed, 2f, ref a3ref, 0.1f);
                build3.pitch = Mathf.SmoothDamp(build3.pitch, 2f, ref b3ref, 0.1f);
            }

            // Upgrade from level 0 needs levelup 100, which one build hit gives. For waitcenter's
            // 2 seconds the head is centred: search and fire are cleared, the sights are zeroed,
            // HX and HY ease to 0, and every hinge spring is set to a stiffer 2000 with target 0.
            // Then curlevel rises, levelup is emptied, and cdupgrade is set to the build time used
            // by the per-level block.
            if (levelup >= 100f && curlevel < 1)
            {
                search = false;
                sightY.transform.localEulerAngles = new Vector3(0, 0, 0);
                sightY1.transform.localEulerAngles = new Vector3(0, 0, 0);
                sightY2.transform.localEulerAngles = new Vector3(0, 0, 0);
                sightY3.transform.localEulerAngles = new Vector3(0, 0, 0);
                HY.transform.localEulerAngles = new Vector3(Mathf.SmoothDamp(HY.transform.localEulerAngles.x, 0f, ref refy, 0.2f), 0, 0);
                HY1.spring = new JointSpring { spring = 2000f, damper = 50f, targetPosition = 0f };
                HY2.spring = new JointSpring { spring = 2000f, damper = 50f, targetPosition = 0f };
                HY3.spring = new JointSpring { spring = 2000f, damper = 50f, targetPosition = 0f };
                HX1.spring = new JointSpring { spring = 2000f, damper = 50f, targetPosition = 0f };
                HX2.spring = new JointSpring { spring = 2000f, damper = 50f, targetPosition = 0f };
                HX3.spring = new JointSpring { spring = 2000f, damper = 50f, targetPosition = 0f };
                sightX.transform.localEulerAngles = new Vector3(0, 0, 0);
                sightX1.transform.localEulerAngles = new Vector3(0, 0, 0);
                sightX2.transform.localEulerAngles = new Vector3(0, 0, 0);
                sightX3.transform.localEulerAngles = new Vector3(0, 0, 0);
                fire = false;
                HX.transform.localEulerAngles = new Vector3(0, Mathf.SmoothDamp(HX.transform.localEulerAngles.y, 0f, ref refx, 0.2f), 0);
                waitcenter -= Time.deltaTime;
                if (waitcenter <= 0f)
                {
                    // Here curlevel is below 1, so cdupgrade becomes 13 and the level 1 build
                    // starts.
                    if (curlevel < 1)
                    {
                        cdupgrade = 13f;
                        
                    }
                    if (curlevel >= 1)
                    {
                        cdupgrade = 7f;
                    }
                    curlevel++;
                    levelup = 0f;
                    waitcenter = 2f;
                }
            }
            // Upgrades to levels 2 and 3 need levelup 1000, three build hits, and use the same 2
            // second centring. Requiring curlevel below 3 stops the count at 3.
            if (levelup >= 1000f && curlevel < 3 && curlevel >= 1)
            {
                search = false;
                sightY.transform.localEulerAngles = new Vector3(0, 0, 0);
                sightY1.transform.localEulerAngles = new Vector3(0, 0, 0);
                sightY2.transform.localEulerAngles = new Vector3(0, 0, 0);
                sightY3.transform.localEulerAngles = new Vector3(0, 0, 0);
                HY.transform.localEulerAngles = new Vector3(Mathf.SmoothDamp(HY.transform.localEulerAngles.x, 0f, ref refy, 0.2f), 0, 0);
                HY1.spring = new JointSpring { spring = 2000f, damper = 50f, targetPosition = 0f };
                HY2.spring = new JointSpring { spring = 2000f, damper = 50f, targetPosition = 0f };
                HY3.spring = new JointSpring { spring = 2000f, damper = 50f, targetPosition = 0f };
                HX1.spring = new JointSpring { spring = 2000f, damper = 50f, targetPosition = 0f };
                HX2.spring = new JointSpring { spring = 2000f, damper = 50f, targetPosition = 0f };
                HX3.spring = new JointSpring { spring = 2000f, damper = 50f, targetPosition = 0f };
                sightX.transform.localEulerAngles = new Vector3(0, 0, 0);
                sightX1.transform.localEulerAngles = new Vector3(0, 0, 0);
                sightX2.transform.localEulerAngles = new Vector3(0, 0, 0);
                sightX3.transform.localEulerAngles = new Vector3(0, 0, 0);
                fire = false;
                HX.transform.localEulerAngles = new Vector3(0, Mathf.SmoothDamp(HX.transform.localEulerAngles.y, 0f, ref refx, 0.2f), 0);
                waitcenter -= Time.deltaTime;
                if (waitcenter <= 0f)
                {
                    if (curlevel < 1)
                    {
                        cdupgrade = 13f;
                    }
                    // Here curlevel is 1 or 2, so cdupgrade becomes 7 for the next build.
                    if (curlevel >= 1)
                    {
                        cdupgrade = 7f;
                    }
                    curlevel++;
                    levelup = 0f;
                    waitcenter = 2f;
                }
            }

            // Per-level upkeep: only the current level's object may be active, and the head height
            // follows that level's marker. The build plays out before the level goes live.
            if (curlevel == 1)
            {
                Level2.SetActive(false);
                Level3.SetActive(false);
                heightholder.transform.localPosition = lv1height.transform.localPosition;
                AnimatorStateInfo stateInfo = ani1.GetCurrentAnimatorStateInfo(0);
                // Level 1 build: cdupgrade counts down from 13 to 6.5, about 6.5 seconds with
                // Level1Geo and ani1 showing. It then waits until ani1's current state on layer 0
                // is no longer tagged lv1. At that point, and only once because of sp1, the build
                // geometry is swapped for Level1, and cdupgrade goes to 0, which frees the pack
                // and unpack logic.
                if (cdupgrade > 6.5f)
                {
                    cdupgrade -= Time.deltaTime;
                    Level1.SetActive(false);
                    ani1.enabled = true;
                    Level1Geo.SetActive(true);
                }
                else if (!stateInfo.IsTag("lv1") && cdupgrade < 12f)
                {
                    if (sp1 == false)
                    {
                        Level1.SetActive(true);
                        Level1Geo.SetActive(false);
                        cdupgrade = 0f;
                        sp1 = true;
                    }
                    
                    // The toolbox is hidden and search is turned on, unless levelup already holds
                    // 1000 and an upgrade is pending.
                    toolbox.SetActive(false);
                    if (search == false && levelup < 1000f)
                    {
                        search = true;
                    }
                }
                // HX and HY only carry the aim; the visible head follows through hinge springs
                // whose targets are those angles folded into -180 to 180. Example: HX yaw 330
                // gives a target of -30, and HY pitch 300 gives -60. A pitch between 90 and 270
                // sets no new target.
                if (search == true)
                {
                    if (HX.transform.localEulerAngles.y >=0 && HX.transform.localEulerAngles.y <= 180)
                    {
                        HX1.spring = new JointSpring { spring = 1000f, damper = 50f, targetPosition = HX.transform.localEulerAngles.y };

                    }
                    if (HX.transform.localEulerAngles.y <= 360 && HX.transform.localEulerAngles.y >= 180)
                    {
                        HX1.spring = new JointSpring { spring = 1000f, damper = 50f, targetPosition = HX.transform.localEulerAngles.y - 360 };

                    }
                    if (HY.transform.localEulerAngles.x >= 0 && HY.transform.localEulerAngles.x < 90)
                    {
                        HY1.spring = new JointSpring { spring = 1000f, damper = 50f, targetPosition = HY.transform.localEulerAngles.x };

                    }
                    if (HY.transform.localEulerAngles.x <= 360 && HY.transform.localEulerAngles.x > 270)
                    {
                        HY1.spring = new JointSpring { spring = 1000f, damper = 50f, targetPosition = HY.transform.localEulerAngles.x - 360 };

                    }
                }
                // Automatic fire decision, skipped while a laser mark steers: fire only when the
                // target lies within 10 degrees of FireArm1's forward. With no target, fire is
                // cleared.
                if (laserMark == null) {
                    if (sosigLink == null)
                    {
                        fire = false;
                    }
                    else if (sosigLink != null)
                    {
                        if (Vector3.Angle(FireArm1.transform.forward, sosigLink.transform.position - FireArm1.transform.position) <= 10f)
                        {
                            fire = true;
                        }
                        else if (Vector3.Angle(FireArm1.transform.forward, sosigLink.transform.position - FireArm1.transform.position) > 10f)
                        {
                            fire = false;
                        }
                    }
                }
                // The life cap rises with level: 5000, 10000 and 15000 for levels 1 to 3.
                life = Mathf.Clamp(life, 0f, 5000f);
            }
            else if (curlevel == 2)
            {
                Level1.SetActive(false);
                Level3.SetActive(false);
                heightholder.transform.localPosition = lv2height.transform.localPosition;
                AnimatorStateInfo stateInfo = ani2.GetCurrentAnimatorStateInfo(0);
                // The level 2 build starts from 7 and runs 3.5 seconds down to 3.5, then waits for
                // ani2 to leave the lv2 tag. sp2 makes the switch to Level2 happen once.
                if (cdupgrade > 3.5f)
                {
                    
                    Level2.SetActive(false);
                    ani2.enabled = true;
                    Level2Geo.SetActive(true);
                    cdupgrade -= Time.deltaTime;
                }
                else if (!stateInfo.IsTag("lv2") && cdupgrade <= 5f)
                {
                    if (sp2 == false)
                    {
                        Level2.SetActive(true);
                        Level2Geo.SetActive(false);
                        cdupgrade = 0f;
                        sp2 = true;
                    }                  
                    if (search == false && levelup < 1000f)
                    {
                        search = true;
                    }
                }
                if (search == true)
                {
                    if (HX.transform.localEulerAngles.y >=0 && HX.transform.localEulerAngles.y <= 180)
                    {
                        HX2.spring = new JointSpring { spring = 1000f, damper = 50f, targetPosition = HX.transform.localEulerAngles.y };

                    }
                    if (HX.transform.localEulerAngles.y <= 360 && HX.transform.localEulerAngles.y >= 180)
                    {
                        HX2.spring = new JointSpring { spring = 1000f, damper = 50f, targetPosition = HX.transform.localEulerAngles.y - 360 };

                    }
                    if (HY.transform.localEulerAngles.x >= 0 && HY.transform.localEulerAngles.x < 90)
                    {
                        HY2.spring = new JointSpring { spring = 1000f, damper = 50f, targetPosition = HY.transform.localEulerAngles.x };

                    }
                    if (HY.transform.localEulerAngles.x <= 360 && HY.transform.localEulerAngles.x > 270)
                    {
                        HY2.spring = new JointSpring { spring = 1000f, damper = 50f, targetPosition = HY.transform.localEulerAngles.x - 360 };

                    }
                }
                // The same 10 degree fire check, measured from FireArm2.
                if (laserMark == null)
                {
                    if (sosigLink == null)
                    {
                        fire = false;
                    }
                    else if (sosigLink != null)
                    {
                        if (Vector3.Angle(FireArm2.transform.forward, sosigLink.transform.position - FireArm2.transform.position) <= 10f)
                        {
                            fire = true;
                        }
                        else if (Vector3.Angle(FireArm2.transform.forward, sosigLink.transform.position - FireArm2.transform.position) > 10f)
                        {
                            fire = false;
                        }
                    }
                }
                life = Mathf.Clamp(life, 0f, 10000f);
            }
            else if (curlevel == 3)
            {
                Level1.SetActive(false);
                Level2.SetActive(false);
                heightholder.transform.localPosition = lv3height.transform.localPosition;
                AnimatorStateInfo stateInfo = ani3.GetCurrentAnimatorStateInfo(0);
                // The level 3 build uses the same 3.5 second timing as level 2, gated by the lv3
                // tag and sp3.
                if (cdupgrade > 3.5f)
                {
                    Level3.SetActive(false);
                    Level3Geo.SetActive(true);
                    ani3.enabled = true;
                    cdupgrade -= Time.deltaTime;
                }
                else if (!stateInfo.IsTag("lv3") && cdupgrade < 5f)
                {
                    if (sp3 == false)
                    {
                        Level3.SetActive(true);
                        Level3Geo.SetActive(false);
                        cdupgrade = 0f;
                        sp3 = true;
                    }
                    if (search == false && levelup < 1000f)
                    {
                        search = true;
                    }
                }
                if (search == true)
                {
                    if (HX.transform.localEulerAngles.y >= 0 && HX.transform.localEulerAngles.y <= 180)
                    {
                        HX3.spring = new JointSpring { spring = 1000f, damper = 50f, targetPosition = HX.transform.localEulerAngles.y };

                    }
                    if (HX.transform.localEulerAngles.y <= 360 && HX.transform.localEulerAngles.y >= 180)
                    {
                        HX3.spring = new JointSpring { spring = 1000f, damper = 50f, targetPosition = HX.transform.localEulerAngles.y - 360 };

                    }
                    if (HY.transform.localEulerAngles.x >= 0 && HY.transform.localEulerAngles.x < 90)
                    {
                        HY3.spring = new JointSpring { spring = 1000f, damper = 50f, targetPosition = HY.transform.localEulerAngles.x };

                    }
                    if (HY.transform.localEulerAngles.x <= 360 && HY.transform.localEulerAngles.x > 270)
                    {
                        HY3.spring = new JointSpring { spring = 1000f, damper = 50f, targetPosition = HY.transform.localEulerAngles.x - 360 };

                    }
                }
                // The same 10 degree fire check, measured from FireArm3.
                if (laserMark == null)
                {
                    if (sosigLink == null)
                    {
                        fire = false;
                    }
                    else if (sosigLink != null)
                    {
                        if (Vector3.Angle(FireArm3.transform.forward, sosigLink.transform.position - FireArm3.transform.position) <= 10f)
                        {
                            fire = true;
                        }
                        else if (Vector3.Angle(FireArm3.transform.forward, sosigLink.transform.position - FireArm3.transform.position) > 10f)
                        {
                            fire = false;
                        }
                    }
                }
                life = Mathf.Clamp(life, 0f, 15000f);
            }
        }




        public GameObject whole;
        /// <summary>
        /// Turns tr_self by the single rotation that carries its directionAxis onto the direction
        /// to lookPos: about the normalized cross product, by the angle between the two. It then
        /// keeps only the local x angle, so what remains is the pitch needed to face the point.
        /// FixedUpdate reads that angle's side to step HY.
        /// </summary>
        private void XAxisLookAt(Transform tr_self, Vector3 lookPos, Vector3 directionAxis)
        {
            Quaternion fromRot = tr_self.rotation;
            Vector3 lookDirection = lookPos - tr_self.position;
            Vector3 selfDirection = tr_self.rotation * directionAxis;
            Vector3 cross = Vector3.Cross(selfDirection, lookDirection).normalized;
            float angle = Vector3.Angle(selfDirection, lookDirection);
            tr_self.rotation = Quaternion.AngleAxis(angle, cross) * fromRot;
            tr_self.localEulerAngles = new Vector3(tr_self.localEulerAngles.x, 0f, 0f);
        }

        /// <summary>
        /// Applies the same rotation as XAxisLookAt but keeps only the local y angle, the yaw error
        /// FixedUpdate uses to step HX.
        /// </summary>
        private void YAxisLookAt(Transform tr_self, Vector3 lookPos, Vector3 directionAxis)
        {
            Quaternion fromRot = tr_self.rotation;
            Vector3 lookDirection = lookPos - tr_self.position;
            Vector3 selfDirection = tr_self.rotation * directionAxis;
            Vector3 cross = Vector3.Cross(selfDirection, lookDirection).normalized;
            float angle = Vector3.Angle(selfDirection, lookDirection);
            tr_self.rotation = Quaternion.AngleAxis(angle, cross) * fromRot;
            tr_self.localEulerAngles = new Vector3(0f, tr_self.localEulerAngles.y, 0f);
        }

        /// <summary>
        /// Finds a sosig to shoot. It gathers colliders within 50 units of FireArm on LatchingMask
        /// and reduces them to distinct rigidbodies, so a sosig made of many colliders is checked
        /// once per body. It keeps each living sosig whose aim link is in clear view; with a team
        /// manager, only sosigs whose IFF is in the blue list qualify. Candidates are not compared
        /// with each other, so the last passing body in collider order wins. It returns null when
        /// none pass.
        /// </summary>
        private SosigLink SearchTarget()
        {
            
            Collider[] colliders = Physics.OverlapSphere(FireArm.transform.position, 50f, LatchingMask);
            List<Rigidbody> bodies = new List<Rigidbody>();
            int i = 0;
            while (i < colliders.Length)
            {
                // Colliders without a rigidbody are skipped, and a rigidbody reached through
                // several colliders is added once.
                if (colliders[i].attachedRigidbody != null && !bodies.Contains(colliders[i].attachedRigidbody))
                {
                    bodies.Add(colliders[i].attachedRigidbody);
                }
                i++;
            }
            // target starts null, so an empty overlap or a list with no valid sosig returns null.
            SosigLink target = null;
            float targetAngle = 360f;
            for (int j = 0; j < bodies.Count; j++)
            {
                SosigLink link = bodies[j].GetComponent<SosigLink>();
                if (TMM == null)
                {
                    

                    if (link != null && link.S.BodyState != Sosig.SosigBodyState.Dead)
                    {
                        
                        Vector3 to = bodies[j].transform.position - FireArm.transform.position;
                        float angle = Vector3.Angle(to, FireArm.transform.forward);
                        Sosig s = link.S;
                        SosigLink aimLink;
                        if (angle <= 360f)
                        {
                            aimLink = s.Links[0];
                        }
                        else
                        {
                            aimLink = s.Links[1];
                        }
                        // A linecast on BlockingMask, ignoring triggers, from the gun to the aim
                        // link. Any hit means the sosig is hidden, and it is not taken.
                        if (!Physics.Linecast(FireArm.transform.position, aimLink.transform.position, BlockingMask, QueryTriggerInteraction.Ignore))
                        {
                           target = aimLink;
                           targetAngle = angle;
                           
                        }
                    }
                }
                else if (TMM != null)
                {
                    
                    
                    // Besides being alive, the sosig must carry an IFF listed in the manager's
                    // blue team.
                    if (link != null && link.S.BodyState != Sosig.SosigBodyState.Dead && TMM.IFFsBlue.Contains(link.S.GetIFF()))
                    {
                        
                        Vector3 to = bodies[j].transform.position - FireArm.transform.position;
                        float angle = Vector3.Angle(to, FireArm.transform.forward);
                        Sosig s = link.S;
                        SosigLink aimLink;
                        if (angle <= 360f)
                        {
                            aimLink = s.Links[0];
                        }
                        else
                        {
                            aimLink = s.Links[1];
                        }
                        if (!Physics.Linecast(FireArm.transform.position, aimLink.transform.position, BlockingMask, QueryTriggerInteraction.Ignore))
                        {
                            target = aimLink;
                            targetAngle = angle;
                            
                        }

                    }
                }
            }
            return target;
        }
        public Rigidbody main;

        public Collider col;
        /// <summary>
        /// Runtime only: set by the remote pairing each step and aimed at in manual mode.
        /// </summary>
        [NonSerialized]
        public GameObject laserMark;

        public LaserLight laser1, laser2, laser3;

        /// <summary>
        /// Per-level markers whose local positions heightholder copies, so the head sits at each
        /// level's height.
        /// </summary>
        public Transform lv1height, lv2height, lv3height;
        public GameObject heightholder;
        /// <summary>
        /// Level1 to Level3 are the live turret objects for each level; each Geo object shows only
        /// during that level's build.
        /// </summary>
        public GameObject Level1;

        public GameObject Level1Geo;

        public GameObject Level2;

        public GameObject Level2Geo;

        public GameObject Level3;

        public GameObject Level3Geo;

        /// <summary>
        /// Build animators. Their speed follows cd, and the tag of their layer 0 state ends each
        /// build.
        /// </summary>
        public Animator ani1;
        public float a1ref = 0f;

        public Animator ani2;
        public float a2ref = 0f;

        public Animator ani3;
        public float a3ref = 0f;

        /// <summary>
        /// Logical aim transforms: HX holds yaw and HY pitch. Their angles become spring targets
        /// for the current level's hinge pair, HX1/HY1 to HX3/HY3.
        /// </summary>
        public GameObject HX, HY;

        public HingeJoint HX1, HY1;

        public HingeJoint HX2, HY2;

        public HingeJoint HX3, HY3;
        /// <summary>
        /// SmoothDamp velocity holders: refx and refy serve the upgrade centring, and refy1 the
        /// idle pitch return.
        /// </summary>
        public float refx = 0f;
        public float refy = 0f;
        public float refx1 = 0f;
        public float refy1 = 0f;
        public float refx2 = 0f;
        public float refy2 = 0f;
        public float refx3 = 0f;
        public float refy3 = 0f;
        /// <summary>
        /// Runtime only: the current target link from SearchTarget, or null when there is none.
        /// </summary>
        [NonSerialized]
        public SosigLink sosigLink;
        /// <summary>
        /// FireArm is the search origin and viewpoint; FireArm1 to FireArm3 are the per-level
        /// references for the 10 degree fire check.
        /// </summary>
        public Transform FireArm;
        public Transform FireArm1;

        public Transform FireArm2;

        public Transform FireArm3;

        /// <summary>
        /// LatchingMask chooses what the 50 unit search overlaps; BlockingMask chooses what breaks
        /// line of sight.
        /// </summary>
        public LayerMask LatchingMask;
        public LayerMask BlockingMask;

        public GameObject sightX, sightY;
        public GameObject sightX1, sightY1;
        public GameObject sightX2, sightY2;
        public GameObject sightX3, sightY3;

        /// <summary>
        /// Build-hit timer: set to 1.5 by player melee hits and counted down in FixedUpdate.
        /// Another build hit counts once it is 0 or less.
        /// </summary>
        public float cd = 1.5f;

        /// <summary>
        /// Flags that let each level's build finish exactly once.
        /// </summary>
        public bool sp1 = false;

        public bool sp2 = false;

        public bool sp3 = false;

        /// <summary>
        /// Build progress from melee hits: 100 upgrades from level 0, and 1000 from levels 1 and 2.
        /// It is reset to 0 after each upgrade.
        /// </summary>
        public float levelup = 0f;

        /// <summary>
        /// Health: starts at 5000, only drops from level 1, and is capped per level.
        /// </summary>
        public float life = 5000f;

        /// <summary>
        /// 0 means unbuilt; 1 to 3 are the built levels.
        /// </summary>
        public int curlevel = 0;
        public bool fire = false;
        /// <summary>
        /// Ammo counts and cooldowns in seconds for each gun. Counts are floats reduced by one per
        /// shot, and the 2 suffix marks level 3's pair.
        /// </summary>
        public float cannonnum = 500f;
        public float cannoncd = 0.25f;
        public float lmgLnum = 1000f;
        public float lmgLcd = 0.1f;
        public float lmgRnum = 1000f;
        public float lmgRcd = 0.1f;

        public float lmgLnum2 = 1000f;
        public float lmgLcd2 = 0.1f;
        public float lmgRnum2 = 1000f;
        public float lmgRcd2 = 0.1f;
        /// <summary>
        /// Volleys left, each firing all four launchers.
        /// </summary>
        public float rocketnum = 10f;
        public float rocketcd = 5f;

        /// <summary>
        /// Each gun pairs with a chamber that receives a fresh round before every shot, and with a
        /// muzzle transform where the shot's sound plays.
        /// </summary>
        public FVRFireArm cannon;
        public FVRFireArmChamber cannonC;

        public FVRFireArm lmgL;
        public FVRFireArm lmgR;
        public FVRFireArmChamber lmgLC;
        public FVRFireArmChamber lmgRC;
        public FVRFireArm lmgL2;
        public FVRFireArm lmgR2;
        public FVRFireArmChamber lmgLC2;
        public FVRFireArmChamber lmgRC2;

        public FVRFireArm rocket1;
        public FVRFireArm rocket2;
        public FVRFireArm rocket3;
        public FVRFireArm rocket4;
        public FVRFireArmChamber rocket1C;
        public FVRFireArmChamber rocket2C;
        public FVRFireArmChamber rocket3C;
        public FVRFireArmChamber rocket4C;

        public Transform cannonmuzzle;

        public Transform lmgLmuzzle;

        public Transform lmgRmuzzle;

        public Transform lmgLmuzzle2;

        public Transform lmgRmuzzle2;

        public Transform rocket1muzzle;

        public Transform rocket2muzzle;

        public Transform rocket3muzzle;

        public Transform rocket4muzzle;
        /// <summary>
        /// Prefabs spawned when life runs out.
        /// </summary>
        public GameObject gibs1;

        public GameObject gibs2;

        public GameObject gibs3;

        public GameObject gibs4;

        public GameObject explosion;
        public AudioEvent death;
        public GameObject alert;
        public GameObject toolbox;

        public AudioEvent shotgun;

        public AudioEvent shotrocket;

        public AudioEvent click;

        /// <summary>
        /// anit1 to anit3 play the pack animations Rev1 to Rev3, and anit11 to anit33 the unpack
        /// animations Rev11 to Rev33, each switched by its Play bool.
        /// </summary>
        public Animator anit1;

        public Animator anit2;

        public Animator anit3;

        public Animator anit11;

        public Animator anit22;

        public Animator anit33;

        public GameObject Rev1;

        public GameObject Rev2;

        public GameObject Rev3;

        public GameObject Rev11;

        public GameObject Rev22;

        public GameObject Rev33;

        /// <summary>
        /// The sentry's grabbable. Being held or stowed starts packing, and its interaction flags
        /// are switched while animations or builds show.
        /// </summary>
        public FVRPhysicalObject maingrab;
        /// <summary>
        /// Shown when the sentry is fully packed.
        /// </summary>
        public GameObject toolboxGeo;
        /// <summary>
        /// Seconds of head centring before an upgrade applies; restored to 2 afterwards.
        /// </summary>
        public float waitcenter = 2f;

        /// <summary>
        /// Build timer: 13 before level 1 and 7 before levels 2 and 3, then 0 once built. Pack and
        /// unpack run only while it is 0 or less.
        /// </summary>
        public float cdupgrade = 13f;

        /// <summary>
        /// Pack progress per stage: cd1 runs from 0 to 1, and cd2 and cd3 from 0 to 0.25. The
        /// maximum means deployed, and 0 means packed.
        /// </summary>
        public float cd1 = 1f;

        public float cd2 = 0.25f;

        public float cd3 = 0.25f;

        /// <summary>
        /// Whether the sentry is held or stowed at that level; refreshed every step.
        /// </summary>
        public bool grabbed1 = false;

        public bool grabbed2 = false;

        public bool grabbed3 = false;

        

        /// <summary>
        /// AI entities given a team IFF in Start.
        /// </summary>
        public AIEntity ai1;

        public AIEntity ai2;

        public AIEntity ai3;

        /// <summary>
        /// Runtime only: the team manager found in Start, or null, which removes the team filter in
        /// SearchTarget.
        /// </summary>
        [NonSerialized]
        public MF_TeamManager TMM;
        /// <summary>
        /// Mask for the rocket clearance cast from laserdetect.
        /// </summary>
        public LayerMask LM;

        public GameObject laserdetect;

        /// <summary>
        /// Build sounds whose pitch follows cd, like the animators.
        /// </summary>
        public AudioSource build1, build2, build3;

        public float Idle = 0f;
        public float b1ref = 0f;
        public float b2ref = 0f;
        public float b3ref = 0f;

        /// <summary>
        /// When true, SearchTarget runs each step, and the idle sweep and hinge spring targets
        /// update.
        /// </summary>
        public bool search = false;

        /// <summary>
        /// Sweep direction: false turns yaw up, true turns it down.
        /// </summary>
        public bool reverse = false;
    }
}
