using UnityEngine;

/// <summary>
/// Mecanim foot placement. Planting of each foot is switched on or off with a blend speed; each
/// frame the plant weight moves toward it at that speed and is handed to the animator's IK.
/// </summary>
public class MecFootPlacer : MonoBehaviour
{
    public bool mAdjustPelvisVertically = false;

    private static readonly AvatarIKGoal[] Feet = { AvatarIKGoal.LeftFoot, AvatarIKGoal.RightFoot };

    private float[] mPlantTarget = { 1f, 1f };
    private float[] mBlendSpeed = { 1f, 1f };
    private float[] mPlantWeight = { 0f, 0f };
    private Animator mAnimator;

    public void EnablePlant(AvatarIKGoal limb, float blendSpeed)
    {
        mPlantTarget[(int)limb] = 1f;
        mBlendSpeed[(int)limb] = blendSpeed;
    }

    public void DisablePlant(AvatarIKGoal limb, float blendSpeed)
    {
        mPlantTarget[(int)limb] = 0f;
        mBlendSpeed[(int)limb] = blendSpeed;
    }

    private void Start()
    {
        mAnimator = GetComponent<Animator>();
    }

    private void Update()
    {
        foreach (AvatarIKGoal foot in Feet)
        {
            int i = (int)foot;
            float step = mBlendSpeed[i] * Time.deltaTime;
            float gap = mPlantTarget[i] - mPlantWeight[i];
            mPlantWeight[i] = Mathf.Abs(gap) <= step ? mPlantTarget[i] : mPlantWeight[i] + Mathf.Clamp(gap, -step, step);
            mAnimator.SetIKPositionWeight(foot, mPlantWeight[i]);
        }
    }
}
