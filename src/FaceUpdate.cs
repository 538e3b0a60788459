/*
 * Sets the weight of animator layer 1 to full while the left mouse button is held, and otherwise
 * eases it back toward zero.
 */
using UnityEngine;

public class FaceUpdate : MonoBehaviour
{
    public AnimationClip[] animations;
    Animator anim;
    public float delayWeight;
    float current = 0;

    void Start()
    {
        anim = GetComponent<Animator>();
    }

    void Update()
    {
        if (Input.GetMouseButton(0))
        {
            current = 1;
        }
        else
        {
            // delayWeight is the fraction closed each frame, so how fast it fades depends on frame
            // rate.
            current = Mathf.Lerp(current, 0, delayWeight);
        }
        anim.SetLayerWeight(1, current);
    }
}
