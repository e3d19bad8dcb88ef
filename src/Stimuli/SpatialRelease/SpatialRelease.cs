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

        public static float[] GetSentence(Talker talker, Random random, double level) =>
            ModuleLibrary.ReadRandomWav(GetModule(talker), random, level);

        private static ModuleType GetModule(Talker talker) => ModuleType.CoordinateResponse_0 + (int)talker;
    }

    // By default the talker's sentence with two other talkers as maskers at the level less the ratio:
    // one masker in each ear in the target, both in both ears (co-located) in the standard.
    public abstract class CRMStimulusBase : LeveledStimulus
    {
        [DisplayInputField("Talker")]
        public Talker Talker { get; set; }

        [DisplayInputField("TMR")]
        public double TargetToMaskerRatio { get; set; }

        public override bool GetHasRequiredModules() => Enum.GetValues<Talker>().All(SpatialReleaseLibrary.GetCRMTalkerAvailable);

        public static List<ValueNamePair> TalkerChoices() => Synth.EnumChoices(typeof(Talker));

        public override float[] Render(bool target, Random random, out int channels)
        {
            Talker[] maskers = Enum.GetValues<Talker>().Where(x => x != Talker).OrderBy(x => random.Next()).ToArray();
            float[] first = SpatialReleaseLibrary.GetSentence(maskers[0], random, Level - TargetToMaskerRatio);
            float[] second = SpatialReleaseLibrary.GetSentence(maskers[1], random, Level - TargetToMaskerRatio);
            List<(float[], int)> sounds = new List<(float[], int)> { (SpatialReleaseLibrary.GetSentence(Talker, random, Level), 1) };
            if (target)
            {
                sounds.Add((Synth.Stereo(first, new float[0]), 2));
                sounds.Add((Synth.Stereo(new float[0], second), 2));
            }
            else
            {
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
        public override float[] Render(bool target, Random random, out int channels)
        {
            channels = 1;
            return SpatialReleaseLibrary.GetSentence(Talker, random, Level);
        }
    }

    [PropertyChoiceTitle("CRM Babble", "")]
    [IntFieldDisplay("Talkers", "Talker Count", 4, 1, 8)]
    public class CRMBabble : CRMStimulusBase
    {
        [DisplayInputField("Talkers")]
        public int Talkers { get; set; }

        public override float[] Render(bool target, Random random, out int channels)
        {
            List<(float[], int)> sounds = Enum.GetValues<Talker>().OrderBy(x => random.Next()).Take(Talkers)
                .Select(x => (SpatialReleaseLibrary.GetSentence(x, random, Level), 1)).ToList();
            return Synth.Scale(Synth.Mix(sounds, out channels), Level);
        }
    }
}
