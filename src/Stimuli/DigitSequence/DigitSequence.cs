/*
 * Wraps the digits module. The library class checks for the module and downloads it through
 * ModuleLibrary, and the stimulus joins per-digit recordings into one mono train at the stimulus
 * level.
 */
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

        public override bool SpeaksItem => true;

        // One <digit>.wav per digit of the item, or of Digits random digits.
        public override float[] Render(bool target, string item, Random random, out int channels)
        {
            // A given item is played as it is, so "472" plays 4.wav, 7.wav and 2.wav; Digits only
            // sets the count when no item is given.
            string digits = item ?? DigitSequenceEngine.NextDigits(Digits, random);
            channels = 1;
            return Synth.Train(digits.Length, 0.25, i => ModuleLibrary.ReadItem(ModuleType.Digits, digits[i].ToString(), Level));
        }
    }
}
