/// <summary>
/// Shape choices, box or sphere, with fixed numeric values.
/// </summary>
public enum VolumeShape
{
    BOX = 0,
    SPHERE = 1,
}
