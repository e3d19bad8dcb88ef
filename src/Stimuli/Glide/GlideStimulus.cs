/*
 * Renders a level-shaped tone that glides from the start to the end frequency for target
 * intervals, while non-targets stay at the start frequency.
 */
using System;
using RALNOFEN.Parameters;

namespace Stimuli.Glide
{
    [PropertyChoiceTitle("Glide", "")]
    [DoubleFieldDisplay("StartFrequency", "Start Frequency", 1000.0, 20.0, 20000.0, "Hz")]
    [DoubleFieldDisplay("EndFrequency", "End Frequency", 2000.0, 20.0, 20000.0, "Hz")]
    public class GlideStimulus : TimedStimulus
    {
        [DisplayInputField("StartFrequency")]
        public double StartFrequency { get; set; }

        [DisplayInputField("EndFrequency")]
        public double EndFrequency { get; set; }

        protected override float[] Render(bool target, Random random, double seconds)
        {
            double end = target ? EndFrequency : StartFrequency;
            // The frequency changes exponentially from StartFrequency at t = 0 to end at t =
            // seconds; 1000 to 2000 Hz over 0.5 s passes about 1414 Hz at 0.25 s. For a non-target
            // the ratio is 1, so the tone is steady.
            return Synth.Shape(Synth.Tone(t => StartFrequency * Math.Pow(end / StartFrequency, t / seconds), seconds), Level);
        }
    }
}
