using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RALNOFEN.Parameters;

namespace Stimuli.SpatialRelease
{
    /// <summary>
    /// The eight talkers of the coordinate response corpus, one module each; stored as integers.
    /// </summary>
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
        public static Task DownloadCRMTalker(Talker talker)
        {
            return ModuleLibrary.Download(GetModule(talker));
        }

        public static bool GetCRMTalkerAvailable(Talker talker)
        {
            return ModuleLibrary.IsAvailable(GetModule(talker));
        }

        public static bool GetAllTalkersAvailable()
        {
            return Enum.GetValues<Talker>().All(GetCRMTalkerAvailable);
        }

        /// <summary>
        /// One sentence of the talker, drawn at random, at the level.
        /// </summary>
        public static float[] GetSentence(Talker talker, Random random, double level)
        {
            return ModuleLibrary.ReadRandomWav(GetModule(talker), random, level);
        }

        private static ModuleType GetModule(Talker talker)
        {
            return ModuleType.CoordinateResponse_0 + (int)talker;
        }
    }

    /// <summary>
    /// A coordinate response stimulus: it needs all eight talker modules. Talker and ratio are bound
    /// where a subclass displays them.
    /// </summary>
    public abstract class CRMStimulusBase : LeveledStimulus
    {
        [DisplayInputField("Talker")]
        public Talker Talker { get; set; }

        [DisplayInputField("TMR")]
        public double TargetToMaskerRatio { get; set; }

        public override bool GetHasRequiredModules()
        {
            return SpatialReleaseLibrary.GetAllTalkersAvailable();
        }

        public static List<ValueNamePair> TalkerChoices()
        {
            return Synth.EnumChoices(typeof(Talker));
        }

        /// <summary>
        /// The talker's sentence in both ears with two other talkers as maskers at the level less
        /// the target-to-masker ratio: one masker in each ear (spatially separated) in the target,
        /// both in both ears (co-located with the talker) in the standard.
        /// </summary>
        protected float[] RenderMasked(bool target, Random random, out int channels)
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
        public override float[] Render(bool target, Random random, out int channels)
        {
            return RenderMasked(target, random, out channels);
        }
    }

    /// <summary>
    /// The spatial release stimulus as the pipes task plays it.
    /// </summary>
    [PropertyChoiceTitle("Spatial Release Pipes", "")]
    [EnumDropdownDisplay("Talker", "Target Talker", 0, "TalkerChoices")]
    [DoubleFieldDisplay("TMR", "Target-to-Masker Ratio", 0.0, -40.0, 40.0, "dB")]
    public class SpatialReleasePipesStimulus : CRMStimulusBase
    {
        public override float[] Render(bool target, Random random, out int channels)
        {
            return RenderMasked(target, random, out channels);
        }
    }

    /// <summary>
    /// One sentence of the talker.
    /// </summary>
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

    /// <summary>
    /// Babble: sentences of several different talkers at once.
    /// </summary>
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
