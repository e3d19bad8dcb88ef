using System;
using System.IO;
using RALNOFEN.Parameters;
using UnityEngine;

namespace Stimuli.Custom
{
    /// <summary>
    /// Plays a WAV file as recorded; a relative path is taken from the data folder.
    /// </summary>
    [PropertyChoiceTitle("Custom Import", "")]
    [StringFieldDisplay("Path", "WAV File", "")]
    public class CustomImportStimulus : StimulusBase
    {
        [DisplayInputField("Path")]
        public string FilePath { get; set; }

        private string FullPath => Path.Combine(Application.persistentDataPath, FilePath);

        public override bool GetHasRequiredModules()
        {
            return File.Exists(FullPath);
        }

        public override float[] Render(bool target, System.Random random, out int channels)
        {
            return Synth.ReadWav(FullPath, out channels);
        }
    }
}
