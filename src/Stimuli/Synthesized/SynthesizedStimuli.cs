/*
 * Four synthesized stimuli, each overriding Render to build samples from the Synth helpers for the
 * given seconds and shaping them to Level; only white noise draws on the supplied Random.
 */
using System;
using System.Globalization;
using System.Linq;
using RALNOFEN.Parameters;

namespace Stimuli.Synthesized
{
    [PropertyChoiceTitle("Waveform Composition", "")]
    [StringFieldDisplay("Frequencies", "Frequencies (Hz)", "500, 1000, 2000")]
    public class WaveformCompositionStimulus : TimedStimulus
    {
        [DisplayInputField("Frequencies")]
        public string Frequencies { get; set; }

        /// <summary>
        /// Frequencies is split on commas with empty parts dropped and each part parsed in the
        /// invariant culture, so "500,,1000," gives 500 and 1000 Hz and the decimal mark is always
        /// a point; a part that is not a number makes double.Parse throw FormatException.
        /// </summary>
        protected override float[] Render(bool target, Random random, double seconds) =>
            Synth.Shape(Synth.Sines(Frequencies.Split(',', StringSplitOptions.RemoveEmptyEntries)
                .Select(x => double.Parse(x, CultureInfo.InvariantCulture)), seconds), Level);
    }

    [PropertyChoiceTitle("Nyquist Packed Tones", "")]
    [DoubleFieldDisplay("Fundamental", "Fundamental Frequency", 200.0, 20.0, 20000.0, "Hz")]
    public class NyquestPackedTonesStimulus : TimedStimulus
    {
        [DisplayInputField("Fundamental")]
        public double Fundamental { get; set; }

        /// <summary>
        /// Every harmonic of Fundamental up to half the sampling rate, the count being the
        /// truncated ratio: at 44100 Hz with 200 Hz, 0.5 * 44100 / 200 = 110.25 gives harmonics 1
        /// to 110, the top one at 22000 Hz.
        /// </summary>
        protected override float[] Render(bool target, Random random, double seconds) =>
            Synth.Shape(Synth.Sines(Enumerable.Range(1, (int)(0.5 * Synth.SamplingRate / Fundamental)).Select(k => k * Fundamental), seconds), Level);
    }

    [PropertyChoiceTitle("White Noise", "")]
    public class WhiteNoiseStimulus : TimedStimulus
    {
        protected override float[] Render(bool target, Random random, double seconds) =>
            Synth.Shape(Synth.Noise(random, seconds), Level);
    }

    [PropertyChoiceTitle("Pulsed Pure Tone", "")]
    [DoubleFieldDisplay("Frequency", "Frequency", 1000.0, 20.0, 20000.0, "Hz")]
    [IntFieldDisplay("Pulses", "Pulse Count", 3, 1, 50)]
    public class PulsedPuretoneStimulus : TimedStimulus
    {
        [DisplayInputField("Frequency")]
        public double Frequency { get; set; }

        [DisplayInputField("Pulses")]
        public int Pulses { get; set; }

        /// <summary>
        /// The pulse generator ignores its index i, so each pulse is the same tone rendered for the
        /// full seconds.
        /// </summary>
        protected override float[] Render(bool target, Random random, double seconds) =>
            Synth.Train(Pulses, seconds, i => Synth.Shape(Synth.Sines(new[] { Frequency }, seconds), Level));
    }
}
