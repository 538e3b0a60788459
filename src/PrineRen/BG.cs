/*
 * Physics behaviours for a ballistic gel target and a set of plastic explosive parts built on the
 * FistVR object model. BallisticGel pushes its rigidbody with an impulse scaled from projectile
 * kinetic damage and keeps it inside a local box, and BallisticGelMain enables or disables its
 * gels from one flag. M114Fuze sticks into an M112C4 it touches, StickyObj lets a fuzed charge
 * attach to whatever it hits, and M57Ignitor counts two trigger pulls within a second to arm the
 * fuzes inside its trigger volume. Detonation passes from the ignitor setting a fuze's immaBlowUP
 * to the fuze setting the charge's shouldIgoBoom, and each object acts on its flag in its own
 * Update.
 */
using BepInEx;
using FistVR;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using OpenScripts2;
using HarmonyLib;
using Sodalite.Api;

namespace PrineRen
{
    /// <summary>
    /// Receives game Damage through IFVRDamageable, and only projectile damage has any effect. When
    /// canStop is set, the first hit sets isShot and later hits are ignored.
    /// </summary>
    public class BallisticGel : MonoBehaviour, IFVRDamageable
    {

        public Rigidbody thisrig;
        public float force;
        public Collider coldet;

        public Vector3 max;
        /// <summary>
        /// Bounds for the rigidbody object's localPosition, applied one axis at a time in Update.
        /// </summary>
        public Vector3 min;

        public bool canStop = false;
        public bool isShot = false;
        /// <summary>
        /// Seconds left before a shot gel turns kinematic. It counts down in Update only while
        /// isShot is set and is not reset anywhere here.
        /// </summary>
        public float c = 0.1f;

        /// <summary>
        /// Scale from kinetic damage to impulse: 2000 kinetic with mult 0.1 gives an impulse of 200
        /// along strikeDir.
        /// </summary>
        public float mult = 0.1f;

        public void Damage(Damage dam)
        {

            if (dam.Class == FistVR.Damage.DamageClass.Projectile)
            {
                if (!isShot)
                {
                    force = dam.Dam_TotalKinetic * mult;
                    thisrig.AddForce(dam.strikeDir * force, ForceMode.Impulse);
                    // Without canStop, isShot stays false, so every projectile keeps pushing the
                    // body and it is never frozen.
                    if (canStop)
                    {
                        isShot = true;
                    }

                }
            }

        }

        private void Start()
        {
            // Clears isShot so the gel starts out loose.
            isShot = false;
        }

        private void Update()
        {
            // Once shot, the body moves freely until c reaches zero and is then made kinematic,
            // freezing where it landed. While not shot, it is forced non-kinematic every frame.
            if (isShot == true)
            {
                if (c > 0)
                {
                    c -= Time.deltaTime;
                }
                else if (c <= 0)
                {
                    thisrig.isKinematic = true;
                }
            }
            else if (isShot == false)
            {
                thisrig.isKinematic = false;
            }
            // Clamps each local axis into the min to max box, so x of 1.4 with max.x of 1.2
            // becomes 1.2; the per-axis checks below apply the same limits again.
            thisrig.gameObject.transform.localPosition = new Vector3(Mathf.Clamp(thisrig.gameObject.transform.localPosition.x, min.x, max.x), Mathf.Clamp(thisrig.gameObject.transform.localPosition.y, min.y, max.y), Mathf.Clamp(thisrig.gameObject.transform.localPosition.z, min.z, max.z));
            if (thisrig.gameObject.transform.localPosition.x > max.x)
            {
                thisrig.gameObject.transform.localPosition = new Vector3(max.x, thisrig.gameObject.transform.localPosition.y, thisrig.gameObject.transform.localPosition.z);
            }
            else if (thisrig.gameObject.transform.localPosition.x < min.x)
            {
                thisrig.gameObject.transform.localPosition = new Vector3(min.x, thisrig.gameObject.transform.localPosition.y, thisrig.gameObject.transform.localPosition.z);
            }
            if (thisrig.gameObject.transform.localPosition.y > max.y)
            {
                thisrig.gameObject.transform.localPosition = new Vector3(thisrig.gameObject.transform.localPosition.x, max.y, thisrig.gameObject.transform.localPosition.z);
            }
            else if (thisrig.gameObject.transform.localPosition.y < min.y)
            {
                thisrig.gameObject.transform.localPosition = new Vector3(thisrig.gameObject.transform.localPosition.x, min.y, thisrig.gameObject.transform.localPosition.z);
            }
            if (thisrig.gameObject.transform.localPosition.z > max.z)
            {
                thisrig.gameObject.transform.localPosition = new Vector3(thisrig.gameObject.transform.localPosition.x, thisrig.gameObject.transform.localPosition.y, max.z);
            }
            else if (thisrig.gameObject.transform.localPosition.z < min.z)
            {
                thisrig.gameObject.transform.localPosition = new Vector3(thisrig.gameObject.transform.localPosition.x, thisrig.gameObject.transform.localPosition.y, min.z);
            }
        }
    }


    /// <summary>
    /// Drives a group of gels from one flag: every frame it enables all listed BallisticGel
    /// components while isShot is false and disables them while it is true, which stops their
    /// countdown and clamping.
    /// </summary>
    public class BallisticGelMain : MonoBehaviour
    {
        public Collider cols;
        public List<BallisticGel> gels;
        public Collider detect; 
        public bool isShot = false;

        /// <summary>
        /// Acts only when the watched collider cols leaves this trigger after isShot is set; it
        /// then freezes that collider's Rigidbody, which must exist, and disables detect.
        /// </summary>
        private void OnTriggerExit(Collider other)
        {
            if (other == this.cols)
            {
                if (isShot)
                {
                    other.gameObject.GetComponent<Rigidbody>().isKinematic = true;
                    detect.enabled = false;
                }
            }
        }

        private void Start()
        {

        }

        private void Update()
        {
            if (isShot == false)
            {
                for (int i2 = 0; i2 < gels.Count; i2++)
                {
                    gels[i2].enabled = true;
                }
            }
            else if (isShot == true)
            {
                for (int i2 = 0; i2 < gels.Count; i2++)
                {
                    gels[i2].enabled = false;
                }
            }
        }
    }


    /// <summary>
    /// Charge body that follows mainpos every frame, marks its StickyObj as fuzed once a fuze is
    /// attached, and detonates when a fuze sets shouldIgoBoom.
    /// </summary>
    public class M112C4 : MonoBehaviour
    {
        public GameObject C4explosion;
        public GameObject C4explode;
        public Transform exppos;
        public GameObject MainObj;
        public GameObject fuze;
        public StickyObj stkobj;
        public Transform mainpos;
        public bool shouldIgoBoom = false;


        private void Start()
        {

        }

        private void Update()
        {
            this.gameObject.transform.position = mainpos.transform.position;
            this.gameObject.transform.eulerAngles = mainpos.transform.eulerAngles;
            // M114Fuze assigns fuze when it sticks in; from then on StickyObj attaches the charge
            // on collision.
            if (fuze != null)
            {
                stkobj.fuzed = true;
            }
            if (this.shouldIgoBoom == true)
            {
                // Spawns both effect objects at exppos, then destroys the main object and this
                // one. Destroy is deferred to the end of the frame, so the flag reset below still
                // runs.
                Instantiate(C4explode, exppos.transform.position, exppos.transform.rotation);
                Instantiate(C4explosion, exppos.transform.position, exppos.transform.rotation);
                Destroy(MainObj);
                Destroy(this.gameObject);
                shouldIgoBoom = false;
            }
        }
    }

    /// <summary>
    /// Fuze that can be armed by rotating its safety, can stick into an M112C4, and explodes either
    /// on its own or through the charge once an ignitor sets immaBlowUP.
    /// </summary>
    public class M114Fuze : MonoBehaviour
    {
        public GameObject clickbase;
        public GameObject safety;
        public GameObject ring;
        public GameObject ringpos;
        public Transform mainpos;
        public GameObject fuzeinsertrot;
        public GameObject FuzeExplosion;
        public GameObject FuzeExplode;
        public Transform exppos;
        public M112C4 C4;
        public GameObject fakepoint;
        public GameObject aud;
        public GameObject mainobj;
        public Collider col;
        public Collider grabcol;
        /// <summary>
        /// Makes sure the ring object is spawned only once per fuze, whichever path reaches it.
        /// </summary>
        public bool pulledring = false;
        public Rigidbody mainrig;
        public FVRPhysicalObject mainphys;
        /// <summary>
        /// Set by M57Ignitor. It takes effect only while the safety is past 45 degrees and the fuze
        /// is not in a quickbelt slot.
        /// </summary>
        public bool immaBlowUP = false;
        public bool imstickedin = false;

        private void Start()
        {
            aud.SetActive(false);
            fakepoint.SetActive(false);
        }

        /// <summary>
        /// Sticks only when not already stuck and not sitting in a quickbelt slot, and keeps the
        /// charge for Update to attach to.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            if (this.imstickedin == false)
            {
                if (this.mainphys.m_quickbeltSlot == null)
                {
                    if (other.gameObject.GetComponent<M112C4>() != null)
                    {
                        C4 = other.gameObject.GetComponent<M112C4>();
                        imstickedin = true;
                    }
                }
            }
        }

        private void Update()
        {
            // localEulerAngles reports values from 0 to 360, so a small negative tilt reads close
            // to 360 and also passes this and the 45-degree test.
            if (safety.transform.localEulerAngles.x > 50)
            {
                if (clickbase != null)
                {
                    Destroy(clickbase);
                }
            }
            this.gameObject.transform.position = mainpos.transform.position;
            this.gameObject.transform.eulerAngles = mainpos.transform.eulerAngles;

            // Free-standing path, used until the fuze sticks into a charge.
            if (this.imstickedin == false)
            {
                if (safety.transform.localEulerAngles.x > 45)
                {
                    if (this.pulledring == false)
                    {
                        Instantiate(ring, ringpos.transform.position, ringpos.transform.rotation);
                        pulledring = true;
                    }
                    if (this.immaBlowUP == true)
                    {

                        // A fuze in a quickbelt slot does not go off even when armed; immaBlowUP
                        // stays set, so it fires on the first frame after it leaves the slot.
                        if (this.mainphys.m_quickbeltSlot == null)
                        {
                            Instantiate(FuzeExplode, exppos.transform.position, exppos.transform.rotation);
                            Instantiate(FuzeExplosion, exppos.transform.position, exppos.transform.rotation);
                            Destroy(mainobj);
                            Destroy(this.gameObject);
                            immaBlowUP = false;
                        }

                    }
                }
            }
            // Stuck path, rerun every frame: it disables both colliders, breaks any grab, parents
            // fakepoint to the charge, snaps mainobj onto it without gravity and records itself as
            // the charge's fuze.
            if (C4 != null && imstickedin)
            {
                col.enabled = false;
                grabcol.enabled = false;
                mainphys.EndInteractionDistance = 0;
                mainphys.EndInteractionIfDistant = true;
                mainphys.DistantGrabbable = false;
                mainphys.ForceBreakInteraction();
                mainphys.m_hand = null;
                fakepoint.SetActive(true);
                fakepoint.transform.SetParent(C4.transform);
                fakepoint.transform.localEulerAngles = new Vector3(0, 0, 0);
                mainobj.transform.position = fakepoint.transform.position;
                mainobj.transform.eulerAngles = fakepoint.transform.eulerAngles;
                fuzeinsertrot.transform.localEulerAngles = new Vector3(90, 0, 0);
                C4.fuze = this.gameObject;
                this.mainrig.useGravity = false;
                this.mainphys.UsesGravity = false;
                this.aud.SetActive(true);
                if (safety.transform.localEulerAngles.x > 45)
                {
                    if (this.pulledring == false)
                    {
                        Instantiate(ring, ringpos.transform.position, ringpos.transform.rotation);
                        pulledring = true;
                    }
                    if (this.immaBlowUP == true)
                    {
                        if (this.mainphys.m_quickbeltSlot == null)
                        {
                            // Hands detonation to the charge, which spawns its own effects in its
                            // Update instead of this fuze spawning them here.
                            C4.shouldIgoBoom = true;
                            Destroy(mainobj);
                            Destroy(this.gameObject);
                        }

                    }
                }
            }
            else if (this.imstickedin == true)
            {
                // If the charge object has been destroyed, the stuck fuze explodes by itself.
                if (C4 == null)
                {
                    Instantiate(FuzeExplode, exppos.transform.position, exppos.transform.rotation);
                    Instantiate(FuzeExplosion, exppos.transform.position, exppos.transform.rotation);
                    Destroy(mainobj); 
                    Destroy(this.gameObject);
                }
            }
        }
    }


    /// <summary>
    /// Firing device that tracks the fuzes inside its trigger volume and arms those whose safety is
    /// past 45 degrees after two trigger pulls.
    /// </summary>
    public class M57Ignitor : MonoBehaviour
    {
        public float Timer = 0f;

        /// <summary>
        /// Counts completed pulls. A pull counts when triggerpiece z goes past 20 degrees, and the
        /// next one can count only after z drops below 5.
        /// </summary>
        public int clickedtimes = 0;
        public bool Firstclick = false;
        public bool Secondclick = false;
        public List<M114Fuze> C4s;
        public GameObject Rotpiece;
        public GameObject Trigger;
        public GameObject triggerpiece;
        public bool clicked = false;
        public GameObject mainobj;

        private void Start()
        {

        }
        /// <summary>
        /// Adds one entry each time a fuze collider enters, so a fuze with several colliders can
        /// appear more than once; each exit removes one entry.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.GetComponent<M114Fuze>() != null)
            {
                C4s.Add(other.gameObject.GetComponent<M114Fuze>());
            }
        }
        private void OnTriggerExit(Collider other)
        {
            if (other.gameObject.GetComponent<M114Fuze>() != null)
            {
                C4s.Remove(other.gameObject.GetComponent<M114Fuze>());
            }
        }
        private void Update()
        {
            this.gameObject.transform.position = mainobj.transform.position;
            this.gameObject.transform.eulerAngles = mainobj.transform.eulerAngles;

            // The trigger is set to 90 only while Rotpiece x is strictly between 20 and 30
            // degrees; at exactly 20 or 30 neither branch runs and it stays as it was.
            if (Rotpiece.transform.localEulerAngles.x > 20 && Rotpiece.transform.localEulerAngles.x < 30)
            {
                Trigger.transform.localEulerAngles = new Vector3(90, 0, 0);
            }
            else if (Rotpiece.transform.localEulerAngles.x < 20 || Rotpiece.transform.localEulerAngles.x > 30)
            {
                Trigger.transform.localEulerAngles = new Vector3(0, 0, 0);
            }
            // Between 5 and 20 degrees neither branch runs, so a single pull counts only once.
            if (triggerpiece.transform.localEulerAngles.z < 5)
            {
                clicked = false;
                Secondclick = false;
            }
            else if (triggerpiece.transform.localEulerAngles.z > 20)
            {
                if (clicked == false)
                {
                    clickedtimes += 1;
                    clicked = true;
                }
            }
            // Two pulls set immaBlowUP on every listed fuze whose safety is past 45; each fuze
            // then detonates in its own Update.
            if (clickedtimes >= 2)
            {
                if (C4s.Capacity >= 1)
                {
                    for (int i = 0; i < C4s.Count; i++)
                    {
                        if (C4s[i].safety.transform.localEulerAngles.x > 45)
                        {
                            C4s[i].immaBlowUP = true;
                        }
                    }
                }
                clickedtimes = 0;
                Timer = 0;
            }
            // The pull count times out after one second: pulls at 0.0 s and 0.8 s fire, while
            // pulls at 0.0 s and 1.2 s leave only one pending pull.
            if (clickedtimes > 0)
            {
                Timer += Time.deltaTime;
                if (Timer > 1)
                {
                    Timer = 0;
                    clickedtimes = 0;
                }
            }
            // Destroyed fuzes are pruned only while no pull is pending; the i-- makes the loop
            // check the same index again after a removal.
            if (clickedtimes == 0)
            {
                for (int i = 0; i < C4s.Count; i++)
                {
                    if (C4s[i] == null)
                    {
                        C4s.Remove(C4s[i]);
                        i--;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Makes a fuzed charge stick. A collision while fuzed shows fakepoint and parents it to the
    /// hit object, and each Update then holds mainobj on fakepoint with gravity and grabbing turned
    /// off.
    /// </summary>
    public class StickyObj : MonoBehaviour
    {
        public Rigidbody thisrig; 
        public GameObject mainobj;
        public Transform mainpos;
        public Rigidbody mainrig;
        public Collider col; 
        public Collider grabcol;
        public GameObject phys;
        public GameObject fakepoint;
        /// <summary>
        /// Set by M112C4 once a fuze is attached; until then, collisions do nothing here.
        /// </summary>
        public bool fuzed = false;
        public FVRPhysicalObject mainphys;
        public GameObject[] objs;

        private void Start()
        {
            fakepoint.SetActive(false);
        }

        private void OnCollisionEnter(Collision collision)
        {
            if (fuzed == true)
            {
                fakepoint.SetActive(true);
                fakepoint.transform.SetParent(collision.collider.gameObject.transform);
                mainphys.m_hand = null;
            }
        }

        private void Update()
        {
            // fakepoint is a child of whatever was hit, so destroying that object destroys
            // fakepoint too, and then the objs, the charge and this object are removed.
            if (fakepoint == null)
            {
                for (int i = 0; i < objs.Length; i++)
                {
                    Destroy(objs[i]);
                }
                Destroy(mainobj);
                Destroy(this.gameObject);
                return;
            }
            this.gameObject.transform.position = mainpos.transform.position;
            this.gameObject.transform.eulerAngles = mainpos.transform.eulerAngles;
            if (fakepoint.activeInHierarchy == true)
            {
                this.mainphys.EndInteractionDistance = 0;
                this.mainphys.EndInteractionIfDistant = true;
                this.mainphys.DistantGrabbable = false;
                this.mainphys.ForceBreakInteraction();
                this.mainobj.transform.position = fakepoint.transform.position;
                this.mainobj.transform.eulerAngles = fakepoint.transform.eulerAngles;
                this.mainrig.useGravity = false;
                this.mainphys.UsesGravity = false;
                this.col.enabled = false;
            }
            else if (fakepoint.activeInHierarchy == false)
            {
                this.mainrig.useGravity = true;
                this.mainphys.UsesGravity = true;
                if (fuzed == false)
                {
                    phys.SetActive(true);
                    col.enabled = false;
                }
                else if (fuzed == true)
                {
                    phys.SetActive(false);
                    col.enabled = true;
                    grabcol.enabled = false;
                    mainphys.DistantGrabbable = false;
                }
            }
        }
    }

}
