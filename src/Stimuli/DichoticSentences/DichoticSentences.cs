/*
 * Wraps the dichotic sentences module. The library class checks for the module and downloads it
 * through ModuleLibrary, and the stimulus renders a two-channel signal from two of the module's
 * recordings, each read at the stimulus level. Missing module files make GetHasRequiredModules
 * false.
 */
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

        public override bool SpeaksItem => true;

        // The two sentences of the item ("Sentence<n>+Sentence<m>"), one in each ear.
        public override float[] Render(bool target, string item, Random random, out int channels)
        {
            // With no item, the task engine's NextPair draws a pair from the given generator. The
            // item must contain a '+' so each ear gets a part; any parts after the second are
            // ignored.
            string[] sentences = (item ?? DichoticSentencesTaskEngine.NextPair(random)).Split('+');
            channels = 2;
            return Synth.Stereo(
                ModuleLibrary.ReadItem(ModuleType.DichoticSentences, sentences[0], Level),
                ModuleLibrary.ReadItem(ModuleType.DichoticSentences, sentences[1], Level));
        }
    }
}
