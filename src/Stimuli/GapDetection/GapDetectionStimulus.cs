/*
 * Renders level-shaped noise; a target interval gets a stretch of silence in its middle.
 */
using System;
using RALNOFEN.Parameters;

namespace Stimuli.GapDetection
{
    [PropertyChoiceTitle("Gap Detection", "")]
    [DoubleFieldDisplay("Gap", "Gap Duration", 20.0, 0.0, 1000.0, "ms")]
    public class GapDetectionStimulus : TimedStimulus
    {
        [DisplayInputField("Gap")]
        public double Gap { get; set; }

        protected override float[] Render(bool target, Random random, double seconds)
        {
            float[] samples = Synth.Shape(Synth.Noise(random, seconds), Level);
            if (target)
            {
                // The gap is capped at the buffer length and starts at (length − gap) / 2, which
                // centres it; a gap longer than the noise silences all of it.
                int gap = Math.Min(Synth.Samples(0.001 * Gap), samples.Length);
                Array.Clear(samples, (samples.Length - gap) / 2, gap);
            }
            return samples;
        }
    }
}
