/*
 * Drives a jointed rig whose rear and front hinges are pumped up with a lever and let down with a
 * trigger. Start spawns a handle and ties it to rig9 with a ball joint. Update keeps every body
 * non-kinematic, clamps curRot, writes it into the hinge springs and then changes it from the
 * controls. If the handle or its rigidbody is gone, the whole object is destroyed, and OnDestroy
 * removes every listed part.
 */
using UnityEngine;
using FistVR;
namespace PrineRen
{
    public class Trolly : MonoBehaviour
    {
        public Rigidbody rig1;
        public Rigidbody rig2;
        public Rigidbody rig3;
        public Rigidbody rig4;
        public Rigidbody rig5;
        public Rigidbody rig6;
        public Rigidbody rig7;
        public Rigidbody rig8;
        public Rigidbody rig9;
        private Rigidbody rig10;
        public Rigidbody parentdetect;
        public Rigidbody rig11;
        public Rigidbody rig12;
        public Rigidbody rig13;
        private ConfigurableJoint cfj;
        public Transform spawnpos;
        public FVRObject handlePrefab;
        private GameObject Handle;
        public float lastcurRot;
        public GameObject trigger;
        public GameObject lever;
        public float lastrot;
        public float thisrot;
        public HingeJoint jointR;
        public HingeJoint jointF;
        public float maxRot;
        public float minRot;
        public float curRot;
        public JointSpring jsR;
        public JointSpring jsF;
        public float frontMag;
        public bool isPushingDown = false;
        public float rotget;
        public bool isrotget = false;
        void Start()
        {
            Handle = Instantiate(handlePrefab.GetGameObject(), spawnpos);
            // Linear motion is locked and all rotation is free, so the handle swivels about its
            // anchor on rig9.
            cfj = Handle.AddComponent<ConfigurableJoint>();
            cfj.connectedBody = rig9;
            cfj.xMotion = ConfigurableJointMotion.Locked;
            cfj.yMotion = ConfigurableJointMotion.Locked;
            cfj.zMotion = ConfigurableJointMotion.Locked;
            cfj.angularXMotion = ConfigurableJointMotion.Free;
            cfj.angularYMotion = ConfigurableJointMotion.Free;
            cfj.angularZMotion = ConfigurableJointMotion.Free;
            rig10 = Handle.GetComponent<Rigidbody>();
        }

        void Update()
        {
            rig1.isKinematic = false;
            rig2.isKinematic = false;
            rig3.isKinematic = false;
            rig4.isKinematic = false;
            rig5.isKinematic = false;
            rig6.isKinematic = false;
            rig7.isKinematic = false;
            rig8.isKinematic = false;
            rig9.isKinematic = false;
            rig11.isKinematic = false;
            rig12.isKinematic = false;
            rig13.isKinematic = false;
            parentdetect.isKinematic = false;
            if (rig10 != null && Handle != null)
            {
                rig10.isKinematic = false;
            }
            if (rig10 == null || Handle == null)
            {
                Destroy(this.gameObject);
            }
            // Clamping happens before the springs use curRot, so the change made at the end of
            // this frame is clamped on the next.
            if (curRot > maxRot)
            {
                curRot = maxRot;
            }
            else if (curRot < minRot)
            {
                curRot = minRot;
            }
            {
                jsR.spring = 1000000;
                jsF.spring = 1000000;
                jsR.targetPosition = curRot;
                // The front target is scaled by frontMag. For example, curRot 30 with frontMag 2
                // gives the rear 30 degrees and the front 15.
                jsF.targetPosition = curRot / frontMag;
                jointR.spring = jsR;
                jointF.spring = jsF;
            }
            if (trigger.transform.localEulerAngles.x < 45f)
            {
                thisrot = lever.transform.localEulerAngles.x;
                // While the trigger is under 45 degrees, a frame in which the lever's x angle
                // rises by more than 0.5 degrees counts as a pump. Each pump frame raises curRot
                // at 25 degrees per second, about 0.42 per frame at 60 fps. lastrot updates only
                // in this branch.
                if (thisrot - lastrot > 0.5f)
                {
                    isPushingDown = true;
                }
                else if (thisrot - lastrot <= 0.5f)
                {
                    isPushingDown = false;
                }
                if (isPushingDown)
                {
                    curRot = curRot + 25 * Time.deltaTime;
                }
                lastrot = thisrot;
            }
            else if (trigger.transform.localEulerAngles.x > 45f)
            {
                // Holding the trigger past 45 degrees lowers curRot at 20 degrees per second.
                curRot = curRot - 20 * Time.deltaTime;
            }
        }
        void OnDestroy()
        {
            // The handle may already be gone, since losing it is what starts the teardown.
            if (rig10 != null)
            {
                Destroy(rig10.gameObject);
            }
            Destroy(parentdetect.gameObject);
            Destroy(rig9.gameObject);
            Destroy(rig8.gameObject);
            Destroy(rig7.gameObject);
            Destroy(rig6.gameObject);
            Destroy(rig5.gameObject);
            Destroy(rig4.gameObject);
            Destroy(rig3.gameObject);
            Destroy(rig2.gameObject);
            Destroy(rig1.gameObject);
            Destroy(rig11.gameObject);
            Destroy(rig12.gameObject);
            Destroy(rig13.gameObject);

        }
    }
}
