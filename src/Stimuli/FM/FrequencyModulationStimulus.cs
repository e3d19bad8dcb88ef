/*
 * Renders a tone whose frequency swings sinusoidally around the carrier for target intervals and
 * stays on the carrier otherwise, shaped to the stimulus level.
 */
using System;
using RALNOFEN.Parameters;

namespace Stimuli.FM
{
    [PropertyChoiceTitle("Frequency Modulation", "")]
    [DoubleFieldDisplay("Frequency", "Carrier Frequency", 1000.0, 20.0, 20000.0, "Hz")]
    [DoubleFieldDisplay("Rate", "Modulation Rate", 2.0, 0.0, 1000.0, "Hz")]
    [DoubleFieldDisplay("Depth", "Modulation Depth", 10.0, 0.0, 10000.0, "Hz")]
    public class FrequencyModulationStimulus : TimedStimulus
    {
        [DisplayInputField("Frequency")]
        public double Frequency { get; set; }

        [DisplayInputField("Rate")]
        public double Rate { get; set; }

        [DisplayInputField("Depth")]
        public double Depth { get; set; }

        protected override float[] Render(bool target, Random random, double seconds)
        {
            // Example: Frequency 1000, Depth 10 and Rate 2 make the frequency run between 990 and
            // 1010 Hz twice a second, while a non-target is a steady 1000 Hz.
            double depth = target ? Depth : 0.0;
            return Synth.Shape(Synth.Tone(t => Frequency + depth * Math.Sin(2.0 * Math.PI * Rate * t), seconds), Level);
        }
    }
}
