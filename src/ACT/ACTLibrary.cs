/*
 * Reports whether the ACT module is available and starts its download, both by passing
 * ModuleType.ACT to ModuleLibrary.
 */
using System.Threading.Tasks;
using Stimuli;

namespace ACT
{
    public static class ACTLibrary
    {
        public static bool IsAvailable => ModuleLibrary.IsAvailable(ModuleType.ACT);

        public static Task Download() => ModuleLibrary.Download(ModuleType.ACT);
    }
}
