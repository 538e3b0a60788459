using UnityEngine;

public class PelvisSet : StateMachineBehaviour
{
	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Needs a MecFootPlacer on the animator's object; PelvisUnset turns this off again.
		animator.GetComponent<MecFootPlacer>().mAdjustPelvisVertically = true;
	}
}
