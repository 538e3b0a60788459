/*
 * Animator state behaviour for an idle state. On entry it calls DisablePlant on both feet of the
 * character's MecFootPlacer with 2.0. While the state runs, it sets the extra ray distance on the
 * first two FootPlacementData components: zero during the first quarter of the state and
 * mIdleRayCast after that.
 */
using UnityEngine;


public class IdleUpdate : StateMachineBehaviour
{
	private float mIdleRayCast = 0.5f;


	override public void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
	{
		animator.GetComponent<MecFootPlacer>().DisablePlant(AvatarIKGoal.LeftFoot, 2.0f);
		animator.GetComponent<MecFootPlacer>().DisablePlant(AvatarIKGoal.RightFoot, 2.0f);
	}

	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Getting Limb Data for a faster application of changes
		var cLimbIDLeft = animator.GetComponents<FootPlacementData>()[0];
		// Left and right are taken from component order, not from mFootID.
		var cLimbIDRight = animator.GetComponents<FootPlacementData>()[1];

		if (cLimbIDLeft != null)
		{
			// normalizedTime keeps counting up across loops, so once it passes 0.25 it stays past
			// it; a value of 1.1 still uses mIdleRayCast.
			if (stateInfo.normalizedTime > 0.25f)
			{
				cLimbIDLeft.mExtraRayDistanceCheck = mIdleRayCast;
			}
			else
			{
				cLimbIDLeft.mExtraRayDistanceCheck = 0.0f;
			}
		}

		if (cLimbIDRight != null)
		{
			if (stateInfo.normalizedTime > 0.25f)
			{
				cLimbIDRight.mExtraRayDistanceCheck = mIdleRayCast;
			}
			else
			{
				cLimbIDRight.mExtraRayDistanceCheck = 0.0f;
			}
		}
	}
}
