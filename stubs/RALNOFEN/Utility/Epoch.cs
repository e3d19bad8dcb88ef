// Stand-in for the helper library: the clock in milliseconds since 1970, on the engine's virtual time.
using System;

namespace RALNOFEN.Utility
{
    public static class Epoch
    {
        private static readonly double start = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        // Wall time at first use plus the virtual clock.
        public static double Time => start + UnityEngine.Time.time * 1000.0;
    }
}
