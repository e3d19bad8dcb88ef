using System;
using RALNOFEN.Parameters;

namespace Stimuli.GapDetection
{
    /// <summary>
    /// White noise with a silent gap in its middle in the target only.
    /// </summary>
    [PropertyChoiceTitle("Gap Detection", "")]
    [DoubleFieldDisplay("Gap", "Gap Duration", 20.0, 0.0, 1000.0, "ms")]
    public class GapDetectionStimulus : TimedStimulus
    {
        [DisplayInputField("Gap")]
        public double Gap { get; set; }

        public override float[] Render(bool target, Random random, out int channels)
        {
            channels = 1;
            float[] samples = Synth.Shape(Synth.Noise(random, Seconds(target)), Level);
            if (target)
            {
                int gap = Math.Min(Synth.Samples(0.001 * Gap), samples.Length);
                Array.Clear(samples, (samples.Length - gap) / 2, gap);
            }
            return samples;
        }
    }
}
