using System.Threading.Tasks;
using Stimuli;

namespace ACT
{
    /// <summary>
    /// The ACT module, downloaded like the stimulus modules.
    /// </summary>
    public static class ACTLibrary
    {
        public static bool IsAvailable => ModuleLibrary.IsAvailable(ModuleType.ACT);

        public static Task Download()
        {
            return ModuleLibrary.Download(ModuleType.ACT);
        }
    }
}
