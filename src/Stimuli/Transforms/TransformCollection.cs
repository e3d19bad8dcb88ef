/*
 * Post-processing for mixed samples: Apply first rescales in place when RegulateLevel is set,
 * then, unless Ear is Both, copies one channel into a new stereo buffer with the other ear silent
 * and reports the new channel count back through its ref argument.
 */
using System.Collections.Generic;
using RALNOFEN.Parameters;

namespace Stimuli.Transforms
{
    public enum Ear
    {
        /// <summary>
        /// Both is 0, the value the Ear dropdown on TransformCollection uses as its default.
        /// </summary>
        Both = 0,
        Left,
        Right
    }

    // Applied to the mixed stimuli: optionally scale the mix to a level, and play it to one ear.
    [PropertyChoiceTitle("Transforms", "")]
    [BoolDisplay("RegulateLevel", "Regulate Level", false)]
    [DoubleFieldDisplay("Level", "Level", 65.0, 0.0, 100.0, "dB")]
    [EnumDropdownDisplay("Ear", "Ear", 0, "EarChoices")]
    public class TransformCollection : CommonPropertyGroup
    {
        [DisplayInputField("RegulateLevel")]
        public bool RegulateLevel { get; set; }

        [DisplayInputField("Level")]
        public double Level { get; set; }

        [DisplayInputField("Ear")]
        public Ear Ear { get; set; }

        public bool HasLevelRegulation() => RegulateLevel;

        public float[] Apply(float[] samples, ref int channels)
        {
            if (RegulateLevel)
            {
                // Scale's result is not kept, so the level change reaches the output only through
                // the samples array itself, which is also what gets returned when Ear is Both.
                Synth.Scale(samples, Level);
            }
            if (Ear == Ear.Both)
            {
                return samples;
            }

            int ear = Ear == Ear.Left ? 0 : 1;
            // Integer division counts whole frames, dropping a trailing partial one. A mono source
            // copies its only sample per frame; otherwise the chosen channel (0 left, 1 right) is
            // copied. Example: mono [a, b, c] to Right gives [0, a, 0, b, 0, c].
            float[] result = new float[2 * (samples.Length / channels)];
            for (int frame = 0; frame < result.Length / 2; frame++)
            {
                result[2 * frame + ear] = samples[frame * channels + (channels == 1 ? 0 : ear)];
            }
            channels = 2;
            return result;
        }

        public static List<ValueNamePair> EarChoices() => Synth.EnumChoices(typeof(Ear));
    }
}
