using UnityEngine;

/// <summary>
/// One limb's foot-placement settings: which limb it is, the extra length of its ground ray, and
/// the time its IK takes to move to a new plant.
/// </summary>
public class FootPlacementData : MonoBehaviour
{
    public enum LimbID
    {
        LEFT_FOOT,
        RIGHT_FOOT,
        LEFT_HAND,
        RIGHT_HAND
    }

    public LimbID mFootID = LimbID.LEFT_FOOT;
    public float mExtraRayDistanceCheck = 0.0f;
    public float mTransitionTime = 0.5f;
}
