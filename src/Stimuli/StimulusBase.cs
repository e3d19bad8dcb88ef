using System;
using System.Reflection;
using RALNOFEN.Parameters;

namespace Stimuli
{
    public abstract class StimulusBase : CommonPropertyGroup
    {
        public string ItemTitle => GetType().GetCustomAttribute<PropertyChoiceTitleAttribute>(false)?.Title ?? GetType().Name;

        // False when a downloaded module (or file) the stimulus plays is missing.
        public virtual bool GetHasRequiredModules() => true;

        public virtual bool HasLevelRegulation() => false;

        // True for the stimuli that speak the item of the set (a call sign, digits, sentences, an option).
        public virtual bool SpeaksItem => false;

        // Interleaved samples at Synth.SamplingRate for the target or the standard interval; item is null
        // when the task names none.
        public abstract float[] Render(bool target, string item, Random random, out int channels);
    }

    [DoubleFieldDisplay("Level", "Level", 65.0, 0.0, 100.0, "dB")]
    public abstract class LeveledStimulus : StimulusBase
    {
        [DisplayInputField("Level")]
        public double Level { get; set; }

        public override bool HasLevelRegulation() => true;
    }

    public abstract class TimedStimulus : LeveledStimulus
    {
        [AppendSelection(
            typeof(ControlledStimulusDuration),
            typeof(ControlledSimpleStimulusDuration),
            typeof(FixedStimulusDuration),
            typeof(FixedSimpleStimulusDuration),
            typeof(RovingStimulusDuration))]
        public IStimulusDuration Duration { get; set; }

        public override float[] Render(bool target, string item, Random random, out int channels)
        {
            channels = 1;
            return Render(target, random, Duration.GetStimulusDuration(target));
        }

        // Mono, as long as the duration.
        protected abstract float[] Render(bool target, Random random, double seconds);
    }
}
