using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The bottle's colour controller. Colour pieces register with it and are recoloured through Unify
/// whenever color changes. GetRandomRotation gives the direction the bottle turns toward; it holds
/// one direction for a few seconds, so callers that read it several times a frame agree.
/// </summary>
public class BottleSmash : MonoBehaviour
{
    public Color color;

    private const float RotationPeriod = 3f;

    private List<ColorBase> colorBases = new List<ColorBase>();
    private Color unifiedColor;
    private Vector3 randomRotation;
    private float nextRotation;

    public void RegisterColorBase(ColorBase cb)
    {
        if (!colorBases.Contains(cb))
            colorBases.Add(cb);
    }

    private void Update()
    {
        if (color == unifiedColor)
            return;
        unifiedColor = color;
        foreach (ColorBase cb in colorBases)
            if (cb != null)
                cb.Unify();
    }

    public Vector3 GetRandomRotation()
    {
        if (Time.time >= nextRotation)
        {
            randomRotation = Random.onUnitSphere;
            nextRotation = Time.time + RotationPeriod;
        }
        return randomRotation;
    }
}
