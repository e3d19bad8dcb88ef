/*
 * Reads coordinate response sentences from per-talker downloadable modules and builds stimuli from
 * them. A shared base mixes a target talker with two maskers, either separated across the ears or
 * co-located. Some subclasses reuse that base under other titles, while others replace the
 * rendering with a single sentence or a babble of random talkers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RALNOFEN.Parameters;

namespace Stimuli.SpatialRelease
{
    // The eight talkers of the coordinate response corpus, one module each; stored as integers.
    public enum Talker
    {
        /// <summary>
        /// GetModule adds this integer to CoordinateResponse_0, so the order of these values must
        /// match the order of the module types.
        /// </summary>
        Male0 = 0,
        Male1,
        Male2,
        Male3,
        Female0,
        Female1,
        Female2,
        Female3
    }

    public static class SpatialReleaseLibrary
    {
        public static Task DownloadCRMTalker(Talker talker) => ModuleLibrary.Download(GetModule(talker));

        public static bool GetCRMTalkerAvailable(Talker talker) => ModuleLibrary.IsAvailable(GetModule(talker));

        // The talker's sentence with the call sign (<Colour><Number>.wav).
        public static float[] GetSentence(Talker talker, string callSign, double level) =>
            ModuleLibrary.ReadItem(GetModule(talker), callSign, level);

        /// <summary>
        /// Draws uniformly among the SpatialReleaseEngine.CallSigns that differ from except, so
        /// there must be at least one such call sign.
        /// </summary>
        public static string GetCallSign(Random random, string except = null)
        {
            string[] callSigns = SpatialReleaseEngine.CallSigns.Where(x => x != except).ToArray();
            return callSigns[random.Next(callSigns.Length)];
        }

        private static ModuleType GetModule(Talker talker) => ModuleType.CoordinateResponse_0 + (int)talker;
    }

    // By default the talker's sentence with the item's call sign, and two other talkers with other call
    // signs as maskers at the level less the ratio: one masker in each ear in the target, both in both
    // ears (co-located) in the standard.
    public abstract class CRMStimulusBase : LeveledStimulus
    {
        [DisplayInputField("Talker")]
        public Talker Talker { get; set; }

        [DisplayInputField("TMR")]
        public double TargetToMaskerRatio { get; set; }

        /// <summary>
        /// All eight talkers must be present, not only the chosen one, because maskers and babble
        /// can come from any talker.
        /// </summary>
        public override bool GetHasRequiredModules() => Enum.GetValues<Talker>().All(SpatialReleaseLibrary.GetCRMTalkerAvailable);

        public static List<ValueNamePair> TalkerChoices() => Synth.EnumChoices(typeof(Talker));

        public override bool SpeaksItem => true;

        public override float[] Render(bool target, string item, Random random, out int channels)
        {
            item ??= SpatialReleaseLibrary.GetCallSign(random);
            // The seven other talkers are shuffled by random sort keys, and only the first two
            // serve as maskers.
            Talker[] maskers = Enum.GetValues<Talker>().Where(x => x != Talker).OrderBy(x => random.Next()).ToArray();
            // Each masker avoids the item's call sign, but the two maskers may share one; with
            // Level 65 and TMR 5 they play at 60 dB.
            float[] first = SpatialReleaseLibrary.GetSentence(maskers[0], SpatialReleaseLibrary.GetCallSign(random, item), Level - TargetToMaskerRatio);
            float[] second = SpatialReleaseLibrary.GetSentence(maskers[1], SpatialReleaseLibrary.GetCallSign(random, item), Level - TargetToMaskerRatio);
            List<(float[], int)> sounds = new List<(float[], int)> { (SpatialReleaseLibrary.GetSentence(Talker, item, Level), 1) };
            if (target)
            {
                // Stereo with one empty side puts the first masker only in the left ear and the
                // second only in the right; Mix then spreads the mono target to both ears, giving
                // a stereo clip.
                sounds.Add((Synth.Stereo(first, new float[0]), 2));
                sounds.Add((Synth.Stereo(new float[0], second), 2));
            }
            else
            {
                // Kept mono, both maskers reach every channel along with the target, so the
                // standard clip is mono.
                sounds.Add((first, 1));
                sounds.Add((second, 1));
            }
            return Synth.Mix(sounds, out channels);
        }
    }

    [PropertyChoiceTitle("Spatial Release", "")]
    [EnumDropdownDisplay("Talker", "Target Talker", 0, "TalkerChoices")]
    [DoubleFieldDisplay("TMR", "Target-to-Masker Ratio", 0.0, -40.0, 40.0, "dB")]
    public class SpatialReleaseStimulus : CRMStimulusBase
    {
    }

    [PropertyChoiceTitle("Spatial Release Pipes", "")]
    [EnumDropdownDisplay("Talker", "Target Talker", 0, "TalkerChoices")]
    [DoubleFieldDisplay("TMR", "Target-to-Masker Ratio", 0.0, -40.0, 40.0, "dB")]
    public class SpatialReleasePipesStimulus : CRMStimulusBase
    {
    }

    [PropertyChoiceTitle("CRM Sentence", "")]
    [EnumDropdownDisplay("Talker", "Talker", 0, "TalkerChoices")]
    public class CRMSentenceStimulus : CRMStimulusBase
    {
        /// <summary>
        /// Ignores target and TargetToMaskerRatio and returns one mono sentence at Level.
        /// </summary>
        public override float[] Render(bool target, string item, Random random, out int channels)
        {
            channels = 1;
            return SpatialReleaseLibrary.GetSentence(Talker, item ?? SpatialReleaseLibrary.GetCallSign(random), Level);
        }
    }

    [PropertyChoiceTitle("CRM Babble", "")]
    [IntFieldDisplay("Talkers", "Talker Count", 4, 1, 8)]
    public class CRMBabble : CRMStimulusBase
    {
        [DisplayInputField("Talkers")]
        public int Talkers { get; set; }

        /// <summary>
        /// Each talker speaks its own random call sign, so no single item is spoken and the item
        /// argument is ignored.
        /// </summary>
        public override bool SpeaksItem => false;

        public override float[] Render(bool target, string item, Random random, out int channels)
        {
            // Take picks Talkers distinct talkers, which is at most the eight available.
            List<(float[], int)> sounds = Enum.GetValues<Talker>().OrderBy(x => random.Next()).Take(Talkers)
                .Select(x => (SpatialReleaseLibrary.GetSentence(x, SpatialReleaseLibrary.GetCallSign(random), Level), 1)).ToList();
            // After the sentences are read at Level, the summed mix is rescaled so the babble as a
            // whole plays at Level whatever the talker count.
            return Synth.Scale(Synth.Mix(sounds, out channels), Level);
        }
    }
}
