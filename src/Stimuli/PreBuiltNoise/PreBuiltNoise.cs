using System.Threading.Tasks;
using RALNOFEN.Audio;
using UnityEngine;

namespace Stimuli.PreBuiltNoise
{
    /// <summary>
    /// Background noise that keeps playing across trials until stopped.
    /// </summary>
    public static class ContinuousClipPlayer
    {
        private static RALNOFENClipPlayer player;

        public static void Play(IBGCStream stream)
        {
            if (player == null)
            {
                player = new GameObject("ContinuousClipPlayer").AddComponent<RALNOFENClipPlayer>();
            }
            player.PlayStream(stream, true);
        }

        public static void Stop()
        {
            if (player != null)
            {
                player.Stop();
            }
        }

        public static void Clear()
        {
            if (player != null)
            {
                player.Clear();
            }
        }
    }

    /// <summary>
    /// The threshold-equalizing noise module.
    /// </summary>
    public static class PreBuiltNoiseLibrary
    {
        public static Task DownloadTEN()
        {
            return ModuleLibrary.Download(ModuleType.TENoise);
        }

        public static bool GetTENAvailable()
        {
            return ModuleLibrary.IsAvailable(ModuleType.TENoise);
        }
    }
}
