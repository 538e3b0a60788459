/*
 * Returns a spinning plate rack to its starting state: the spinner is frozen, and each plate has
 * its damage and holes cleared, is moved back onto its anchor, and is pinned to the spinner again
 * if its joint is gone.
 */
using FistVR;
using PrineRen;
using UnityEngine;

namespace CustomTargets
{
    public class TexasStar : FVRPhysicalObject
    {
        [Header("Texas Star Config")]
        public TexasStarTarget[] Targets;

        public Transform Spinner;

        public TexasSpawn tss;

        public Vector3 _origSpinnerPos;

        private Quaternion _origSpinnerRot;

        public void ResetTarget()
        {
            if(Spinner != null)
            {
                Spinner.GetComponent<Rigidbody>().isKinematic = true;
            }
            for (int i = 0; i < Targets.Length; i++)
            {
                Targets[i].ResetTarget();
                // tss.tars[i] is the anchor for Targets[i], so tars needs at least as many entries
                // as Targets.
                Targets[i].gameObject.transform.position = tss.tars[i].position;
                Targets[i].gameObject.transform.eulerAngles = tss.tars[i].eulerAngles;

                // A destroyed joint compares equal to null in Unity, so a plate that was shot
                // loose gets a new FixedJoint here, which needs Spinner to be set.
                if (Targets[i]._fixedJoint == null)
                {
                    Targets[i]._fixedJoint = Targets[i].gameObject.AddComponent<FixedJoint>();
                    Targets[i]._fixedJoint.connectedBody = Spinner.gameObject.GetComponent<Rigidbody>();
                }
            }
        }
    }
}
