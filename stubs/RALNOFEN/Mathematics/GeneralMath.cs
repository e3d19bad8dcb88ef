// Stand-in for the helper library: small math helpers.
namespace RALNOFEN.Mathematics
{
    public static class GeneralMath
    {
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    }
}
