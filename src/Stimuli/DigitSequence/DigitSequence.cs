using System;
using System.Threading.Tasks;
using RALNOFEN.Parameters;

namespace Stimuli.DigitSequence
{
    public static class DigitSequenceLibrary
    {
        public static Task DownloadDigits() => ModuleLibrary.Download(ModuleType.Digits);

        public static bool GetDigitsAvailable() => ModuleLibrary.IsAvailable(ModuleType.Digits);
    }

    [PropertyChoiceTitle("Digit Sequence", "")]
    [IntFieldDisplay("Digits", "Digit Count", 3, 1, 20)]
    public class DigitSequenceStimulus : LeveledStimulus
    {
        [DisplayInputField("Digits")]
        public int Digits { get; set; }

        public override bool GetHasRequiredModules() => DigitSequenceLibrary.GetDigitsAvailable();

        public override float[] Render(bool target, Random random, out int channels)
        {
            channels = 1;
            return Synth.Train(Digits, 0.25, i => ModuleLibrary.ReadRandomWav(ModuleType.Digits, random, Level));
        }
    }
}
