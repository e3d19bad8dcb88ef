/*
 * Two intertrial interval choices: a fixed one that returns its Duration, and a roving one that
 * draws each duration uniformly between two bounds from a generator that can be replaced at
 * initialization.
 */
using System;
using RALNOFEN.Parameters;

namespace Stimuli
{
    [PropertyChoiceTitle("Fixed", "")]
    [DoubleFieldDisplay("Duration", "Intertrial Interval", 1.0, 0.0, 60.0, "s")]
    public class FixedIntertrialInterval : StimulusPropertyGroup, IIntertrialInterval
    {
        [DisplayInputField("Duration")]
        public double Duration { get; set; }

        public double GetDuration() => Duration;
    }

    [PropertyChoiceTitle("Roving", "")]
    [DoubleFieldDisplay("LowerBound", "Intertrial Interval Lower Bound", 0.5, 0.0, 60.0, "s")]
    [DoubleFieldDisplay("UpperBound", "Intertrial Interval Upper Bound", 1.5, 0.0, 60.0, "s")]
    public class RovingIntertrialInterval : StimulusPropertyGroup, IIntertrialInterval
    {
        [DisplayInputField("LowerBound")]
        public double LowerBound { get; set; }

        [DisplayInputField("UpperBound")]
        public double UpperBound { get; set; }

        /// <summary>
        /// Used until InitializeRandomizers swaps in the generator the getter returns; later draws
        /// follow that generator's sequence.
        /// </summary>
        private Random random = new Random();

        public override void InitializeRandomizers(Func<Random> randomizerGetter)
        {
            base.InitializeRandomizers(randomizerGetter);
            random = randomizerGetter();
        }

        /// <summary>
        /// NextDouble lies in [0, 1), so bounds of 0.5 and 1.5 give values in [0.5, 1.5); bounds
        /// entered the other way round still give a value between them.
        /// </summary>
        public double GetDuration() => LowerBound + random.NextDouble() * (UpperBound - LowerBound);
    }
}
