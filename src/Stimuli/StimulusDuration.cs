/*
 * Four interchangeable sources of a stimulus duration behind IStimulusDuration: controlled, simple
 * controlled, fixed, and roving. Each is edited in milliseconds according to its display
 * attributes and returns seconds by multiplying by 0.001, so a 500 ms value comes back as 0.5.
 * Only the controlled and fixed variants pass the target flag on to their base GetValue. The
 * simple and roving variants ignore it.
 */
using RALNOFEN.Parameters;

namespace Stimuli
{
    [DoubleFieldDisplay("BaseValue", "Base Duration", 500.0, 0.0, 10000.0, "ms")]
    [DoubleFieldDisplay("ConvergenceValue", "Convergence Duration", 0.0, 0.0, 10000.0, "ms")]
    [DoubleFieldDisplay("Min", "Minimum Duration", 0.0, 0.0, 10000.0, "ms")]
    [DoubleFieldDisplay("Max", "Maximum Duration", 1500.0, 0.0, 10000.0, "ms")]
    [DoubleFieldDisplay("StandardValue", "Standard Duration", 500.0, 0.0, 10000.0, "ms")]
    [DoubleFieldDisplay("BaseMajorFactor", "Base Major Factor", 2.0, 1.0, 100000.0, "")]
    [DoubleFieldDisplay("StepsToMajorFactor", "Steps To Major Factor", 10.0, 1.0, 10000.0, "")]
    [DoubleFieldDisplay("BaseStepSize", "Base Step Size", 2.0, 0.0, 10000.0, "ms")]
    public class ControlledStimulusDuration : ControlledDoubleProperty, IStimulusDuration
    {
        /// <summary>
        /// target is forwarded to the base GetValue, which decides how target and non-target
        /// presentations differ. The attributes list separate base and standard fields, each
        /// defaulting to 500 ms.
        /// </summary>
        double IStimulusDuration.GetStimulusDuration(bool target)
        {
            return 0.001 * this.GetValue(target);
        }
    }

    [DoubleFieldDisplay("BaseValue", "Base Duration", 500.0, 0.0, 10000.0, "ms")]
    [DoubleFieldDisplay("ConvergenceValue", "Convergence Duration", 0.0, 0.0, 10000.0, "ms")]
    [DoubleFieldDisplay("Min", "Minimum Duration", 0.0, 0.0, 10000.0, "ms")]
    [DoubleFieldDisplay("Max", "Maximum Duration", 1500.0, 0.0, 10000.0, "ms")]
    [DoubleFieldDisplay("StandardValue", "Standard Duration", 500.0, 0.0, 10000.0, "ms")]
    [DoubleFieldDisplay("BaseMajorFactor", "Base Major Factor", 2.0, 1.0, 100000.0, "")]
    [DoubleFieldDisplay("StepsToMajorFactor", "Steps To Major Factor", 10.0, 1.0, 10000.0, "")]
    [DoubleFieldDisplay("BaseStepSize", "Base Step Size", 2.0, 0.0, 10000.0, "ms")]
    public class ControlledSimpleStimulusDuration : ControlledSimpleDoubleProperty, IStimulusDuration
    {
        /// <summary>
        /// Ignores target, so target and non-target presentations get the same duration.
        /// </summary>
        double IStimulusDuration.GetStimulusDuration(bool target)
        {
            return 0.001 * this.GetValue();
        }
    }

    [DoubleFieldDisplay("Value", "Duration", 1000.0, 0.0, 10000.0, "ms")]
    [DoubleFieldDisplay("StandardValue", "Standard Duration", 1000.0, 0.0, 10000.0, "ms")]
    public class FixedStimulusDuration : SimpleDoubleValueStore, IStimulusDuration
    {
        /// <summary>
        /// target is forwarded to the base store's GetValue. The attributes expose both a Value and
        /// a StandardValue, each defaulting to 1000 ms, which returns as 1.0 s.
        /// </summary>
        double IStimulusDuration.GetStimulusDuration(bool target)
        {
            return 0.001 * this.GetValue(target);
        }
    }

    [DoubleFieldDisplay("Value", "Duration", 1000.0, 0.0, 10000.0, "ms")]
    public class FixedSimpleStimulusDuration : SimpleValueStore<double>, IStimulusDuration
    {
        /// <summary>
        /// Reads Value directly and ignores target. The 1000 ms default gives 1.0 s.
        /// </summary>
        double IStimulusDuration.GetStimulusDuration(bool target)
        {
            return 0.001 * this.Value;
        }
    }

    [EnumDropdownDisplay("GenerationFrequency", "Generation Frequency", 2, "GenFreq123")]
    [DoubleFieldDisplay("LowerBound", "Duration Lower Bound", 500.0, 0.0, 10000.0, "ms")]
    [DoubleFieldDisplay("UpperBound", "Duration Upper Bound", 1500.0, 0.0, 10000.0, "ms")]
    [DoubleFieldDisplay("CentralValue", "Duration Central Value", 1000.0, 0.0, 10000.0, "ms")]
    [DoubleFieldDisplay("RovingRadius", "Duration Roving Radius", 500.0, 0.0, 10000.0, "ms")]
    [DoubleFieldDisplay("RovingRadialFactor", "Duration Roving Radial Factor", 2.0, 1.0, 100000.0, "")]
    public class RovingStimulusDuration : RandomizingDoubleProperty, IStimulusDuration
    {
        /// <summary>
        /// Reads DoubleValue from the RandomizingDoubleProperty base and ignores target. When that
        /// value is redrawn is decided by the base class, not here.
        /// </summary>
        double IStimulusDuration.GetStimulusDuration(bool target)
        {
            return 0.001 * this.DoubleValue;
        }
    }
}
