/*
 * Registers a particle system with a BottleSmash, taken from a parent if none is assigned, so that
 * Unify can copy that BottleSmash color into the particles' start color.
 */
using UnityEngine;

public class PS_Color : ColorBase
{
    public BottleSmash bottleSmash;

    private ParticleSystem ps;

    private void Start()
    {
        ps = GetComponent<ParticleSystem>();

        if (bottleSmash == null)
            bottleSmash = GetComponentInParent<BottleSmash>();

        RegisterWithController();
    }

    protected override void RegisterWithController()
    {
        bottleSmash.RegisterColorBase(this);
    }

    //○<summary>
    //○ This function will individually update each main color piece
    //○</summary>
    public override void Unify()
    {
        UpdateValues();
    }

    public void UpdateValues()
    {
        // main is a struct handle, and setting startColor on it writes through to the particle
        // system.
        var main = ps.main;
        main.startColor = new ParticleSystem.MinMaxGradient(bottleSmash.color);
    }
}
