using System;
using System.Threading.Tasks;
using RALNOFEN.Parameters;

namespace Stimuli.DichoticSentences
{
    public static class DichoticSentencesLibrary
    {
        public static Task DownloadDichoticSentences()
        {
            return ModuleLibrary.Download(ModuleType.DichoticSentences);
        }

        public static bool GetDichoticSentencesAvailable()
        {
            return ModuleLibrary.IsAvailable(ModuleType.DichoticSentences);
        }
    }

    /// <summary>
    /// Two different sentences at once, one in each ear.
    /// </summary>
    [PropertyChoiceTitle("Dichotic Sentences", "")]
    public class DichoticSentencesStimulus : LeveledStimulus
    {
        public override bool GetHasRequiredModules()
        {
            return DichoticSentencesLibrary.GetDichoticSentencesAvailable();
        }

        public override float[] Render(bool target, Random random, out int channels)
        {
            channels = 2;
            return Synth.Stereo(
                ModuleLibrary.ReadRandomWav(ModuleType.DichoticSentences, random, Level),
                ModuleLibrary.ReadRandomWav(ModuleType.DichoticSentences, random, Level));
        }
    }
}
