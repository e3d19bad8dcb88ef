using System;
using System.Reflection;
using RALNOFEN.Parameters;

namespace Stimuli
{
    /// <summary>
    /// One entry of a StimulusCollection: it renders the sound of one interval.
    /// </summary>
    public abstract class StimulusBase : CommonPropertyGroup
    {
        public string ItemTitle => GetType().GetCustomAttribute<PropertyChoiceTitleAttribute>(false)?.Title ?? GetType().Name;

        /// <summary>
        /// False when a downloaded module (or file) the stimulus plays is missing.
        /// </summary>
        public virtual bool GetHasRequiredModules()
        {
            return true;
        }

        /// <summary>
        /// True when the stimulus sets its own presentation level.
        /// </summary>
        public virtual bool HasLevelRegulation()
        {
            return false;
        }

        /// <summary>
        /// Interleaved samples at Synth.SamplingRate for the target or the standard interval.
        /// </summary>
        public abstract float[] Render(bool target, Random random, out int channels);
    }

    /// <summary>
    /// A stimulus presented at a level in dB (see Synth.FullScaleDb).
    /// </summary>
    [DoubleFieldDisplay("Level", "Level", 65.0, 0.0, 100.0, "dB")]
    public abstract class LeveledStimulus : StimulusBase
    {
        [DisplayInputField("Level")]
        public double Level { get; set; }

        public override bool HasLevelRegulation()
        {
            return true;
        }
    }

    /// <summary>
    /// A leveled stimulus whose length comes from its duration choice.
    /// </summary>
    public abstract class TimedStimulus : LeveledStimulus
    {
        [AppendSelection(
            typeof(ControlledStimulusDuration),
            typeof(ControlledSimpleStimulusDuration),
            typeof(FixedStimulusDuration),
            typeof(FixedSimpleStimulusDuration),
            typeof(RovingStimulusDuration))]
        public ISimulusDuration Duration { get; set; }

        protected double Seconds(bool target)
        {
            return Duration.GetStimulusDuration(target);
        }
    }
}
