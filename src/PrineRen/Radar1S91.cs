/*
 * Tracks air targets for a radar model and poses its moving parts. Objects with either of two
 * names that stay in its trigger while more than 150 units above the radar are collected into
 * currentAI, and CleanupList prunes that list every frame. Every 0.1 s, Update picks the rigidbody
 * nearest the player. It falls back to a scene-wide F18Steak search when nothing is tracked or the
 * last distance is over 1900 units, then folds, elevates and spins the radar, places mark on the
 * target and aims lookAtObj at it. Update reads only the transforms that Awake caches.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using FistVR;
namespace PrineRen
{ 
    public class Radar1S91: MonoBehaviour
    {
        public GameObject airtarg;
        public GameObject pointing;
        public NavMeshAgent agent;
        public GameObject rotbase;
        public GameObject rotbaseelev;
        public GameObject sradar;
        public RotateOverTime rot;
        public GameObject fradar;
        public GameObject radarfold;
        public GameObject fradarbase;
        private Vector3 velocity;
        public GameObject mark;
        /// <summary>
        /// Candidate targets, added once each by OnTriggerStay and removed by CleanupList.
        /// </summary>
        public List<Rigidbody> currentAI = new List<Rigidbody>();
        public Transform nearestAI;
        public GameObject lookAtObj;
        public Transform player;
        /// <summary>
        /// Last measured distance from the player to a target. It persists across frames and
        /// decides whether Update searches again.
        /// </summary>
        public float distanceNearest = 0f;
        public Vector3 fradarvel = Vector3.zero;
        public Vector3 sradarvel = Vector3.zero;
        public LayerMask lm;
        public Transform radarpos;
        public GameObject lookref;
        private Transform _tr;
        private Transform _pointing;
        private Transform _lookref;
        private Transform _fradar;
        private Transform _fradarbase;
        private Transform _rotbase;
        private Transform _radarfold;
        private Transform _rotbaseelev;
        private Transform _sradar;
        private Transform _mark;
        private Transform _lookAtObj;
        private Transform _player;
        private float _searchTimer = 0f;
        private const float SEARCH_INTERVAL = 0.2f;
        private float _nearestTimer = 0f;
        private const float NEAREST_INTERVAL = 0.1f; // O(n) 탐색 0.1초 간격
        private static readonly Vector3 ZERO_EULER = new Vector3(0, 0, 0);
        private static readonly Vector3 FOLD_UP = new Vector3(271, 0, 0);
        private static readonly Vector3 ELEV_UP = new Vector3(90, 0, 0);
        /// <summary>
        /// Caches each transform once; a missing GameObject leaves its cache null.
        /// </summary>
        private void Awake()
        {
            _tr = transform;
            _pointing = pointing != null ? pointing.transform : null;
            _lookref = lookref != null ? lookref.transform : null;
            _fradar = fradar != null ? fradar.transform : null;
            _fradarbase = fradarbase != null ? fradarbase.transform : null;
            _rotbase = rotbase != null ? rotbase.transform : null;
            _radarfold = radarfold != null ? radarfold.transform : null;
            _rotbaseelev = rotbaseelev != null ? rotbaseelev.transform : null;
            _sradar = sradar != null ? sradar.transform : null;
            _mark = mark != null ? mark.transform : null;
            _lookAtObj = lookAtObj != null ? lookAtObj.transform : null;
            _player = player;
            if (currentAI == null) currentAI = new List<Rigidbody>();
        }
        private void OnTriggerStay(Collider other)
        {
            string nm = other.gameObject.name;
            if (nm != "Sosig_Torso" && nm != "MIG29ATar") return;
            if (other.transform.position.y - _tr.position.y <= 150f) return;
            Rigidbody rb = other.attachedRigidbody;
            if (rb != null && !currentAI.Contains(rb))
            {
                currentAI.Add(rb);
            }
        }
        private void Start() { }
        private void Update()
        {
            Vector3 delta = (_pointing.position - _lookref.position).normalized;
            // Vector3.Angle is never negative, so the test passes whenever the radar's forward and
            // delta differ by more than 0.2 degrees. In that case lookref eases toward pointing at
            // a rate set by Time.deltaTime; otherwise the radar body takes delta directly, since a
            // Slerp with t of 1 returns its end value.
            float angle = Vector3.Angle(_tr.forward, delta) / 20f;

            if (angle > 0.01f || angle < -0.01f)
            {
                _lookref.forward = Vector3.Slerp(_lookref.forward, delta, Time.deltaTime).normalized;
            }
            else
            {
                _tr.forward = Vector3.Slerp(_tr.forward, delta, 1f).normalized;
            }

            // The look direction is split so that pitch goes to fradar and yaw to fradarbase.
            Vector3 localEuler = _lookref.localEulerAngles;
            _fradar.localEulerAngles = new Vector3(localEuler.x, 0f, 0f);
            _fradarbase.localEulerAngles = new Vector3(0f, localEuler.y, 0f);

            float baseHeight = _rotbase.localPosition.y;
            // Below 0.008 local height on rotbase the fold stays at zero; otherwise it is raised
            // to 271 degrees, which the later x > 45 checks read as unfolded.
            _radarfold.localEulerAngles = baseHeight < 0.008f ? ZERO_EULER : FOLD_UP;

            CleanupList();

            // nearestAI는 NEAREST_INTERVAL마다만 갱신
            _nearestTimer -= Time.deltaTime;
            if (_nearestTimer <= 0f)
            {
                _nearestTimer = NEAREST_INTERVAL;
                nearestAI = currentAI.Count > 0 ? GetNearestGameObject(_player, currentAI) : null;
            }

            // The fallback search runs when nothing is tracked or the last measured distance
            // passed 1900 units.
            if (currentAI.Count == 0 || nearestAI == null || distanceNearest > 1900f)
            {
                _searchTimer -= Time.deltaTime;
                if (_searchTimer <= 0f)
                {
                    _searchTimer = SEARCH_INTERVAL;
                    // FindObjectOfType scans the whole scene, so it is limited to one call per 0.2
                    // s. One more than 2000 units from the player is not taken, as it would be
                    // dropped again below.
                    F18Steak foundObj = FindObjectOfType<F18Steak>();
                    if (foundObj != null && (_player == null || Vector3.Distance(_player.position, foundObj.transform.position) <= 2000f))
                        airtarg = foundObj.gameObject;
                }

                if (airtarg != null)
                {
                    if (_radarfold.localEulerAngles.x > 45f && rot != null)
                        rot.enabled = true;

                    _rotbaseelev.localEulerAngles = ELEV_UP;

                    if (!mark.activeSelf) mark.SetActive(true);
                    _mark.position = airtarg.transform.position;
                    AxisLookAt(_lookAtObj, airtarg.transform.position, Vector3.forward);

                    if (_player != null)
                        distanceNearest = Vector3.Distance(_player.position, airtarg.transform.position);

                    // Beyond 2000 units the target is dropped, so a later frame takes the idle
                    // branch or searches again.
                    if (distanceNearest > 2000f)
                        airtarg = null;
                }
                else
                {
                    // Idle: hide and reset the marker, stop the spin, and ease sradar back to zero
                    // over about a second. The elevation drops once its yaw is within 2 degrees of
                    // zero on either side of the 360 wrap.
                    if (mark.activeSelf) mark.SetActive(false);
                    _mark.localPosition = ZERO_EULER;
                    _lookAtObj.localEulerAngles = ZERO_EULER;
                    if (rot != null) rot.enabled = false;

                    _sradar.localEulerAngles = Vector3.SmoothDamp(_sradar.localEulerAngles, ZERO_EULER, ref sradarvel, 1f);
                    float y = _sradar.localEulerAngles.y;
                    if (y < 2f || y > 358f)
                        _rotbaseelev.localEulerAngles = ZERO_EULER;
                }
            }

            // Runs after the fallback block, so a tracked rigidbody overrides the mark and aim set
            // for airtarg in the same frame.
            if (nearestAI != null)
            {
                if (_radarfold.localEulerAngles.x > 45f && rot != null)
                    rot.enabled = true;

                _rotbaseelev.localEulerAngles = ELEV_UP;

                if (!mark.activeSelf) mark.SetActive(true);
                _mark.position = nearestAI.position;
                AxisLookAt(_lookAtObj, nearestAI.position, Vector3.forward);

                if (_player != null)
                    distanceNearest = Vector3.Distance(_player.position, nearestAI.position);

                if (distanceNearest > 2000f)
                    airtarg = null;
            }

            // mark is turned to face lookAtObj every frame, whichever branch ran.
            AxisLookAt(_mark, _lookAtObj.position, Vector3.forward);
        }
        private void CleanupList()
        {
            // Walks backward so that RemoveAt does not skip the next entry. Entries are dropped
            // when destroyed, when farther than 3200 units from the radar (10240000 is 3200
            // squared), or when less than 10 units above it.
            int count = currentAI.Count;
            if (count == 0) return;

            Vector3 cur = _tr.position;
            for (int i = count - 1; i >= 0; i--)
            {
                Rigidbody rb = currentAI[i];
                if (rb == null)
                {
                    currentAI.RemoveAt(i);
                    continue;
                }
                Vector3 diff = rb.transform.position - cur;
                float dsqr = diff.x * diff.x + diff.y * diff.y + diff.z * diff.z;
                if (dsqr > 10240000f || diff.y < 10f)
                {
                    currentAI.RemoveAt(i);
                }
            }
        }
        private void AxisLookAt(Transform tr_self, Vector3 lookPos, Vector3 directionAxis)
        {
            Quaternion rot = tr_self.rotation;
            Vector3 toPos = lookPos - tr_self.position;
            Vector3 localAxis = rot * directionAxis;
            Vector3 c = Vector3.Cross(localAxis, toPos).normalized;
            float angle = Vector3.Angle(localAxis, toPos);
            tr_self.rotation = Quaternion.AngleAxis(angle, c) * rot;

            Vector3 le = tr_self.localEulerAngles;
            tr_self.localEulerAngles = new Vector3(le.x, le.y, 0f);
        }
        /// <summary>
        /// Compares squared distances to avoid square roots. A null player measures from the world
        /// origin, destroyed entries are skipped, and on a tie the earlier entry is kept. Returns
        /// null when no live entry exists.
        /// </summary>
        public Transform GetNearestGameObject(Transform player, List<Rigidbody> objects)
        {
            if (objects == null || objects.Count == 0) return null;
            Transform nearestObj = null;
            float nearestDistSqr = float.MaxValue;
            Vector3 pPos = player != null ? player.position : Vector3.zero;

            for (int i = 0; i < objects.Count; i++)
            {
                Rigidbody rb = objects[i];
                if (rb == null) continue;
                Vector3 d = rb.transform.position - pPos;
                float distSqr = d.x * d.x + d.y * d.y + d.z * d.z;
                if (distSqr < nearestDistSqr)
                {
                    nearestDistSqr = distSqr;
                    nearestObj = rb.transform;
                }
            }
            return nearestObj;
        }
    }
}
