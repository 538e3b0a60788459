/*
 * Builds a Texas Star rack the first time it is held: the spinner is spawned and hinged to a lock
 * body, then one plate per frame is spawned on the spinner's anchors and joined to it, filling the
 * rack's Targets. TexasSpawnH3MP instead enables the rack only once a spinner and at least five
 * plates are found under it.
 */
using FistVR;
using UnityEngine;

namespace PrineRen
{
    public class TexasSpawn : MonoBehaviour
    {
        //hook
        public FVRObject rotate;
        //targets
        public FVRObject tar;

        public CustomTargets.TexasStar TS;

        public TexasHook TSRT;

        public Transform rot;

        public Transform[] tars;

        public GameObject ROTATEOBJ;

        public GameObject[] TARGs;

        public Rigidbody lockrig;
        public Rigidbody rotrig;

        public int i = 0;

        public bool grabbed = false;

        // Start is called before the first frame update
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
            // m_hand is set while the object is held; grabbed ends the build after five plates, so
            // later grabs do nothing.
            if (TS.m_hand && !grabbed)
            {
                //spawn spinner first
                if (TS.gameObject.GetComponentInChildren<TexasHook>() == null)
                {
                    ROTATEOBJ = Instantiate(rotate.GetGameObject(), rot.transform.position, rot.transform.rotation);
                    ROTATEOBJ.transform.parent = rot.transform;
                    TSRT = ROTATEOBJ.GetComponent<TexasHook>();
                    ROTATEOBJ.GetComponent<HingeJoint>().connectedBody = lockrig;
                    rotrig = ROTATEOBJ.GetComponent<Rigidbody>();
                    TS.Spinner = ROTATEOBJ.transform;
                }
                //second spawn all targets inside
                if (i < 5)
                {
                    // Copies the hook's anchor into tars, where TexasStar.ResetTarget later reads
                    // plate poses; each array needs at least five entries.
                    tars[i] = TSRT.tars[i];
                    if (TARGs[i] == null)
                    {
                        TARGs[i] = Instantiate(tar.GetGameObject(), tars[i].position, tars[i].rotation);
                        TARGs[i].transform.parent = tars[i];
                        TARGs[i].GetComponent<FixedJoint>().connectedBody = rotrig;
                        TS.Targets[i] = TARGs[i].GetComponent<CustomTargets.TexasStarTarget>();
                    }
                    i++;
                }
                else if (i >= 5)
                {
                    grabbed = true;
                }
            }
        }
    }
    public class TexasSpawnH3MP : MonoBehaviour
    {
        public CustomTargets.TexasStar TS;
        void FixedUpdate()
        {
            CustomTargets.TexasStarTarget[] plates = gameObject.GetComponentsInChildren<CustomTargets.TexasStarTarget>();
            // Runs every physics step: with no hook the rack is disabled, and with fewer than five
            // plates the current state is kept.
            if (gameObject.GetComponentInChildren<TexasHook>() == null)
            {
                TS.enabled = false;
            }
            else if (gameObject.GetComponentInChildren<TexasHook>() != null && plates.Length >= 5)
            {
                TS.Targets = plates;
                TS.enabled = true;
            }
        }
    }
}
