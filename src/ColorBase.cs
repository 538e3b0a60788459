using UnityEngine;

/// <summary>
/// Base for pieces that register with a controller, which recolours them through Unify.
/// </summary>
public class ColorBase : MonoBehaviour
{
    protected virtual void RegisterWithController()
    {
    }

    //○<summary>
    //○ This function will individually update each main color piece
    //○</summary>
    public virtual void Unify()
    {
    }
}
