/*
 * Animator state behaviour for locomotion. Entering the state calls EnablePlant on both feet with
 * 2.0. Each update reads the "speed" parameter and, for every FootPlacementData, picks a window in
 * each cycle where the foot's ray reaches further (0.7 instead of -0.2). It also sets a transition
 * time that gets shorter as speed rises.
 */
using UnityEngine;

public class LocomotionUpdate : StateMachineBehaviour
{
	override public void OnStateEnter(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
	{
		animator.GetComponent<MecFootPlacer>().EnablePlant(AvatarIKGoal.LeftFoot, 2.0f);
		animator.GetComponent<MecFootPlacer>().EnablePlant(AvatarIKGoal.RightFoot, 2.0f);
	}

	override public void OnStateUpdate(Animator animator, AnimatorStateInfo animatorStateInfo, int layerIndex)
	{
		var cMovementSpeed = animator.GetFloat("speed");
		// Keeps only the fraction within the current loop, so 2.3 becomes 0.3.
		var cNormalizedTime = animatorStateInfo.normalizedTime - Mathf.Floor(animatorStateInfo.normalizedTime);
		// Length of the planting window as a fraction of the cycle: speed 0 gives 0.5 and speed 1
		// gives 0.25.
		var cPlantingTime = (0.5f - 0.25f * cMovementSpeed);

		var cDatas = animator.GetComponents<FootPlacementData>();

		FootPlacementData cData = null;
		for (byte i = 0; i < cDatas.Length; ++i)
		{
			switch (cDatas[i].mFootID)
			{
				case FootPlacementData.LimbID.LEFT_FOOT:
					cData = cDatas[i];
					// The left foot's window starts at half-cycle; at speed 1 it runs from 0.5 to
					// 0.75.
					if (cNormalizedTime > 0.5 &&
						cNormalizedTime < 0.5f + cPlantingTime)
					{
						cData.mExtraRayDistanceCheck = 0.7f;
					}
					else
					{
						cData.mExtraRayDistanceCheck = -0.2f;
					}
					break;
				case FootPlacementData.LimbID.RIGHT_FOOT:
					cData = cDatas[i];
					// The right foot's window starts at the beginning of the cycle, so at speed 0
					// it runs from 0 to 0.5, half a cycle ahead of the left foot.
					if (cNormalizedTime < cPlantingTime)
					{
						cData.mExtraRayDistanceCheck = 0.7f;
					}
					else
					{
						cData.mExtraRayDistanceCheck = -0.2f;
					}
					break;
				case FootPlacementData.LimbID.LEFT_HAND:
					cData = cDatas[i];
					break;
				case FootPlacementData.LimbID.RIGHT_HAND:
					cData = cDatas[i];
					break;
			}
			// Hands get only this value, not a ray change; speed 0 gives 0.15 and speed 1 gives
			// 0.05.
			cData.mTransitionTime = 0.15f - 0.1f * cMovementSpeed;
		}
	}
}
