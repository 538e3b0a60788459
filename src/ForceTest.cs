/*
 * Pushes the sibling LiquidVolumeAnimator once with force whenever AddForce is ticked, then clears
 * the flag so the push is not repeated every frame.
 */
using UnityEngine;

public class ForceTest : MonoBehaviour
{
    public bool AddForce;
    public Vector3 force;
    private LiquidVolumeAnimator lva;

    private void Start()
    {
        lva = GetComponent<LiquidVolumeAnimator>();
    }

    private void Update()
    {
        if (AddForce)
        {
            lva.AddForce(force);
            AddForce = false;
        }
    }
}
