/*
 * Renders click stimuli as mono float sample arrays. AddClick writes one rectangular pulse into an
 * existing buffer, and the sequential stimulus places such pulses at a fixed rate across a buffer
 * of the requested length.
 */
using System;
using RALNOFEN.Parameters;

namespace Stimuli.Clicks
{
    // One 100 us rectangular click at the start of a 50 ms interval; the level is peak-equivalent.
    [PropertyChoiceTitle("Single Click", "")]
    public class SingleClickStimulus : LeveledStimulus
    {
        public override float[] Render(bool target, string item, Random random, out int channels)
        {
            channels = 1;
            float[] samples = new float[Synth.Samples(0.05)];
            AddClick(samples, 0, Level);
            return samples;
        }

        internal static void AddClick(float[] samples, int start, double level)
        {
            float amplitude = (float)(Math.Sqrt(2.0) * Synth.Amplitude(level));
            // The pulse is clamped to the buffer, so a click starting near the end is cut short
            // and one starting past it writes nothing; samples are set, not added, so overlapping
            // clicks don't sum.
            for (int i = start; i < Math.Min(samples.Length, start + Synth.Samples(0.0001)); i++)
            {
                samples[i] = amplitude;
            }
        }
    }

    [PropertyChoiceTitle("Sequential Clicks", "")]
    [DoubleFieldDisplay("Rate", "Click Rate", 10.0, 0.1, 1000.0, "Hz")]
    public class SequentialClicksStimulus : TimedStimulus
    {
        [DisplayInputField("Rate")]
        public double Rate { get; set; }

        protected override float[] Render(bool target, Random random, double seconds)
        {
            float[] samples = new float[Synth.Samples(seconds)];
            // t advances by 1/Rate and is turned into a sample index each time, so rounding
            // doesn't build up; at 10 Hz over 0.5 s the clicks start at 0, 0.1, 0.2, 0.3 and 0.4
            // s. Rate must stay above zero, as its 0.1 Hz display minimum keeps it, or t never
            // advances.
            for (double t = 0.0; Synth.Samples(t) < samples.Length; t += 1.0 / Rate)
            {
                SingleClickStimulus.AddClick(samples, Synth.Samples(t), Level);
            }
            return samples;
        }
    }
}
