/*
 * Plays WAV files found by a path relative to the app's persistent data folder. The stimulus
 * counts as having its required modules only while that file exists. With no item it plays that
 * file; with an item it plays the item's file from the same folder.
 */
using System;
using System.IO;
using RALNOFEN.Parameters;
using UnityEngine;

namespace Stimuli.Custom
{
    [PropertyChoiceTitle("Custom Import", "")]
    [StringFieldDisplay("Path", "WAV File", "")]
    public class CustomImportStimulus : StimulusBase
    {
        [DisplayInputField("Path")]
        public string FilePath { get; set; }

        /// <summary>
        /// Path.Combine returns FilePath unchanged when it is rooted, so an absolute path is used
        /// as given.
        /// </summary>
        private string FullPath => Path.Combine(Application.persistentDataPath, FilePath);

        public override bool GetHasRequiredModules() => File.Exists(FullPath);

        public override bool SpeaksItem => true;

        // The item is the name of another WAV file beside this one.
        public override float[] Render(bool target, string item, System.Random random, out int channels) =>
            Synth.ReadWav(item == null ? FullPath : Path.Combine(Path.GetDirectoryName(FullPath), item + ".wav"), out channels);
    }
}
