/*
 * Gives a container a random batch of items and hands them out one at a time while the player
 * searches it. Start rolls a category and how many items the container holds. Update tracks
 * whether either hand is within 1 unit and runs a short startup countdown. Once the lid object rot
 * is opened to at least 45 degrees on x, it plays the looting sound and spawns one item from the
 * category's list at point for every 2 seconds the player stays in range, until the count runs
 * out. Opening the lid before the startup countdown ends blocks looting for good.
 */
using System;
using FistVR;
using UnityEngine;


namespace PrineRen
{
    public class RandomLoot : MonoBehaviour
    {
        /// <summary>
        /// Sets the roll range in Start: false allows categories 1 to 4, and true also allows 5, 6
        /// and 7.
        /// </summary>
        public bool big = false;
        /// <summary>
        /// Item category, set in Start and overwriting any Inspector value; Update uses it to pick
        /// which spawner ID list to draw from.
        /// </summary>
        public int type;
        /// <summary>
        /// Seconds after start during which an open lid blocks looting; Update counts it down and
        /// then pins it at 0.
        /// </summary>
        public float countdown = 2;
        /// <summary>
        /// Items left to hand out; each spawn lowers it by one, and at 0 the looting sound is
        /// turned off and nothing more spawns.
        /// </summary>
        public int amont;
        public int min = 0, max = 1;
        /// <summary>
        /// Seconds in range needed for the next item; it counts down only while looting, and resets
        /// to 2 after each spawn or when the hands leave range.
        /// </summary>
        public float timer = 2;
        /// <summary>
        /// Spawn position for every item.
        /// </summary>
        public Transform point;
        /// <summary>
        /// rot is the lid whose x rotation opens the container; audiolooting is the looting sound
        /// object, switched on and off rather than played.
        /// </summary>
        public GameObject rot,audiolooting;
        /// <summary>
        /// Blocks all spawning once set; see the startup countdown check in Update.
        /// </summary>
        public bool isalreadylooted = false;
        /// <summary>
        /// Whether either hand is within 1 unit, refreshed each frame in Update.
        /// </summary>
        public bool isinrange = false;
		
		private void Start()
		{
			 // Random.Range with ints excludes the upper bound, so a small container rolls type 1
			 // to 4 and a big one rolls 1 to 7.
			 if (!big) 
             { 
                  type = UnityEngine.Random.Range(1, 5);
             } 
             else if (big) 
             { 
                  type = UnityEngine.Random.Range(1, 8);
             } 
             // Item count per category, upper bound excluded: types 1, 2 and 5 give 0 to 4, type 6
             // gives 0 to 29, type 7 gives 0 to 2, and types 3 and 4 give 0 or 1. A roll of 0
             // leaves the container with nothing to give.
             if (type == 1)
             {
                 amont = UnityEngine.Random.Range(0, 5);
                 
             }
             if (type == 2)
             {
                 amont = UnityEngine.Random.Range(0, 5);
                 
             }
             if (type == 3)
             {
                 amont = UnityEngine.Random.Range(0, 2);
                 
             }
             if (type == 4)
             {
                 amont = UnityEngine.Random.Range(0, 2);
                 
             }
             if (type == 5)
             {
                 amont = UnityEngine.Random.Range(0, 5);
                 
             }
             if (type == 6)
             {
                 amont = UnityEngine.Random.Range(0, 30);
                 
             }
			 if (type == 7)
             {
                 amont = UnityEngine.Random.Range(0, 3);
                 
             }
         }
         
         private void Update()
         {
             
             
            // With no player body, isinrange keeps its last value.
            if (GM.CurrentPlayerBody != null)
            {
                // In range while either hand is within 1 unit; out of range only when both hands
                // are farther away, so one of the two branches applies each frame.
                if(Vector3.Distance(GM.CurrentPlayerBody.LeftHand.transform.position, this.gameObject.transform.position) <= 1 || Vector3.Distance(GM.CurrentPlayerBody.RightHand.transform.position, this.gameObject.transform.position) <= 1)
                {
                    isinrange = true;
                }
                else if (Vector3.Distance(GM.CurrentPlayerBody.LeftHand.transform.position, this.gameObject.transform.position) > 1 && Vector3.Distance(GM.CurrentPlayerBody.RightHand.transform.position, this.gameObject.transform.position) > 1)
                {
                     isinrange = false;
                }
            }
                 
            // Startup countdown: it drops by frame time until it reaches or passes 0, and is then
            // set to exactly 0 and stays there.
            if (countdown > 0f)
            {
                countdown -= Time.deltaTime;
            }
            else if(countdown <= 0f)
            {
                 countdown = 0f;
            }
            
            
            if (rot.transform.localEulerAngles.x >= 45)
            {
                // Opening the lid while the startup countdown is still running sets
                // isalreadylooted, which nothing here clears, so a container opened in its first
                // seconds never gives items.
                if (countdown > 0f)
                {
                    isalreadylooted = true;
                }
                if (!isalreadylooted)
                {
                    // Leaving range silences the sound and restarts the 2-second wait, so the
                    // hands must stay near for the whole wait to earn an item.
                    if(!isinrange)
                    {
                        audiolooting.SetActive(false);
                        timer = 2;
                    }
                    else if (isinrange)
                    {
                        // The sound runs only while items are left and the player is in range.
                        if (amont > 0)
                        {
                            audiolooting.SetActive(true);
                            timer -= Time.deltaTime;
                            // Strictly below zero: with timer 2 and 0.5-second frames, the fourth
                            // frame brings it to exactly 0 and spawns nothing. The fifth frame
                            // takes it to -0.5 and spawns one item.
                            if(timer < 0f)
                            {
                                // Only one of these blocks matches, since type does not change
                                // after Start. Each one builds its ID list, picks an index
                                // uniformly with an exclusive bound equal to the list length, and
                                // starts the spawn routine at point through AnvilManager.Run. It
                                // then passes the spawner to Destroy, lowers amont and resets
                                // timer.
                                if (type == 1)
                                {
                                    ItemSpawnerV2 spawner = new ItemSpawnerV2();
								    // The list is rebuilt by IM.GetSpawnerID lookups on every
								    // spawn; type 1 draws from seven food and drink IDs.
								    ItemSpawnerID[] comps = new ItemSpawnerID[7]
								    {
									    IM.GetSpawnerID("EFT BeefCan"),
									    IM.GetSpawnerID("EFT MRE"),
									    IM.GetSpawnerID("EFT Kolbasa"),
									    IM.GetSpawnerID("EFT WatterBottle"),
									    IM.GetSpawnerID("EFT JuiceBox Green"),
									    IM.GetSpawnerID("EFT JuiceBox Red"),
									    IM.GetSpawnerID("EFT JuiceBox Yellow")
								    };
								    AnvilManager.Run(spawner.SpawnItemsToRayPoint(comps[UnityEngine.Random.Range(0, 7)], point.transform.position));
								    UnityEngine.Object.Destroy(spawner);
								    amont--;
								    timer = 2f;
                                }
                                // Type 2 draws from seven medical item IDs.
                                if (type == 2)
                                {
                                    ItemSpawnerV2 spawner = new ItemSpawnerV2();
								    ItemSpawnerID[] comps = new ItemSpawnerID[7]
								    {
									    IM.GetSpawnerID("Med_Analgin"),
									    IM.GetSpawnerID("Med_Bandage"),
									    IM.GetSpawnerID("Med_CAT"),
									    IM.GetSpawnerID("Med_CMSK"),
									    IM.GetSpawnerID("Med_GoldenStar"),
									    IM.GetSpawnerID("Med_Propital"),
									    IM.GetSpawnerID("AI2 Medkit")
								    };
								    AnvilManager.Run(spawner.SpawnItemsToRayPoint(comps[UnityEngine.Random.Range(0, 7)], point.transform.position));
								    UnityEngine.Object.Destroy(spawner);
								    amont--;
								    timer = 2f;
                                }
                               // Type 6 only comes from big containers and draws from 63 weapon,
                               // magazine and part IDs; its 0 to 29 roll makes it the largest
                               // batch.
                               if (type == 6)
                                {
                                    ItemSpawnerV2 spawner = new ItemSpawnerV2();
								    ItemSpawnerID[] comps = new ItemSpawnerID[63]
								    {
									    IM.GetSpawnerID("MagazineAK12"),
									    IM.GetSpawnerID("AKS74U"),
									    IM.GetSpawnerID("AKM"),
									    IM.GetSpawnerID("MagazineStanagUSGI30rnd"),
									    IM.GetSpawnerID("AKS74UTactical"),
									    IM.GetSpawnerID("RailAdapterRussianToPicatinny"),
									    IM.GetSpawnerID("MagazineStanagUSGI10rnd"),
									    IM.GetSpawnerID("MagazineAKMDrum"),
									    IM.GetSpawnerID("MagazineDragonuv"),
									    IM.GetSpawnerID("MagazineAKMTactical"),
									    IM.GetSpawnerID("MagazineStanagUSGI25rnd"),
									    IM.GetSpawnerID("AKForeShark"),
									    IM.GetSpawnerID("MosinM1891"),
									    IM.GetSpawnerID("H416"),
									    IM.GetSpawnerID("762x54mmRStripperClip"),
									    IM.GetSpawnerID("MagazineASVal20Rnd"),
									    IM.GetSpawnerID("MagazineAKMTactical20rnd"),
									    IM.GetSpawnerID("ASVAL"),
									    IM.GetSpawnerID("MagazineAKS74U2"),
									    IM.GetSpawnerID("Dragonuv"),
									    IM.GetSpawnerID("MagazineAKM"),
									    IM.GetSpawnerID("MagazineStanagUSGI5rnd"),
									    IM.GetSpawnerID("MagazineStanagSM60rnd"),
									    IM.GetSpawnerID("AK74N"),
									    IM.GetSpawnerID("AKForeRomanian"),
									    IM.GetSpawnerID("MagazineAKMTactical10rnd"),
									    IM.GetSpawnerID("MagazineRPK"),
									    IM.GetSpawnerID("Mosin91_30"),
									    IM.GetSpawnerID("MagazineVSSVintorez10rnd"),
									    IM.GetSpawnerID("SV98"),
									    IM.GetSpawnerID("RPK"),
									    IM.GetSpawnerID("MagazineAK74_20rnd"),
									    IM.GetSpawnerID("MagazineSV98"),
									    IM.GetSpawnerID("MagazineStanagPDDrum60rnd"),
									    IM.GetSpawnerID("ScopeMosinPU"),
									    IM.GetSpawnerID("MosinM38"),
									    IM.GetSpawnerID("MagazineStanagUSGI30rndCustom"),
									    IM.GetSpawnerID("FaTactical"),
									    IM.GetSpawnerID("MagazineAK74N"),
									    IM.GetSpawnerID("MagazineAKMHeirloom"),
									    IM.GetSpawnerID("SR3M"),
									    IM.GetSpawnerID("MagazineAK74Drum"),
									    IM.GetSpawnerID("MagazineStanagUSGI20rnd"),
									    IM.GetSpawnerID("AKMTactical"),
									    IM.GetSpawnerID("Fal"),
									    IM.GetSpawnerID("MagazineAKS74U"),
									    IM.GetSpawnerID("MagazineAK74_10rnd"),
									    IM.GetSpawnerID("Magazine_Stanag_PM_30rnd"),
									    IM.GetSpawnerID("FalPara"),
									    IM.GetSpawnerID("VSSVintorez"),
									    IM.GetSpawnerID("MagazineFal20rnd"),
									    IM.GetSpawnerID("M16"),
									    IM.GetSpawnerID("M4A1Block2CQBR"),
									    IM.GetSpawnerID("Mk18Mod0"),
									    IM.GetSpawnerID("IZh18_12g"),
									    IM.GetSpawnerID("KS23"),
									    IM.GetSpawnerID("I37Classic"),
									    IM.GetSpawnerID("M2ThreeGun"),
									    IM.GetSpawnerID("Saiga12k"),
									    IM.GetSpawnerID("MagazineSaiga12k20rnd"),
									    IM.GetSpawnerID("MagazineSaiga12k12rnd"),
									    IM.GetSpawnerID("Toz106"),
									    IM.GetSpawnerID("MagazineToz106")
								    };
								    // The bound 63 matches the array length, so every entry can be
								    // picked.
								    AnvilManager.Run(spawner.SpawnItemsToRayPoint(comps[UnityEngine.Random.Range(0, 63)], point.transform.position));
								    UnityEngine.Object.Destroy(spawner);
								    amont--;
								    timer = 2f;
                                }
                                // Type 7 only comes from big containers and draws from 47 helmet
                                // and helmet attachment IDs.
                                if (type == 7)
                                {
                                    ItemSpawnerV2 spawner = new ItemSpawnerV2();
								    ItemSpawnerID[] comps = new ItemSpawnerID[47]
								    {
										IM.GetSpawnerID("FTW.TankHelmet.helmet"),
										IM.GetSpawnerID("FTW.EXFILShieldB.helmet"),
										IM.GetSpawnerID("FTW.FASTAirsoft.helmetTan"),
										IM.GetSpawnerID("FTW.FastShield.attachment"),
										IM.GetSpawnerID("FTW.FastPic.attachment"),
										IM.GetSpawnerID("FTW.HeavyTrooper.attachment"),
										IM.GetSpawnerID("FTW.RysT.helmet"),
										IM.GetSpawnerID("FTW.RysTMask.helmet"),
										IM.GetSpawnerID("FTW.helmet.LSHZMask"),
										IM.GetSpawnerID("FTW.FastEars.attachment"),
										IM.GetSpawnerID("FTW.TC800.helmet"),
										IM.GetSpawnerID("FTW.Helmet.Jason"),
										IM.GetSpawnerID("ftw.altynmask.helmet"),
										IM.GetSpawnerID("FTW.EXFILShieldT.helmet"),
										IM.GetSpawnerID("FTW.SLAPPPlate.attachement"),
										IM.GetSpawnerID("FTW.FastVisor.attachment"),
										IM.GetSpawnerID("FTW.HeavyTrooper.attachmentB"),
										IM.GetSpawnerID("FTW.Caiman.helmet"),
										IM.GetSpawnerID("FTW.FAST.helmet"),
										IM.GetSpawnerID("FTW.EXFILt.helmet"),
										IM.GetSpawnerID("FTW.ZshShield.helmet"),
										IM.GetSpawnerID("FTW.HeavyTrooper.attachmentWolfe"),
										IM.GetSpawnerID("ftw.Airframe.helmet"),
										IM.GetSpawnerID("FTW.Kiver.helmet"),
										IM.GetSpawnerID("FTW.HeavyTrooper.attachmentT"),
										IM.GetSpawnerID("ftw.Bastion.helmet"),
										IM.GetSpawnerID("ftw.Bastionshield.helmet"),
										IM.GetSpawnerID("FTW.helmet.LSHZAventail"),
										IM.GetSpawnerID("FTW.FastEars.attachmentTan"),
										IM.GetSpawnerID("ftw.altyn.helmet"),
										IM.GetSpawnerID("FTW.EXFILEars.helmetB"),
										IM.GetSpawnerID("FTW.CaimanShield.helmet"),
										IM.GetSpawnerID("FTW.KiverShield.helmet"),
										IM.GetSpawnerID("FTW.FASTTan.helmet"),
										IM.GetSpawnerID("FTW.UNHelmet.helmet"),
										IM.GetSpawnerID("FTW.EXFILt.helmetTan"),
										IM.GetSpawnerID("FTW.FastMandible.attachment"),
										IM.GetSpawnerID("FTW.ZSH.helmet"),
										IM.GetSpawnerID("FTW.CaimanMandible.helmet"),
										IM.GetSpawnerID("FTW.CaimanFixedVisor.helmet"),
										IM.GetSpawnerID("FTW.Ushanka.helmet"),
										IM.GetSpawnerID("FTW.Helmet.Ronin"),
										IM.GetSpawnerID("FTW.EXFILEars.helmet"),
										IM.GetSpawnerID("ftw.Airframe.helmetEars"),
										IM.GetSpawnerID("FTW.HeavyTrooper.attachmentBT"),
										IM.GetSpawnerID("ftw.Airframe.helmetChops"),
										IM.GetSpawnerID("FTW.helmet.LSHZ")
								    };
								    AnvilManager.Run(spawner.SpawnItemsToRayPoint(comps[UnityEngine.Random.Range(0, 47)], point.transform.position));
								    UnityEngine.Object.Destroy(spawner);
								    amont--;
								    timer = 2f;
                                }
                                // Type 5 only comes from big containers and draws from 51 weapon
                                // attachment IDs such as lights, grips, sights and suppressors.
                                if (type == 5)
                                {
                                    ItemSpawnerV2 spawner = new ItemSpawnerV2();
								    ItemSpawnerID[] comps = new ItemSpawnerID[51]
								    {
								    IM.GetSpawnerID("TacticalFlashlight"),
									    IM.GetSpawnerID("KlashLight"),
									    IM.GetSpawnerID("CompactFlashlight2"),
									    IM.GetSpawnerID("AKForeB10"),
									    IM.GetSpawnerID("ForegripLarge"),
									    IM.GetSpawnerID("ForegripLDAG"),
									    IM.GetSpawnerID("ForegripMVG"),
									    IM.GetSpawnerID("ForegripOffset"),
									    IM.GetSpawnerID("ForegripRKO"),
									    IM.GetSpawnerID("ForegripShift"),
									    IM.GetSpawnerID("ForegripValk"),
									    IM.GetSpawnerID("ForegripZG106"),
									    IM.GetSpawnerID("HandstopKAG"),
									    IM.GetSpawnerID("H416IronsFront"),
									    IM.GetSpawnerID("H416IronsRear"),
									    IM.GetSpawnerID("CantedSightsFront"),
									    IM.GetSpawnerID("CantedSightsRear"),
									    IM.GetSpawnerID("ANPEQ15"),
									    IM.GetSpawnerID("TacticalLaser2"),
									    IM.GetSpawnerID("Perst3Laser"),
									    IM.GetSpawnerID("MuzzleBrakeCobra"),
									    IM.GetSpawnerID("MuzzleBrakeCharon"),
									    IM.GetSpawnerID("MuzzleBrakeOrbit"),
									    IM.GetSpawnerID("MuzzleBrakeTruepoint"),
									    IM.GetSpawnerID("RailRiserTall"),
									    IM.GetSpawnerID("RailRiserShort"),
									    IM.GetSpawnerID("RailRiserMed"),
									    IM.GetSpawnerID("ReflexEG1"),
									    IM.GetSpawnerID("ReflexOKP7OSA"),
									    IM.GetSpawnerID("ReflexPK01VS"),
									    IM.GetSpawnerID("ReflexPK120"),
									    IM.GetSpawnerID("ReflexHolosightLong"),
									    IM.GetSpawnerID("ReflexHolosightShort"),
									    IM.GetSpawnerID("MagnifierPSO1"),
									    IM.GetSpawnerID("T12Scope"),
									    IM.GetSpawnerID("ScopeVRZ_6_36x56mmBronze"),
									    IM.GetSpawnerID("ScopeVRZ_6_36x56mmBlack"),
									    IM.GetSpawnerID("ScopeHAMComboScope4x24"),
									    IM.GetSpawnerID("MagnifierGhostDRFDE"),
									    IM.GetSpawnerID("MagnifierGhostDR"),
									    IM.GetSpawnerID("ScopeEVU110x28mm"),
									    IM.GetSpawnerID("ScopeAcog4x32"),
									    IM.GetSpawnerID("ScopePVS30"),
									    IM.GetSpawnerID("ScopePVS14"),
									    IM.GetSpawnerID("SuppressorPBS4"),
									    IM.GetSpawnerID("SuppressorPBS1"),
									    IM.GetSpawnerID("SuppressorCorded"),
									    IM.GetSpawnerID("SuppressorCordedTan"),
									    IM.GetSpawnerID("SuppressorWrapped"),
									    IM.GetSpawnerID("SuppressorSalvo"),
									    IM.GetSpawnerID("AttachableBipodH")
								    };
								    AnvilManager.Run(spawner.SpawnItemsToRayPoint(comps[UnityEngine.Random.Range(0, 51)], point.transform.position));
								    UnityEngine.Object.Destroy(spawner);
								    amont--;
								    timer = 2f;
                                }
                                // Type 4 draws from five grenade IDs; its amont roll is 0 or 1, so
                                // it gives at most one item.
                                if (type == 4)
                                {
                                    ItemSpawnerV2 spawner = new ItemSpawnerV2();
								    ItemSpawnerID[] comps = new ItemSpawnerID[5]
								    {
									    IM.GetSpawnerID("PinnedGrenadeRG5"),
									    IM.GetSpawnerID("PinnedGrenadeRGN"),
									    IM.GetSpawnerID("PinnedGrenadeRGO"),
									    IM.GetSpawnerID("PinnedGrenadeM67"),
									    IM.GetSpawnerID("F-1 Russia (Remastered)")
								    };
								    AnvilManager.Run(spawner.SpawnItemsToRayPoint(comps[UnityEngine.Random.Range(0, 5)], point.transform.position));
								    UnityEngine.Object.Destroy(spawner);
								    amont--;
								    timer = 2f;
                                }
                                // Type 3 draws from seven cartridge IDs and, like type 4, gives at
                                // most one item.
                                if (type == 3)
                                {
                                    ItemSpawnerV2 spawner = new ItemSpawnerV2();
								    ItemSpawnerID[] comps = new ItemSpawnerID[7]
								    {
									    IM.GetSpawnerID("545x39mmCartridgeAP"),
									    IM.GetSpawnerID("556x45mmCartridgeAP"),
									    IM.GetSpawnerID("762x54mmRCartridgeAP"),
									    IM.GetSpawnerID("9x39mmCartridgeAP"),
									    IM.GetSpawnerID("23x75mmR_Buckshot"),
									    IM.GetSpawnerID("23x75mmR_Flash"),
									    IM.GetSpawnerID("12GaugeShellDragonsBreath")
								    };
								    // Range(0, 7) picks one of the 7 ammunition entries.
								    AnvilManager.Run(spawner.SpawnItemsToRayPoint(comps[UnityEngine.Random.Range(0, 7)], point.transform.position));
								    UnityEngine.Object.Destroy(spawner);
								    amont--;
								    timer = 2f;
                                }
                            }
                        }
                        else if(amont <= 0)
                        {
                            audiolooting.SetActive(false);
                        }
                    }
                }
            }
            else
            {
                // A closed lid stops the looting sound.
                audiolooting.SetActive(false);
            }
        }
    }
}
