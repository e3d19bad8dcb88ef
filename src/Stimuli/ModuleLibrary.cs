/*
 * Manages module data on disk. A module counts as available when its folder holds at least one
 * file at any depth. Download copies the server's files and keeps their subfolders, and ReadItem
 * loads one recording, mixes it down to mono and scales it to a level. The stimulus library
 * classes call all three.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using RALNOFEN.Web;
using UnityEngine;

namespace Stimuli
{
    // Downloaded modules: the server's Modules/<ModuleType>/ folder is copied to <data>/Modules/<ModuleType>/.
    public static class ModuleLibrary
    {
        private static string GetPath(ModuleType module) => Path.Combine(Application.persistentDataPath, "Modules", module.ToString());

        public static bool IsAvailable(ModuleType module)
        {
            string folder = GetPath(module);
            // An existing folder with no files, or only empty subfolders, counts as unavailable.
            return Directory.Exists(folder) && Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories).Any();
        }

        // Throws when the server lacks the module.
        public static async Task Download(ModuleType module)
        {
            string source = Path.Combine(ServerFolder.Path, "Modules", module.ToString());
            string target = GetPath(module);
            // After Task.Yield the caller already holds a pending Task, so the copying runs in a
            // later continuation and a missing module fails that Task instead of throwing at the
            // call.
            await Task.Yield();
            if (!Directory.Exists(source))
            {
                throw new Exception($"Module {module} is missing on the server.");
            }
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string destination = Path.Combine(target, Path.GetRelativePath(source, file));
                Directory.CreateDirectory(Path.GetDirectoryName(destination));
                // Existing local files are overwritten; local files the server lacks stay in
                // place.
                File.Copy(file, destination, true);
            }
        }

        // The module's recording of the item (<item>.wav), as mono scaled to the level.
        public static float[] ReadItem(ModuleType module, string item, double level)
        {
            float[] samples = Synth.ReadWav(Path.Combine(GetPath(module), item + ".wav"), out int channels);
            // Averages each frame's channels: stereo samples L0, R0, L1, R1 become (L0+R0)/2 and
            // (L1+R1)/2.
            float[] mono = new float[samples.Length / channels];
            for (int i = 0; i < samples.Length; i++)
            {
                mono[i / channels] += samples[i] / channels;
            }
            return Synth.Scale(mono, level);
        }
    }
}
