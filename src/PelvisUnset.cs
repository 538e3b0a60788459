using UnityEngine;

public class PelvisUnset : StateMachineBehaviour
{
	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Needs a MecFootPlacer on the animator's object; PelvisSet turns this on.
		animator.GetComponent<MecFootPlacer>().mAdjustPelvisVertically = false;
	}
}
