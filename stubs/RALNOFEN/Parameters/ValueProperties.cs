// Stand-in for the helper library: value groups whose subclasses only add display attributes.
using System;
using System.Collections.Generic;

namespace RALNOFEN.Parameters
{
    // A value driven by an algorithm through its step index.
    public abstract class ControlledSimpleDoubleProperty : CommonPropertyGroup
    {
        [DisplayInputField("BaseValue")]
        public double BaseValue { get; set; }

        [DisplayInputField("ConvergenceValue")]
        public double ConvergenceValue { get; set; }

        [DisplayInputField("Min")]
        public double Min { get; set; }

        [DisplayInputField("Max")]
        public double Max { get; set; }

        [DisplayInputField("StandardValue")]
        public double StandardValue { get; set; }

        [DisplayInputField("BaseMajorFactor")]
        public double BaseMajorFactor { get; set; }

        [DisplayInputField("StepsToMajorFactor")]
        public double StepsToMajorFactor { get; set; }

        [DisplayInputField("BaseStepSize")]
        public double BaseStepSize { get; set; }

        public int Step { get; set; }

        // Step i (from 0) is BaseStepSize * BaseMajorFactor^floor(i / StepsToMajorFactor) long, toward ConvergenceValue.
        public double GetValue()
        {
            double offset = 0.0;
            for (int i = 0; i < Math.Abs(Step); i++)
            {
                offset += BaseStepSize * Math.Pow(BaseMajorFactor, Math.Floor(i / Math.Max(1.0, StepsToMajorFactor)));
            }

            double direction = ConvergenceValue >= BaseValue ? 1.0 : -1.0;
            return Math.Min(Max, Math.Max(Min, BaseValue + Math.Sign(Step) * direction * offset));
        }
    }

    public abstract class ControlledDoubleProperty : ControlledSimpleDoubleProperty
    {
        public double GetValue(bool target) => target ? GetValue() : StandardValue;
    }

    public abstract class SimpleDoubleValueStore : CommonPropertyGroup
    {
        [DisplayInputField("Value")]
        public double Value { get; set; }

        [DisplayInputField("StandardValue")]
        public double StandardValue { get; set; }

        public double GetValue(bool target) => target ? Value : StandardValue;
    }

    public abstract class SimpleValueStore<T> : CommonPropertyGroup
    {
        [DisplayInputField("Value")]
        public T Value { get; set; }
    }

    // Drawn again when a phase at least as coarse as GenerationFrequency starts (every read for Instance).
    public abstract class RandomizingDoubleProperty : CommonPropertyGroup
    {
        [DisplayInputField("GenerationFrequency")]
        public GenerationPhase GenerationFrequency { get; set; }

        [DisplayInputField("LowerBound")]
        public double LowerBound { get; set; }

        [DisplayInputField("UpperBound")]
        public double UpperBound { get; set; }

        [DisplayInputField("CentralValue")]
        public double CentralValue { get; set; }

        [DisplayInputField("RovingRadius")]
        public double RovingRadius { get; set; }

        [DisplayInputField("RovingRadialFactor")]
        public double RovingRadialFactor { get; set; }

        private Random randomizer;
        private double value;
        private bool drawn;

        public double DoubleValue
        {
            get
            {
                if (!drawn || GenerationFrequency == GenerationPhase.Instance)
                {
                    randomizer ??= new Random();
                    double roved = CentralValue + RovingRadius * (2.0 * randomizer.NextDouble() - 1.0);
                    roved *= Math.Pow(RovingRadialFactor, 2.0 * randomizer.NextDouble() - 1.0);
                    value = Math.Min(UpperBound, Math.Max(LowerBound, roved));
                    drawn = true;
                }
                return value;
            }
        }

        public override void InitializeRandomizers(Func<Random> randomizerGetter)
        {
            randomizer = randomizerGetter();
            drawn = false;
            base.InitializeRandomizers(randomizerGetter);
        }

        public void InitiatePhase(GenerationPhase phase)
        {
            if (phase >= GenerationFrequency)
            {
                drawn = false;
            }
        }

        public static List<ValueNamePair> GenFreq123() => new List<ValueNamePair>
        {
            new ValueNamePair((int)GenerationPhase.Interval, "Every Interval"),
            new ValueNamePair((int)GenerationPhase.Trial, "Every Trial"),
            new ValueNamePair((int)GenerationPhase.Task, "Every Task")
        };
    }
}
