using System.Threading.Tasks;

namespace Stimuli.PreBuiltNoise
{
    // Background noise across trials: nothing starts it here, so there is nothing to stop.
    public static class ContinuousClipPlayer
    {
        public static void Stop()
        {
        }

        public static void Clear()
        {
        }
    }

    public static class PreBuiltNoiseLibrary
    {
        public static Task DownloadTEN() => ModuleLibrary.Download(ModuleType.TENoise);

        public static bool GetTENAvailable() => ModuleLibrary.IsAvailable(ModuleType.TENoise);
    }
}
