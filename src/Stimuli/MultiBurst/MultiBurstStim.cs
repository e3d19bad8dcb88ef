using System;
using RALNOFEN.Parameters;

namespace Stimuli.MultiBurst
{
    /// <summary>
    /// A train of tone bursts, each as long as its duration and followed by as much silence: in the
    /// target every burst is at the target frequency, in the standard each burst takes a random
    /// frequency between 250 and 4000 Hz.
    /// </summary>
    [PropertyChoiceTitle("Multi-Burst", "")]
    [DoubleFieldDisplay("Frequency", "Target Frequency", 1000.0, 20.0, 20000.0, "Hz")]
    [IntFieldDisplay("Bursts", "Burst Count", 4, 1, 50)]
    public class MultiBurstStim : TimedStimulus
    {
        [DisplayInputField("Frequency")]
        public double Frequency { get; set; }

        [DisplayInputField("Bursts")]
        public int Bursts { get; set; }

        public override float[] Render(bool target, Random random, out int channels)
        {
            channels = 1;
            double seconds = Seconds(target);
            return Synth.Train(Bursts, seconds, i => Synth.Shape(Synth.Sines(
                new[] { target ? Frequency : 250.0 * Math.Pow(16.0, random.NextDouble()) }, seconds), Level));
        }
    }
}
