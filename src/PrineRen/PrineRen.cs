/*
 * Three in-game tools are driven by polling in per-frame Update methods. ToolGun reads a lever's
 * local height to choose a mode. On each trigger pull it raycasts from the muzzle. In joint modes
 * it stores the first rigidbody it hits, then joins the second one to it with a joint and a
 * ToolGunLine that draws a line between the pair. In force mode it pushes the body it hits.
 * Launcher2k11 aims its frames at a radar's mark, counts down a shared cooldown and per-side
 * reload timers, and spawns a missile prefab from its left and right launch points in turn.
 * Missile2k11 boosts under physics, then flies kinematically toward an object it finds by name,
 * tracking speed under thrust, drag and turn load, and falls unguided when it stalls or loses the
 * target.
 */
using UnityEngine;
using FistVR;
using BepInEx;
using BepInEx.Configuration;
using UnityEngine.UI;
using HarmonyLib;
using OpenScripts2;

using Valve.VR;


using Sodalite.Utilities;
using Sodalite.ModPanel;
using Sodalite.Api;

namespace PrineRen
{
    /// <summary>
    /// Fires in one of five modes picked by togglelever's local Y position. A mode's pick state
    /// (objA) is kept in fields between frames, so a two-click joint can span many Update calls.
    /// </summary>
    public class ToolGun : MonoBehaviour
    {
        
        /// <summary>
        /// Indicator objects, one per mode. Exactly one is active while the lever sits inside a
        /// mode band.
        /// </summary>
        public GameObject none;
        public GameObject hinge;
        public GameObject fix;
        public GameObject spring;
        public GameObject force;
        public GameObject triggergeo;
        /// <summary>
        /// Updated from mainobj.m_hand each frame and used only to read trigger input for animating
        /// triggergeo.
        /// </summary>
        public FVRViveHand hand;
        public FVRPhysicalObject mainobj;
        public GameObject trigger;
        public GameObject togglelever;
        public GameObject buttonlever;
        /// <summary>
        /// One-shot latch. A shot needs trigger's local X angle above 10 and sets this. It clears
        /// only once the angle drops below 5, so the 5–10 band neither fires nor rearms.
        /// </summary>
        public bool isFired;
        /// <summary>
        /// First pick in a joint mode. It stays set across frames and across mode changes until a
        /// second pick uses it, so switching from hinge to spring after one click joins the pair
        /// with a spring.
        /// </summary>
        public GameObject objA;
        public GameObject objB;
        public Transform muzzle;
        /// <summary>
        /// Layers the muzzle raycast can hit, in every mode.
        /// </summary>
        public LayerMask lm;
        /// <summary>
        /// Line materials handed to the ToolGunLine for hinge, spring and fixed joints.
        /// </summary>
        public Material mathinge;
        public Material matspring;
        public Material matfixed;

        public AudioEvent fire;


        private void Start()
        { }

        private void Update()
        {
            // Rearm once the trigger is back near rest.
            if(trigger.transform.localEulerAngles.x<5 && isFired)
            {
                isFired = false;
            }

            // Mode bands by lever height: below 0.5 none, 0.5–1.5 hinge, 1.5–2.5 fix, 2.5–3.5
            // spring, above 3.5 force. For example, y = 2.0 selects fix. A height exactly on a
            // boundary such as 1.5 matches no branch, so that frame changes nothing and cannot
            // fire.
            if (togglelever.transform.localPosition.y < 0.5f)
            {
                none.SetActive(true);
                hinge.SetActive(false);
                fix.SetActive(false);
                spring.SetActive(false);
                force.SetActive(false);
                // Each mode also sets buttonlever to its own fixed local rotation.
                buttonlever.transform.localEulerAngles = new Vector3(0, 0, 0); 
            }
            if (togglelever.transform.localPosition.y > 0.5f && togglelever.transform.localPosition.y < 1.5f)
            {
                none.SetActive(false);
                hinge.SetActive(true);
                fix.SetActive(false);
                spring.SetActive(false);
                force.SetActive(false);
                buttonlever.transform.localEulerAngles = new Vector3(20, 0, 0); 
                // Fires only on the first frame of a pull, as isFired stays true until the trigger
                // returns.
                if (trigger.transform.localEulerAngles.x > 10 && !isFired)
                {
                    RaycastHit hit;
                    // The bool result is not checked. On a miss the hit struct stays default, so
                    // hit.rigidbody is null and no pick is made, but the sound still plays and the
                    // latch is still set.
                    Physics.Raycast(muzzle.position, muzzle.forward, out hit, 1000, lm);
                    if (hit.rigidbody != null)
                    {
                        // First click stores the body. The second click below consumes it.
                        if (objA == null)
                        {
                            objA = hit.rigidbody.gameObject;
                        }
                        else if(objA != null)
                        {
                            objB = hit.rigidbody.gameObject;
                            // Picking the same body twice makes no joint, but both fields are
                            // still cleared. Clicking one object twice therefore cancels the
                            // selection.
                            if(objB != objA)
                            {
                                // The joint lives on the second-picked body and connects to the
                                // first. Only linear motion is locked and the angular axes keep
                                // their defaults, so the bodies stay pinned together and can still
                                // rotate relative to each other.
                                ConfigurableJoint joint = objB.AddComponent<ConfigurableJoint>();

                                joint.connectedBody = objA.GetComponent<Rigidbody>();
                                joint.xMotion = ConfigurableJointMotion.Locked;
                                joint.yMotion = ConfigurableJointMotion.Locked;
                                joint.zMotion = ConfigurableJointMotion.Locked;

                                // Each joint gets its own ToolGunLine on objB, so several joints
                                // on one body add several line components.
                                ToolGunLine line = objB.AddComponent<ToolGunLine>();
                                line.objA = objA;
                                line.objB = objB;
                                line.mat = mathinge;
                            }
                            // Both picks are reset whether or not a joint was made, ready for the
                            // next pair.
                            objA = null;
                            objB = null;
                        }
                    }
                    SM.PlayGenericSound(fire, this.transform.position);
                    

                    isFired = true;
                }
            }
            if (togglelever.transform.localPosition.y > 1.5f && togglelever.transform.localPosition.y < 2.5f)
            {
                none.SetActive(false);
                hinge.SetActive(false);
                fix.SetActive(true);
                spring.SetActive(false);
                force.SetActive(false);
                buttonlever.transform.localEulerAngles = new Vector3(0, 355, 345); 
                if (trigger.transform.localEulerAngles.x > 10 && !isFired)
                {
                    RaycastHit hit;
                    Physics.Raycast(muzzle.position, muzzle.forward, out hit, 1000, lm);
                    if (hit.rigidbody != null)
                    {
                        if (objA == null)
                        {
                            objA = hit.rigidbody.gameObject;
                        }
                        else if (objA != null)
                        {
                            objB = hit.rigidbody.gameObject;
                            if (objB != objA)
                            {
                                // A FixedJoint locks position and rotation of objB to objA.
                                FixedJoint joint = objB.AddComponent<FixedJoint>();

                                joint.connectedBody = objA.GetComponent<Rigidbody>();


                                ToolGunLine line = objB.AddComponent<ToolGunLine>();
                                line.objA = objA;
                                line.objB = objB;
                                line.mat = matfixed;
                            }
                            objA = null;
                            objB = null;
                        }
                    }
                    SM.PlayGenericSound(fire, this.transform.position);
                    

                    isFired = true;
                }
            }
            if (togglelever.transform.localPosition.y > 2.5f && togglelever.transform.localPosition.y < 3.5f)
            {
                none.SetActive(false);
                hinge.SetActive(false);
                fix.SetActive(false);
                spring.SetActive(true);
                force.SetActive(false);
                buttonlever.transform.localEulerAngles = new Vector3(340, 0, 0); 
                if (trigger.transform.localEulerAngles.x > 10 && !isFired)
                {
                    RaycastHit hit;
                    Physics.Raycast(muzzle.position, muzzle.forward, out hit, 1000, lm);
                    if (hit.rigidbody != null)
                    {
                        if (objA == null)
                        {
                            objA = hit.rigidbody.gameObject;
                        }
                        else if (objA != null)
                        {
                            objB = hit.rigidbody.gameObject;
                            if (objB != objA)
                            {
                                // Spring with stiffness 25 and damping 5, pulling objB's anchor
                                // toward objA's anchor.
                                SpringJoint joint = objB.AddComponent<SpringJoint>();

                                joint.connectedBody = objA.GetComponent<Rigidbody>();
                                joint.spring = 25f;
                                joint.damper = 5f;
                                joint.tolerance = 0.025f;
                                // Both anchors are at each body's local origin, so the spring
                                // pulls the two pivots together.
                                joint.anchor = new Vector3(0, 0, 0);
                                // Turned off before connectedAnchor is set so the value assigned
                                // next is kept rather than recomputed from the bodies' current
                                // poses.
                                joint.autoConfigureConnectedAnchor = false;
                                joint.connectedAnchor = new Vector3(0, 0, 0);

                                ToolGunLine line = objB.AddComponent<ToolGunLine>();
                                line.objA = objA;
                                line.objB = objB;
                                line.mat = matspring;
                            }
                            objA = null;
                            objB = null;
                        }
                    }
                    SM.PlayGenericSound(fire, this.transform.position);
                    

                    isFired = true;
                }
            }
            // Force mode holds no pick state. Each shot acts at once on whatever it hits.
            if (togglelever.transform.localPosition.y > 3.5f)
            {
                none.SetActive(false);
                hinge.SetActive(false);
                fix.SetActive(false);
                spring.SetActive(false);
                force.SetActive(true);
                buttonlever.transform.localEulerAngles = new Vector3(0, 5, 15);
                if (trigger.transform.localEulerAngles.x > 10 && !isFired)
                {
                    RaycastHit hit;
                    Physics.Raycast(muzzle.position, muzzle.forward, out hit, 1000, lm);
                    if (hit.rigidbody != null)
                    {
                        // The normal points out of the hit surface, so the negative pushes into
                        // it. VelocityChange ignores mass, so every body gains 20 m/s along that
                        // direction whatever it weighs.
                        hit.rigidbody.AddForce(hit.normal * -20, ForceMode.VelocityChange);
                    }
                    SM.PlayGenericSound(fire, this.transform.position);
                    

                    isFired = true;
                }
            }

            // Together with the next block, hand ends each frame equal to mainobj.m_hand. It is
            // cleared here when the object is not held and set again below while it is.
            if(mainobj.m_hand == null | hand == null|objA == null|objB == null)
            {
                hand = null;
            }
            if(mainobj.m_hand != null)
            {
                hand = mainobj.m_hand;
                if(hand != null)
                {
                    // Only the visual trigger moves here, 90 degrees while pressed. Firing reads
                    // the separate trigger object's angle.
                    if(hand.Input.TriggerPressed)
                                {
                                    triggergeo.transform.localEulerAngles = new Vector3(90, 0, 0);
                                }
                                else
                                {
                                    triggergeo.transform.localEulerAngles = new Vector3(0, 0, 0);
                                }
                            }
                        }

        }
    }
    /// <summary>
    /// Keeps a thin line between two linked objects, redrawn from their world positions every
    /// frame. It is added by ToolGun to the second body of a joint.
    /// </summary>
    public class ToolGunLine : MonoBehaviour
    {
        
        

        public Material mat;
        public GameObject objA;
        public GameObject objB;
        public LineRenderer LR;
        /// <summary>
        /// Guard so the LineRenderer is added only once per component.
        /// </summary>
        public bool rendered;

        private void Start()
        { }

        private void Update()
        {
            if (objA != null && objB != null)
            {
                if (!rendered)
                {
                    // The LineRenderer is added to objB once, guarded by rendered. Once a linked
                    // object is gone it is destroyed and LR cleared, and no new one is added.
                    LR = objB.AddComponent<LineRenderer>();
                    rendered = true;
                }
                if (LR != null)
                {
                    // Material and widths are set again every frame, so changes to mat take effect
                    // on the next frame.
                    LR.material = mat;
                    // Indices 0 and 1 are the LineRenderer's default two points.
                    LR.SetPosition(0, this.objA.transform.position);
                    LR.SetPosition(1, this.objB.transform.position);
                    LR.startWidth = 0.01f;
                    LR.endWidth = 0.01f;
                }
            }
            if(objA == null || objB == null)
            {
                if (LR != null) Destroy(LR);
                LR = null;
            }
        }
        

    }

    /// <summary>
    /// Missile launcher with two rails that take turns firing. It aims only while a radar it has
    /// touched reports an active mark, and waits for a shared cooldown before each launch.
    /// </summary>
    public class Launcher2k11 : MonoBehaviour
    {
        /// <summary>
        /// A side is ready once its reload has fallen below 1.
        /// </summary>
        public bool rdytolaunchL = false;
        public bool rdytolaunchR = false;
        /// <summary>
        /// Turn tokens. A left launch hands the turn to the right and a right launch hands it back,
        /// so the sides strictly alternate, left first.
        /// </summary>
        public bool fireL = false;
        public bool fireR = false;
        /// <summary>
        /// Set once the frame has pitched down within 5 degrees while tracking. Nothing in this
        /// class sets it back to false, so after the first aim it stays true.
        /// </summary>
        public bool fire = false;
        public GameObject pointing;
        public UnityEngine.AI.NavMeshAgent agent;
        public GameObject missileGeoL;
        public GameObject missileGeoR;
        public GameObject missileCurL;
        public GameObject missileCurR;
        public GameObject launchposL;
        public GameObject launchposR;
        public GameObject missileprefab;
        public GameObject lookatobj;
        public GameObject frameX;
        public GameObject frameY;
        /// <summary>
        /// Assigned from a trigger collider the launcher stays inside. Update treats a null value
        /// as having no target.
        /// </summary>
        public Radar1S91 radar;
        /// <summary>
        /// Shared cooldown. It counts down only while a mark is active, resets to 10 on each launch
        /// and whenever there is no target, and a launch needs it below 1, so launches are at least
        /// about 9 s of tracking apart.
        /// </summary>
        public float cd = 10;
        /// <summary>
        /// Per-side reload timers in seconds, set to 20 after a launch.
        /// </summary>
        public float reloadL = 20;
        public float reloadR = 20;
        public Vector3 xvel = Vector3.zero;
        /// <summary>
        /// SmoothDamp velocity state for the yaw frame. It must persist between frames.
        /// </summary>
        public Vector3 yvel = Vector3.zero;

        // 缓存 Transform
        private Transform _lookatobjT;
        private Transform _frameXT;
        private Transform _frameYT;
        private Transform _launchposLT;
        private Transform _launchposRT;

        /// <summary>
        /// Caches the transforms once. A reference left unassigned becomes null here, and Update
        /// uses the cache without checks.
        /// </summary>
        private void Awake()
        {
            _lookatobjT = lookatobj != null ? lookatobj.transform : null;
            _frameXT = frameX != null ? frameX.transform : null;
            _frameYT = frameY != null ? frameY.transform : null;
            _launchposLT = launchposL != null ? launchposL.transform : null;
            _launchposRT = launchposR != null ? launchposR.transform : null;
        }

        /// <summary>
        /// Only a collider whose object is named exactly "RadarTriggerTrue" and carries a Radar1S91
        /// is taken. The reference is never cleared here, so leaving the trigger keeps the same
        /// radar.
        /// </summary>
        public void OnTriggerStay(Collider other)
        {
            if (other.gameObject.name == "RadarTriggerTrue")
            {
                Radar1S91 r = other.gameObject.GetComponent<Radar1S91>();
                if (r != null) radar = r;
            }
        }

        /// <summary>
        /// Left starts with the turn and an empty reload, so its missile shows on the first frame.
        /// Right waits its full 20 s reload.
        /// </summary>
        private void Start()
        {
            fireL = true;
            fireR = false;
            missileGeoL.SetActive(false);
            missileGeoR.SetActive(false);
            reloadL = 0;
            reloadR = 20;
        }

        private void Update()
        {
            // Idle pose with no radar: cooldown held at 10, aim object turned back toward zero
            // local rotation, and frame pitch eased up toward 30 degrees.
            if (radar == null)
            {
                cd = 10;
                _lookatobjT.localEulerAngles = Vector3.RotateTowards(_lookatobjT.localEulerAngles, Vector3.zero, 360, 360);
                var angleX = _frameXT.localEulerAngles.x;
                // Lerp by 0.1 per frame covers a tenth of the remaining gap each frame, so the
                // rate depends on frame rate. For example, 0 becomes 3, then 5.7.
                _frameXT.localEulerAngles = new Vector3(Mathf.Lerp(angleX, 30, 0.1f), 0, 0);
            }
            else
            {
                if (radar.mark != null && radar.mark.activeInHierarchy)
                {
                    // Counts down only while the mark is live and is clamped at 0.
                    cd -= Time.deltaTime;
                    if (cd < 0) cd = 0;
                    // The aim object's forward is turned to the direction of the mark.
                    _lookatobjT.forward = Vector3.RotateTowards(_lookatobjT.forward, radar.mark.transform.position - _lookatobjT.position, 360, 360);
                    var angleX = _frameXT.localEulerAngles.x;
                    // Eases pitch toward 0 by a tenth per frame. Starting from 30 it first drops
                    // below 5 on the 18th frame (30 × 0.9^18 ≈ 4.5), which enables firing.
                    var newAngleX = Mathf.Lerp(angleX, 0, 0.1f);
                    _frameXT.localEulerAngles = new Vector3(newAngleX, 0, 0);
                    if (newAngleX < 5)
                        fire = true;
                }
                else
                {
                    // A mark that is missing or inactive resets to the same idle pose as having no
                    // radar.
                    cd = 10;
                    _lookatobjT.localEulerAngles = Vector3.RotateTowards(_lookatobjT.localEulerAngles, Vector3.zero, 360, 360);
                    var angleX = _frameXT.localEulerAngles.x;
                    _frameXT.localEulerAngles = new Vector3(Mathf.Lerp(angleX, 30, 0.1f), 0, 0);
                }
            }
            // The yaw frame follows the aim object's local yaw, whichever branch ran above.
            float targetYAngle = _lookatobjT.localEulerAngles.y;
            // The target yaw is shifted by whole turns to lie within 180° of the frame's yaw, so a
            // wrap past 0°/360° turns the short way round.
            targetYAngle += Mathf.Round((_frameYT.localEulerAngles.y - targetYAngle) / 360f) * 360f;
            // Smooth time of 2 s. For example, with the frame at 350 and the aim at 10, the target
            // becomes 370, so the frame turns 20 degrees forward through 360 instead of 340 back.
            _frameYT.localEulerAngles = Vector3.SmoothDamp(_frameYT.localEulerAngles, new Vector3(0, targetYAngle, 0), ref yvel, 2f);

            // ---- 左侧导弹发射逻辑 ----
            if (reloadL >= 0) reloadL -= Time.deltaTime;
            // Clamped so a side ends at 0 and then stays ready.
            if (reloadL < 0) reloadL = 0;

            // The visible missile reappears for the last second of reload, together with the ready
            // flag.
            if (reloadL < 1)
            {
                if (!missileGeoL.activeSelf)
                    missileGeoL.SetActive(true);
                rdytolaunchL = true;
            }
            // A launch needs a loaded side, its turn, the aim flag and an expired cooldown.
            if (rdytolaunchL && fireL && fire && cd < 1)
            {
                missileGeoL.SetActive(false);
                // The spawned instance is kept in missileCurL, but the launcher does not steer it.
                missileCurL = Instantiate(missileprefab, _launchposLT.position, _launchposLT.rotation);
                reloadL = 20;
                rdytolaunchL = false;
                fireL = false;
                // Resetting cd here holds the other side back about 9 more seconds even if it is
                // already loaded.
                cd = 10;
                fireR = true; // 左侧发射后允许右侧
            }

            // ---- 右侧导弹发射逻辑 ----
            if (reloadR >= 0) reloadR -= Time.deltaTime;
            if (reloadR < 0) reloadR = 0;

            if (reloadR < 1)
            {
                if (!missileGeoR.activeSelf)
                    missileGeoR.SetActive(true);
                rdytolaunchR = true;
            }
            if (rdytolaunchR && fireR && fire && cd < 1)
            {
                missileGeoR.SetActive(false);
                missileCurR = Instantiate(missileprefab, _launchposRT.position, _launchposRT.rotation);
                reloadR = 20;
                rdytolaunchR = false;
                fireR = false;
                cd = 10;
                fireL = true; // 右侧发射后允许左侧
            }
        }
    }

    /// <summary>
    /// Missile with three phases. While countdown is above 25, physics impulses push it out of the
    /// launcher. After that the rigidbody turns kinematic and the missile steers toward "2k11Mark",
    /// moving its transform itself. Once it stalls or loses a held lock it drops into a falling,
    /// unguided state. Explode ends every phase.
    /// </summary>
    public class Missile2k11 : MonoBehaviour
    {
        /// <summary>
        /// rocket receives the launch impulses and rb is switched to kinematic later. Awake makes
        /// rocket fall back to rb.
        /// </summary>
        public Rigidbody rocket;
        public GameObject roc;
        public Rigidbody rb;
        public GameObject explosion;
        public GameObject explode;

        public GameObject mark;
        public GameObject subrocket;
        public GameObject mainrocket;
        public GameObject targrot;
        public GameObject FX;

        public bool subtomain = false;
        /// <summary>
        /// Phase clock in seconds. Above 25 is the 5 s boost phase. At 0 the main rocket visual is
        /// hidden. Below −25 a guided missile detonates, giving at most 50 s of guided flight.
        /// </summary>
        public float countdown = 30;
        /// <summary>
        /// Scalar speed used by the kinematic phases. It is raised to minSpeed at handover.
        /// </summary>
        public float m_speed = 25f;
        public float maxrot = 2f;
        public float acc = 50f;
        public float m_rotspeed = 1f;
        public float a = 0.0001f;
        public float Xref = 0f;
        public float Yref = 0f;
        public float Zref = 0f;
        public bool acced = false;
        public bool lostTar = false;
        public bool comming = false;
        public float cd = 5f;

        [Header("导弹动力学参数")]
        public float maxG = 25f;                // 最大允许过载 (G)
        public float thrust = 80f;              // 主火箭推力 (m/s²)
        public float drag = 0.15f;              // 阻力系数
        public float minSpeed = 60f;            // 最低保持速度 (m/s)
        public float maxSpeed = 200f;           // 最大速度 (m/s)
        public float boostTime = 10f;           // 推力持续时间 (s)

        [Header("比例制导 (PN)")]
        public float pnGain = 1f;               // 制导增益 N'
        public float maxLeadTime = 5f;          // 提前量上限 (s)
        public float minClosingSpeed = 30f;     // 最小接近速度 (m/s)

        // --- 目标速度估算 ---
        public float targetVelSmoothing = 5f;     // 速度估算平滑系数 (越大跳变越快)
        public float targetVelJumpThreshold = 300f; // 目标速度突变阈值 (m/s), 超过则直接清零

        [Header("能量消耗 / 诱导阻力")]
        [Tooltip("诱导阻力系数。转弯时额外速度损失 ≈ k × (G - G₀)²")]
        public float inducedDragCoef = 0.1f;
        [Tooltip("开始消耗能量的过载阈值（G）。低于此值不额外消耗")]
        public float energyLossThresholdG = 3f;
        [Tooltip("是否启用诱导阻力")]
        public bool enableInducedDrag = true;
        [Tooltip("失速速度（m/s）。速度低于此值进入直飞状态")]
        public float stallSpeed = 30f;
        [Tooltip("当前实际过载（G），仅显示用")]
        public float currentG = 0f;

        [Header("丢失目标参数")]
        public float lostTimeout = 5f;              // 丢失目标后最长追踪时间 (s)
        public LayerMask lm;
        // --- 愚蠢导弹参数 ---
        public float dumbMaxLifetime = 60f;     // 愚蠢状态最大存活时间 (s)
        public bool dumbUseGravity = true;      // 直飞段是否受重力影响持续下坠
        public float dumbGravity = 9.81f;       // 直飞段重力加速度 (m/s²)
        public float dumbAlignRate = 20f;       // 直飞段姿态对齐速率 (°/s)

        private float markSearchTimer = 0f;       // Mark 搜索计时器
        /// <summary>
        /// Set once the missile has pointed within 75 degrees of the target. It is never cleared,
        /// and the lost-target timer runs only after it is set.
        /// </summary>
        public bool locked;
        /// <summary>
        /// Marks that the one-time switch from physics to kinematic flight has happened.
        /// </summary>
        private bool physicsDisabled = false;
        private float lostTimer = 0f;
        /// <summary>
        /// Seconds since that switch. Thrust applies only while it is below boostTime.
        /// </summary>
        private float guidanceTime = 0f;
        private float dumbTimer = 0f;             // 愚蠢状态计时器
        private bool isDumb = false;              // 是否处于直飞状态
        private float _dumbFallSpeed = 0f;        // 直飞阶段累积下落速度
        public Transform _tr;                     // 导弹主体 Transform（可被拆分的刚体替换）
        /// <summary>
        /// Previous target position for the finite-difference velocity estimate. It is valid only
        /// when _hasLastTargetPos is true.
        /// </summary>
        private Vector3 _lastTargetPos;
        private bool _hasLastTargetPos = false;
        private Vector3 _targetVel = Vector3.zero;

        /// <summary>
        /// Finds the rigidbody on this object or a child and moves the flight transform to it, so
        /// all later motion moves the rigidbody's object.
        /// </summary>
        private void Awake()
        {
            if (rb == null) rb = GetComponent<Rigidbody>();
            if (rb == null) rb = GetComponentInChildren<Rigidbody>();
            if (rocket == null && rb != null) rocket = rb;

            if (FX != null)
            {
                FX.transform.SetParent(null); // 让残影在世界坐标系保留，不跟随刚体运动
            }

            if (rb != null)
            {
                _tr = rb.transform;
            }
            else if (_tr == null)
            {
                _tr = transform;
            }
        }

        /// <summary>
        /// Shows the small launch rocket, finds the target by name once, and makes sure the body is
        /// dynamic so the boost impulses act on it.
        /// </summary>
        private void Start()
        {
            if (subrocket != null)
                subrocket.SetActive(true);
            if (mainrocket != null)
                mainrocket.SetActive(false);
            mark = GameObject.Find("2k11Mark");

            if (rb != null)
            {
                rb.isKinematic = false;
            }
        }

        private void Update()
        {
            // Boost phase: physics moves the missile and only the countdown and trail are updated.
            if (countdown > 25f)
            {
                // Impulses are added every frame from about 0.05 s to 2.5 s after launch, so the
                // total push scales with frame rate. At 90 fps that is roughly 220 forward
                // impulses of 1000 plus spin about the local Z axis.
                if (countdown < 29.95f && countdown > 27.5f && rocket != null)
                {
                    rocket.AddRelativeTorque(new Vector3(0, 0, 50), ForceMode.Impulse);
                    rocket.AddRelativeForce(new Vector3(0, 0, 1000), ForceMode.Impulse);
                }
                UpdateFX();
                countdown -= Time.deltaTime;
            }

            else
            {
                // One-time handover. Physics motion is stopped so the transform can be moved
                // directly without the body fighting it.
                if (!physicsDisabled)
                {
                    if (rb != null)
                    {
                        rb.isKinematic = true;
                        rb.velocity = Vector3.zero;
                        rb.angularVelocity = Vector3.zero;
                        rb.useGravity = false;
                        _tr = rb.transform;
                    }
                    physicsDisabled = true;
                    guidanceTime = 0f;
                    if (m_speed < minSpeed) m_speed = minSpeed;
                }

                // Swaps the launch-rocket visual for the main rocket.
                if (subrocket != null && subrocket.activeSelf) subrocket.SetActive(false);
                if (mainrocket != null && !mainrocket.activeSelf) mainrocket.SetActive(true);

                // ---------------------------------------------
                // 愚蠢导弹状态：直飞并受重力下坠
                // ---------------------------------------------
                if (isDumb)
                {
                    // isDumb is never cleared, so from here on each frame takes this branch.
                    // Countdown now only hides the visual, and the timeout lives in
                    // UpdateDumbState.
                    UpdateFX();
                    UpdateDumbState();
                    countdown -= Time.deltaTime;

                    if (countdown <= 0 && mainrocket != null && mainrocket.activeSelf)
                    {
                        mainrocket.SetActive(false);
                    }
                }
                // ---------------------------------------------
                // 正常制导状态（PN 比例制导 + 能量消耗）
                // ---------------------------------------------
                else
                {
                    guidanceTime += Time.deltaTime;

                    // --- 定时 Mark 搜索 + 锁定跟踪 ---
                    markSearchTimer -= Time.deltaTime;
                    // Searches again every 0.5 s, or at once if the mark is gone.
                    if (markSearchTimer <= 0f || mark == null)
                    {
                        GameObject found = GameObject.Find("2k11Mark");
                        // A different target restarts velocity estimation so the jump between
                        // targets is not read as target speed.
                        if (found != mark)
                        {
                            _hasLastTargetPos = false;
                            _targetVel = Vector3.zero;
                        }
                        mark = found;
                        markSearchTimer = 0.5f;
                    }

                    // Floor on dt so the divisions below (heading change per second, velocity
                    // estimate) never divide by zero.
                    float dt = Mathf.Max(Time.deltaTime, 0.00001f);
                    bool seesTarget = false;
                    // Saved before steering so the turn made this frame can be measured
                    // afterwards.
                    Vector3 forwardBeforeTurn = _tr.forward; // PN 转弯前的运动方向（用于 G 计算）

                    if (mark != null)
                    {
                        Vector3 targetPos = mark.transform.position;

                        // ---- PN 比例制导 ----
                        Vector3 targetDirFull = targetPos - _tr.position;
                        float distance = targetDirFull.magnitude;

                        // Within 0.1 m there is no usable direction, so guidance, locking and the
                        // proximity check are all skipped.
                        if (distance > 0.1f)
                        {
                            // 估算目标速度（帧间差值）
                            Vector3 targetVel = EstimateTargetVelocity(targetPos);

                            // 计算 LOS 方向和接近速度
                            Vector3 lineOfSight = targetDirFull / distance;

                            // 导弹相对于目标的相对速度
                            Vector3 missileVel = _tr.forward * m_speed;
                            Vector3 relativeVel = missileVel - targetVel;

                            // 接近速度（沿 LOS 方向）
                            float closingSpeed = Vector3.Dot(relativeVel, lineOfSight);
                            // Floor of 30 m/s keeps time-to-go finite and positive even when the
                            // missile is receding from the target.
                            if (closingSpeed < minClosingSpeed) closingSpeed = minClosingSpeed;

                            // 时间近似弹着时间：防止曲线计算中分母为0，使用距离/接近速度
                            float timeToGo = distance / closingSpeed;
                            if (timeToGo > maxLeadTime) timeToGo = maxLeadTime;

                            // 比例制导：瞄准预瞄点 = 目标位置 + 目标速度 * 时间近似弹着时间 * 制导增益N'
                            Vector3 predictedPos = targetPos + targetVel * (timeToGo * pnGain);
                            Vector3 predictedDir = predictedPos - _tr.position;
                            float predDist = predictedDir.magnitude;

                            if (predDist > 0.01f)
                            {
                                predictedDir /= predDist;

                                // 过载限制 (1G = 9.81 m/s²)
                                float maxAccel = maxG * 9.81f;
                                // Turn rate is limited by lateral acceleration: rate = a / v. With
                                // maxG 25 that is 245 m/s². At 60 m/s this gives about 4.1 rad/s,
                                // or about 234 degrees per second, and faster flight turns slower.
                                float maxTurnRateRad = maxAccel / Mathf.Max(m_speed, 1f); // rad/s
                                float maxTurnRateDeg = maxTurnRateRad * Mathf.Rad2Deg;

                                // Keeping the current up vector avoids rolling the missile while
                                // it turns.
                                Quaternion targetRot = Quaternion.LookRotation(predictedDir, _tr.up);
                                _tr.rotation = Quaternion.RotateTowards(
                                    _tr.rotation,
                                    targetRot,
                                    maxTurnRateDeg * dt
                                );
                            }

                            // 锁定判定：当前导弹方向与真实目标方向夹角 ≤ 75°
                            float realAngle = Vector3.Angle(_tr.forward, lineOfSight);
                            // Locks against the true line of sight, not the lead point.
                            if (realAngle <= 75f)
                            {
                                locked = true;
                                seesTarget = true;
                            }

                            // 击毁判定
                            if (distance < 2f)
                            {
                                // Proximity detonation within 2 m of the mark. The return skips
                                // the rest of the frame.
                                Explode();
                                return;
                            }
                        }
                    }

                    // ---------------- 能量消耗 ----------------
                    // 用转弯前后的飞行方向差计算等效过载
                    float headingChange = Vector3.Angle(forwardBeforeTurn, _tr.forward); // degrees
                    // For example, 2 degrees in a 1/90 s frame is about 3.1 rad/s, which at 100
                    // m/s is 314 m/s², or 32 G. Because the turn above is capped at maxTurnRateDeg
                    // × dt, this comes out at most about maxG while m_speed is at least 1.
                    float turnRateRad = headingChange * Mathf.Deg2Rad / dt;           // rad/s
                    float lateralAccel = turnRateRad * m_speed;                       // m/s² (横向过载)
                    currentG = lateralAccel / 9.81f;                                  // G

                    // 主推力（助推段）
                    float appliedThrust = (guidanceTime < boostTime) ? thrust : 0f;
                    // For example, with thrust 80 and drag 0.15 at 200 m/s, the net is +50 m/s²,
                    // so boost holds the maxSpeed clamp.
                    m_speed += appliedThrust * dt;

                    // 阻力只在高于最低保持速度时生效
                    if (m_speed > minSpeed)
                    {
                        // Drag stops below minSpeed, so after boost the speed decays toward 60 and
                        // stays there. With the default values, only induced drag can push speed
                        // under stallSpeed (30).
                        m_speed -= drag * m_speed * dt;
                    }

                    // 诱导阻力（高过载转弯消耗额外能量）
                    if (enableInducedDrag && currentG > energyLossThresholdG)
                    {
                        float excessG = currentG - energyLossThresholdG;
                        // For example, at 25 G with threshold 3 the loss is 0.1 × 22² = 48.4 m/s².
                        m_speed -= inducedDragCoef * excessG * excessG * dt;
                    }

                    m_speed = Mathf.Clamp(m_speed, 0f, maxSpeed);

                    // 速度低于失速速度 → 进入直飞
                    if (m_speed < stallSpeed)
                    {
                        // On the stall frame the missile does not move. It falls from the next
                        // frame on.
                        EnterDumbState();
                    }
                    else
                    {
                        // ---------------- 丢失目标检测 ----------------
                        if (seesTarget)
                        {
                            lostTimer = 0f;
                        }
                        else
                        {
                            // The timer only runs after a lock. A missile that never locks can
                            // only end by collision or the countdown limit.
                            if (locked)
                            {
                                lostTimer += dt;
                            }
                            if (lostTimer >= lostTimeout)
                            {
                                EnterDumbState();
                                return;
                            }
                        }

                        // ---------------- 前飞 ----------------
                        _tr.position += _tr.forward * m_speed * dt;

                        // ---------------- 碰撞检测 ----------------
                        float stepDist = m_speed * dt + 0.5f;
                        RaycastHit hit;
                        // With an empty layer mask, the default mask hits every layer except Ignore
                        // Raycast.
                        int mask = lm.value != 0 ? lm.value : Physics.DefaultRaycastLayers; // 避开 Ignore Raycast 层
                        if (Physics.Raycast(_tr.position, _tr.forward, out hit, stepDist, mask))
                        {
                            // Hits on the missile's own transform or children are ignored.
                            if (hit.transform != _tr && !hit.transform.IsChildOf(_tr))
                            {
                                Explode();
                                return;
                            }
                        }

                        UpdateFX();
                        countdown -= dt;

                        if (countdown <= 0 && mainrocket != null && mainrocket.activeSelf)
                        {
                            mainrocket.SetActive(false);
                        }

                        // Guided flight ends 25 s after the main rocket visual has been hidden.
                        if (countdown < -25)
                        {
                            Explode();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Estimates target velocity from the position change between frames, smoothed with a lerp.
        /// The first call after a reset only records the position and returns zero.
        /// </summary>
        private Vector3 EstimateTargetVelocity(Vector3 currentPos)
        {
            if (!_hasLastTargetPos)
            {
                _lastTargetPos = currentPos;
                _hasLastTargetPos = true;
                _targetVel = Vector3.zero;
                return Vector3.zero;
            }
            else if (Time.deltaTime < 0.00001f)
                return _targetVel; // dt ≈ 0 时保留上次估计值
            else
            {
                Vector3 rawVel = (currentPos - _lastTargetPos) / Time.deltaTime;

                // 异常值过滤：防止目标丢失 Mark / 传送 / SetActive 过渡导致的速度瞬跳
                if (rawVel.magnitude > targetVelJumpThreshold)
                {
                    _targetVel = Vector3.zero;
                }
                else
                {
                    // With smoothing 5 at 90 fps the blend factor is about 0.056, so the estimate
                    // closes about 5.6% of the gap to the raw value each frame.
                    _targetVel = Vector3.Lerp(_targetVel, rawVel,
                        Mathf.Clamp01(Time.deltaTime * targetVelSmoothing));
                }

                // Updated even after a rejected jump, so the next frame measures from the new
                // position.
                _lastTargetPos = currentPos;
                return _targetVel;
            }
        }

        /// <summary>
        /// Copies the missile's pose onto the separate trail object each frame it is called.
        /// </summary>
        private void UpdateFX()
        {
            if (FX == null) return;
            // FX 已从层级中脱离（世界坐标），跟随导弹位置和姿态
            if (FX.transform.parent != _tr)
            {
                FX.transform.position = _tr.position;
                FX.transform.eulerAngles = _tr.eulerAngles;
            }
        }

        /// <summary>
        /// Switches to the unguided state, which each later Update runs through UpdateDumbState.
        /// The fall speed restarts from zero.
        /// </summary>
        private void EnterDumbState()
        {
            isDumb = true;
            dumbTimer = 0f;
            lostTar = true;
            _dumbFallSpeed = 0f;

            // 关闭动力学
            if (rb != null)
            {
                rb.isKinematic = true;
                rb.velocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
                rb.useGravity = false;
            }
        }

        /// <summary>
        /// Unguided flight: forward speed decays with drag, with no minSpeed floor, while a
        /// separate downward speed grows by dumbGravity each second. For example, after 3 s the
        /// fall speed is about 29.4 m/s.
        /// </summary>
        private void UpdateDumbState()
        {
            // 直飞计时
            dumbTimer += Time.deltaTime;

            // 减速
            m_speed -= drag * m_speed * Time.deltaTime;
            if (m_speed < 0f) m_speed = 0f;

            // 重力累积下落速度
            if (dumbUseGravity)
            {
                _dumbFallSpeed += dumbGravity * Time.deltaTime;
            }

            // 前飞 + 重力下坠
            Vector3 forwardVel = _tr.forward * m_speed;
            Vector3 gravityVel = Vector3.down * _dumbFallSpeed;
            Vector3 combinedVel = forwardVel + gravityVel;

            // Unlike guided flight, the ray is cast along this frame's combined motion before
            // moving, with a 0.5 m margin.
            Vector3 motion = combinedVel * Time.deltaTime;
            float motionDist = motion.magnitude;
            if (motionDist > 0.001f)
            {
                Vector3 motionDir = motion / motionDist;
                RaycastHit hit;
                int mask = lm.value != 0 ? lm.value : Physics.DefaultRaycastLayers;
                if (Physics.Raycast(_tr.position, motionDir, out hit, motionDist + 0.5f, mask))
                {
                    if (hit.transform != _tr && !hit.transform.IsChildOf(_tr))
                    {
                        Explode();
                        return;
                    }
                }
            }
            _tr.position += motion;

            // 姿态逐渐对齐到下落方向
            if (combinedVel.sqrMagnitude > 0.01f)
            {
                // The nose turns toward the falling path at no more than 20 degrees per second, so
                // it lags behind the curve.
                Quaternion fallRot = Quaternion.LookRotation(combinedVel.normalized, Vector3.up);
                _tr.rotation = Quaternion.RotateTowards(
                    _tr.rotation,
                    fallRot,
                    dumbAlignRate * Time.deltaTime
                );
            }

            // 超时则爆炸
            if (dumbTimer > dumbMaxLifetime)
            {
                // Detonates after 60 s in the unguided state even without a hit.
                Explode();
            }
        }

        /// <summary>
        /// Spawns both effect prefabs at the flight transform, then removes the whole missile
        /// object. FX was detached in Awake, so it is not part of this hierarchy and is left in
        /// place.
        /// </summary>
        private void Explode()
        {
            if (explode != null) Instantiate(explode, _tr.position, _tr.rotation);
            if (explosion != null) Instantiate(explosion, _tr.position, _tr.rotation);
            Destroy(gameObject);
        }

        public void OnCollisionEnter(Collision collision)
        {
            // Runs on any collision the physics engine reports, with no check of what was hit.
            Explode();
        }

        // 让某个方向始终看向目标
        private void AxisLookAt(Transform tr_self, Vector3 lookPos, Vector3 directionAxis)
        {
            Quaternion q = tr_self.rotation;
            Vector3 targetDir = lookPos - tr_self.position;
            Vector3 dirAxis = tr_self.rotation * directionAxis;

            Vector3 axis = Vector3.Cross(dirAxis, targetDir).normalized;
            float theta = Vector3.Angle(dirAxis, targetDir);

            tr_self.rotation = Quaternion.AngleAxis(theta, axis) * q;

            Vector3 angle = tr_self.localEulerAngles;
            tr_self.localEulerAngles = new Vector3(angle.x, angle.y, angle.z);
        }
    }
}
