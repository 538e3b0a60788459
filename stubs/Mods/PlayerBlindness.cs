// Stand-in for the Toxic Gas Framework mod's PlayerBlindness, written for this project's scripts to build and run; not the mod's code.
namespace ToxicGasFramework
{
    /// <summary>
    /// Whether the player wears a working gas mask.
    /// </summary>
    public static class PlayerBlindness
    {
        public static bool _isAMaskEquipped;
    }
}
