using System;
using System.Globalization;
using System.Linq;
using RALNOFEN.Parameters;

namespace Stimuli.Synthesized
{
    /// <summary>
    /// A sum of equal-amplitude sines at the listed frequencies (comma-separated, in Hz).
    /// </summary>
    [PropertyChoiceTitle("Waveform Composition", "")]
    [StringFieldDisplay("Frequencies", "Frequencies (Hz)", "500, 1000, 2000")]
    public class WaveformCompositionStimulus : TimedStimulus
    {
        [DisplayInputField("Frequencies")]
        public string Frequencies { get; set; }

        public override float[] Render(bool target, Random random, out int channels)
        {
            channels = 1;
            double[] frequencies = Frequencies.Split(',', StringSplitOptions.RemoveEmptyEntries)
                .Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
            return Synth.Shape(Synth.Sines(frequencies, Seconds(target)), Level);
        }
    }

    /// <summary>
    /// Tones packed at every multiple of the fundamental up to the Nyquist frequency.
    /// </summary>
    [PropertyChoiceTitle("Nyquist Packed Tones", "")]
    [DoubleFieldDisplay("Fundamental", "Fundamental Frequency", 200.0, 20.0, 20000.0, "Hz")]
    public class NyquestPackedTonesStimulus : TimedStimulus
    {
        [DisplayInputField("Fundamental")]
        public double Fundamental { get; set; }

        public override float[] Render(bool target, Random random, out int channels)
        {
            channels = 1;
            int count = (int)(0.5 * Synth.SamplingRate / Fundamental);
            return Synth.Shape(Synth.Sines(Enumerable.Range(1, count).Select(k => k * Fundamental), Seconds(target)), Level);
        }
    }

    [PropertyChoiceTitle("White Noise", "")]
    public class WhiteNoiseStimulus : TimedStimulus
    {
        public override float[] Render(bool target, Random random, out int channels)
        {
            channels = 1;
            return Synth.Shape(Synth.Noise(random, Seconds(target)), Level);
        }
    }

    /// <summary>
    /// Pure-tone pulses, each as long as the duration and followed by as much silence.
    /// </summary>
    [PropertyChoiceTitle("Pulsed Pure Tone", "")]
    [DoubleFieldDisplay("Frequency", "Frequency", 1000.0, 20.0, 20000.0, "Hz")]
    [IntFieldDisplay("Pulses", "Pulse Count", 3, 1, 50)]
    public class PulsedPuretoneStimulus : TimedStimulus
    {
        [DisplayInputField("Frequency")]
        public double Frequency { get; set; }

        [DisplayInputField("Pulses")]
        public int Pulses { get; set; }

        public override float[] Render(bool target, Random random, out int channels)
        {
            channels = 1;
            double seconds = Seconds(target);
            return Synth.Train(Pulses, seconds, i => Synth.Shape(Synth.Sines(new[] { Frequency }, seconds), Level));
        }
    }
}
