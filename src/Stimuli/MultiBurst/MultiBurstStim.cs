/*
 * Renders a train of shaped single-tone bursts, at Frequency for the target and at random
 * frequencies for the standard.
 */
using System;
using RALNOFEN.Parameters;

namespace Stimuli.MultiBurst
{
    [PropertyChoiceTitle("Multi-Burst", "")]
    [DoubleFieldDisplay("Frequency", "Target Frequency", 1000.0, 20.0, 20000.0, "Hz")]
    [IntFieldDisplay("Bursts", "Burst Count", 4, 1, 50)]
    public class MultiBurstStim : TimedStimulus
    {
        [DisplayInputField("Frequency")]
        public double Frequency { get; set; }

        [DisplayInputField("Bursts")]
        public int Bursts { get; set; }

        /// <summary>
        /// Gaps last as long as bursts, so 4 bursts of 0.1 s span 0.7 s; each standard burst draws
        /// its own 250·16^u Hz, from 250 up to 4000 Hz.
        /// </summary>
        protected override float[] Render(bool target, Random random, double seconds) =>
            Synth.Train(Bursts, seconds, i => Synth.Shape(Synth.Sines(
                new[] { target ? Frequency : 250.0 * Math.Pow(16.0, random.NextDouble()) }, seconds), Level));
    }
}
