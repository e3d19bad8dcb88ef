/*
 * Synthesises spectro-temporally modulated ripple sounds. The two concrete stimuli differ only in
 * how they turn the Depth setting into the modulation depth m, either as a linear factor or in
 * decibels.
 */
using System;
using RALNOFEN.Parameters;

namespace Stimuli.STM
{
    // Random-phase tones evenly spaced over 5 octaves from 250 Hz, each with the envelope
    // 1 + m sin(2 pi (rate t + density octave) + phase); the standard is unmodulated (m = 0).
    public abstract class RippleStimulus : TimedStimulus
    {
        [DisplayInputField("Rate")]
        public double Rate { get; set; }

        [DisplayInputField("Density")]
        public double Density { get; set; }

        [DisplayInputField("Depth")]
        public double Depth { get; set; }

        protected abstract double GetDepth(); // m of the target

        protected override float[] Render(bool target, Random random, double seconds)
        {
            // 160 tones over 5 octaves gives 32 per octave, running from 250 Hz up to about 7830
            // Hz at k = 159.
            const int components = 160;
            double depth = target ? GetDepth() : 0.0;
            float[] samples = new float[Synth.Samples(seconds)];
            // One ripple phase is shared by all components so the ripple stays coherent across
            // frequency, while each tone still gets its own carrier phase.
            double ripplePhase = 2.0 * Math.PI * random.NextDouble();
            for (int k = 0; k < components; k++)
            {
                double octave = 5.0 * k / components;
                double step = 2.0 * Math.PI * 250.0 * Math.Pow(2.0, octave) / Synth.SamplingRate;
                double phase = 2.0 * Math.PI * random.NextDouble();
                double rippleOffset = 2.0 * Math.PI * Density * octave + ripplePhase;
                for (int i = 0; i < samples.Length; i++)
                {
                    // With m at most 1 the envelope stays between 1 − m and 1 + m and never goes
                    // negative; a negative Rate reverses the direction in which the ripple drifts
                    // across frequency.
                    double envelope = 1.0 + depth * Math.Sin(2.0 * Math.PI * Rate * i / Synth.SamplingRate + rippleOffset);
                    samples[i] += (float)(envelope * Math.Sin(step * i + phase));
                }
            }
            // Shape normalises the summed RMS, so the target and the standard play at the same
            // Level whatever the depth.
            return Synth.Shape(samples, Level);
        }
    }

    [PropertyChoiceTitle("STM", "")]
    [DoubleFieldDisplay("Rate", "Temporal Rate", 4.0, -64.0, 64.0, "Hz")]
    [DoubleFieldDisplay("Density", "Spectral Density", 2.0, 0.0, 16.0, "cyc/oct")]
    [DoubleFieldDisplay("Depth", "Modulation Depth", 1.0, 0.0, 1.0, "")]
    public class STMStimulus : RippleStimulus
    {
        protected override double GetDepth() => Depth;
    }

    // The depth in dB (20 log m, 0 dB being full modulation).
    [PropertyChoiceTitle("STM (Depth in dB)", "")]
    [DoubleFieldDisplay("Rate", "Temporal Rate", 4.0, -64.0, 64.0, "Hz")]
    [DoubleFieldDisplay("Density", "Spectral Density", 2.0, 0.0, 16.0, "cyc/oct")]
    [DoubleFieldDisplay("Depth", "Modulation Depth", 0.0, -40.0, 0.0, "dB")]
    public class ChiSTMStimulus : RippleStimulus
    {
        /// <summary>
        /// 0 dB gives m = 1, −20 dB gives 0.1 and −40 dB gives 0.01.
        /// </summary>
        protected override double GetDepth() => Math.Pow(10.0, Depth / 20.0);
    }
}
