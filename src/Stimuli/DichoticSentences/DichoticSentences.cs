using System;
using System.Threading.Tasks;
using RALNOFEN.Parameters;

namespace Stimuli.DichoticSentences
{
    public static class DichoticSentencesLibrary
    {
        public static Task DownloadDichoticSentences() => ModuleLibrary.Download(ModuleType.DichoticSentences);

        public static bool GetDichoticSentencesAvailable() => ModuleLibrary.IsAvailable(ModuleType.DichoticSentences);
    }

    [PropertyChoiceTitle("Dichotic Sentences", "")]
    public class DichoticSentencesStimulus : LeveledStimulus
    {
        public override bool GetHasRequiredModules() => DichoticSentencesLibrary.GetDichoticSentencesAvailable();

        public override float[] Render(bool target, Random random, out int channels)
        {
            channels = 2;
            return Synth.Stereo(
                ModuleLibrary.ReadRandomWav(ModuleType.DichoticSentences, random, Level),
                ModuleLibrary.ReadRandomWav(ModuleType.DichoticSentences, random, Level));
        }
    }
}
