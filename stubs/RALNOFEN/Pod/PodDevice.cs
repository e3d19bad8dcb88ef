// Stand-in for the pod device: it answers from the setting APP_POD ("connected" by default; any other value is the failure it reports).
using System;

namespace RALNOFEN.Pod
{
    public static class PodDevice
    {
        public static string Status => Environment.GetEnvironmentVariable("APP_POD") ?? "connected";

        public static bool Connect() => Status == "connected";
    }
}
