/*
 * Every timeout seconds, swaps the BS color between Color1 and Color2 and refills the LVA level to
 * 1.
 */
using UnityEngine;

public class ResetColors : MonoBehaviour
{
    public LiquidVolumeAnimator LVA;
    public float timeout = 5;
    private float tReset;

    public BottleSmash BS;
    public Color Color1;
    public Color Color2;

    private void Start()
    {
        // tReset keeps the starting interval, because timeout itself counts down and is refilled
        // from tReset.
        tReset = timeout;
    }

    private void Update()
    {
        timeout -= Time.deltaTime;

        if (timeout <= 0)
        {
            // Any color other than Color1 switches to Color1.
            if (BS.color == Color1) BS.color = Color2;
            else BS.color = Color1;
            LVA.level = 1;
            timeout = tReset;
        }
    }
}
