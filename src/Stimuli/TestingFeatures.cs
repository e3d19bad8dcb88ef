/*
 * Task configuration groups for stimulus tests. TestingFeatures holds three display toggles.
 * CRMGrid, CRMPipes, FourInterval, FourIntervalChoice and ThreeInterval each implement
 * ITaskConfiguration by returning a fixed TaskType and the selected binary-outcome algorithm, and
 * each also implements a task-specific interface. The interval tasks store timings in milliseconds
 * as edited and return seconds through 0.001 factors. Inter-trial intervals come straight from the
 * selected IIntertrialInterval. Algorithm and IntertrialInterval are read without null checks, so
 * a selection must exist before these getters are used.
 */
using RALNOFEN.Parameters;
using RALNOFEN.Parameters.Algorithms;
using RALNOFEN.Parameters.Algorithms.AdaptiveScan;
using RALNOFEN.Parameters.Algorithms.ConstantStimulus;
using RALNOFEN.Parameters.Algorithms.FixedPresentation;
using RALNOFEN.Parameters.Algorithms.Progressive;
using RALNOFEN.Parameters.Algorithms.Scripted;
using RALNOFEN.Parameters.Algorithms.SimpleStaircase;
using RALNOFEN.Parameters.Algorithms.StagedStaircase;

namespace Stimuli
{
    /// <summary>
    /// Each attribute key is bound to a property by the matching DisplayInputField string. The
    /// defaults hide parameters, show feedback and keep the starting transition.
    /// </summary>
    [BoolDisplay("DisplayParams", "Display Parameters", false)]
    [BoolDisplay("DisplayFeedback", "Display Feedback", true)]
    [BoolDisplay("NoTransition", "No Starting Transition", false)]
    public class TestingFeatures : StimulusPropertyGroup, ITestingFeatures
    {
        [DisplayInputField("DisplayParams")]
        public bool DisplayParameters { get; set; }

        [DisplayInputField("DisplayFeedback")]
        public bool DisplayFeedback { get; set; }

        [DisplayInputField("NoTransition")]
        public bool NoTransition { get; set; }

        bool ITestingFeatures.GetDisplayParameters()
        {
            return DisplayParameters;
        }

        bool ITestingFeatures.GetDisplayFeedback()
        {
            return DisplayFeedback;
        }

        /// <summary>
        /// NoTransition set to true means the incoming transition is hidden, so the value is
        /// returned as is.
        /// </summary>
        bool ITestingFeatures.GetHideIncomingTransition()
        {
            return NoTransition;
        }
    }

    /// <summary>
    /// The attribute key "Interruptable" is spelled differently from the property, and the
    /// DisplayInputField string on that property must match the key, not the property name.
    /// </summary>
    [PropertyChoiceTitle("CRM Grid", "")]
    [BoolDisplay("Interruptable", "Interruptible", false)]
    [BoolDisplay("AutoAdvance", "Auto Advance", true)]
    public class CRMGrid : StimulusPropertyGroup, ITaskConfiguration, ICRMGridTask
    {
        [DisplayInputField("Interruptable")]
        public bool Interruptible { get; set; }

        [DisplayInputField("AutoAdvance")]
        public bool AutoAdvance { get; set; }

        /// <summary>
        /// Either a fixed or a roving inter-trial interval can be chosen for the grid task.
        /// </summary>
        [AppendSelection(typeof(FixedIntertrialInterval), typeof(RovingIntertrialInterval))]
        public IIntertrialInterval IntertrialInterval { get; set; }

        /// <summary>
        /// This one instance is returned both as IAlgorithm through ITaskConfiguration and as
        /// IBinaryOutcomeAlgorithm through ICRMGridTask.
        /// </summary>
        [AppendSelection(
                typeof(SimpleStaircaseAlgorithm),
                typeof(StagedStaircaseAlgorithm),
                typeof(FixedPresentationAlgorithm),
                typeof(ProgressiveAlgorithm),
                typeof(ConstantStimulusAlgorithm),
                typeof(AdaptiveScanAlgorithm),
                typeof(ScriptedAlgorithm)
            )]
        public IBinaryOutcomeAlgorithm Algorithm { get; set; }

        TaskType ITaskConfiguration.GetTaskType()
        {
            return TaskType.CRMGrid;
        }

        IAlgorithm ITaskConfiguration.GetAlgorithm()
        {
            return Algorithm;
        }

        /// <summary>
        /// These explicit members expose the public settings through ICRMGridTask without any
        /// conversion.
        /// </summary>
        bool ICRMGridTask.Interruptible => Interruptible;

        bool ICRMGridTask.AutoAdvance => AutoAdvance;

        /// <summary>
        /// GetDuration is called on every read and its result is returned without a 0.001 factor,
        /// so the value keeps whatever unit IIntertrialInterval uses.
        /// </summary>
        double ICRMGridTask.InterTrialInterval
        {
            get { return IntertrialInterval.GetDuration(); }
        }

        IBinaryOutcomeAlgorithm ICRMGridTask.GetAlgorithm()
        {
            return Algorithm;
        }
    }

    /// <summary>
    /// The pipes task has only an algorithm choice, with no timing or inter-trial settings.
    /// </summary>
    [PropertyChoiceTitle("CRM Pipes", "")]
    public class CRMPipes : StimulusPropertyGroup, ITaskConfiguration, ICRMPipesTask
    {
        [AppendSelection(
            typeof(SimpleStaircaseAlgorithm),
            typeof(StagedStaircaseAlgorithm),
            typeof(FixedPresentationAlgorithm),
            typeof(ProgressiveAlgorithm),
            typeof(ConstantStimulusAlgorithm),
            typeof(AdaptiveScanAlgorithm),
            typeof(ScriptedAlgorithm)
        )]
        public IBinaryOutcomeAlgorithm Algorithm { get; set; }

        TaskType ITaskConfiguration.GetTaskType()
        {
            return TaskType.CRMPipes;
        }

        IAlgorithm ITaskConfiguration.GetAlgorithm()
        {
            return Algorithm;
        }

        /// <summary>
        /// The same Algorithm instance serves both interfaces, as in CRMGrid.
        /// </summary>
        IBinaryOutcomeAlgorithm ICRMPipesTask.GetAlgorithm()
        {
            return Algorithm;
        }
    }

    /// <summary>
    /// Timings are entered in milliseconds (defaults 250, 500 and 250) and converted to seconds in
    /// the IIntervalTaskParameters members below. This is the only interval task with a style
    /// dropdown.
    /// </summary>
    [PropertyChoiceTitle("Four Interval", "")]
    [DoubleFieldDisplay("InterstimInterval", "Interstimulus Interval", 250.0f, 0.0f, 10000.0f, "ms")]
    [DoubleFieldDisplay("MinStimInterval", "Minimum Stimulus Interval", 500.0f, 0.0f, 10000.0f, "ms")]
    [DoubleFieldDisplay("FeedbackDuration", "Feedback Duration", 250.0f, 0.0f, 10000.0f, "ms")]
    [EnumDropdownDisplay("Style", "Style", 0, "GetStyleChoices")]
    public class FourInterval : StimulusPropertyGroup, ITaskConfiguration, IIntervalTaskParameters
    {
        [DisplayInputField("InterstimInterval")]
        public double InterStimulusInterval { get; set; }

        [DisplayInputField("MinStimInterval")]
        public double MinimumStimulusInterval { get; set; }

        [DisplayInputField("FeedbackDuration")]
        public double FeedbackDuration { get; set; }

        /// <summary>
        /// Stored as the enum. The dropdown gets its entries from GetStyleChoices, which the Style
        /// attribute names.
        /// </summary>
        [DisplayInputField("Style")]
        public IntervalStyle IntervalStyle { get; set; }

        [AppendSelection(typeof(FixedIntertrialInterval), typeof(RovingIntertrialInterval))]
        public IIntertrialInterval IntertrialInterval { get; set; }

        [AppendSelection(
            typeof(SimpleStaircaseAlgorithm),
            typeof(StagedStaircaseAlgorithm),
            typeof(FixedPresentationAlgorithm),
            typeof(ProgressiveAlgorithm),
            typeof(ConstantStimulusAlgorithm),
            typeof(AdaptiveScanAlgorithm),
            typeof(ScriptedAlgorithm)
        )]
        public IBinaryOutcomeAlgorithm Algorithm { get; set; }

        TaskType ITaskConfiguration.GetTaskType()
        {
            return TaskType._4I2A;
        }

        IAlgorithm ITaskConfiguration.GetAlgorithm()
        {
            return Algorithm;
        }

        /// <summary>
        /// Passes the configured style through, whereas FourIntervalChoice and ThreeInterval fix it
        /// at Sterile.
        /// </summary>
        IntervalStyle IIntervalTaskParameters.IntervalStyle => this.IntervalStyle;

        /// <summary>
        /// Converts milliseconds to seconds, so the 250 ms default becomes 0.25.
        /// </summary>
        double IIntervalTaskParameters.InterStimulusInterval
        {
            get { return 0.001 * InterStimulusInterval; }
        }

        double IIntervalTaskParameters.MinimumStimulusInterval
        {
            get { return 0.001 * MinimumStimulusInterval; }
        }

        double IIntervalTaskParameters.FeedbackDuration
        {
            get { return 0.001 * FeedbackDuration; }
        }

        /// <summary>
        /// Not scaled by 0.001, unlike the three millisecond timings above; the selected interval's
        /// GetDuration result is used as is.
        /// </summary>
        double IIntervalTaskParameters.InterTrialInterval
        {
            get { return IntertrialInterval.GetDuration(); }
        }

        IBinaryOutcomeAlgorithm IIntervalTaskParameters.GetAlgorithm()
        {
            return Algorithm;
        }

        /// <summary>
        /// Pairs each IntervalStyle value, cast to int, with its label, so the int the dropdown
        /// stores casts back to the enum.
        /// </summary>
        public static System.Collections.Generic.List<ValueNamePair> GetStyleChoices()
        {
            return new System.Collections.Generic.List<ValueNamePair>() {
            new ValueNamePair((int)IntervalStyle.Sterile, "Sterile"),
            new ValueNamePair((int)IntervalStyle.Cartoon, "Cartoon"),
            new ValueNamePair((int)IntervalStyle.Stylish, "Stylish")
        };
        }
    }

    /// <summary>
    /// Same timing fields and defaults as FourInterval but without a style choice.
    /// FixedPresentationAlgorithm is listed first in its algorithm selection.
    /// </summary>
    [PropertyChoiceTitle("Four Interval Discrimination", "")]
    [DoubleFieldDisplay("InterstimInterval", "Interstimulus Interval", 250.0f, 0.0f, 10000.0f, "ms")]
    [DoubleFieldDisplay("MinStimInterval", "Minimum Stimulus Interval", 500.0f, 0.0f, 10000.0f, "ms")]
    [DoubleFieldDisplay("FeedbackDuration", "Feedback Duration", 250.0f, 0.0f, 10000.0f, "ms")]
    public class FourIntervalChoice : StimulusPropertyGroup, ITaskConfiguration, IIntervalTaskParameters
    {
        [DisplayInputField("InterstimInterval")]
        public double InterStimulusInterval { get; set; }

        [DisplayInputField("MinStimInterval")]
        public double MinimumStimulusInterval { get; set; }

        [DisplayInputField("FeedbackDuration")]
        public double FeedbackDuration { get; set; }

        [AppendSelection(typeof(FixedIntertrialInterval), typeof(RovingIntertrialInterval))]
        public IIntertrialInterval IntertrialInterval { get; set; }

        [AppendSelection(
            typeof(FixedPresentationAlgorithm),
            typeof(SimpleStaircaseAlgorithm),
            typeof(StagedStaircaseAlgorithm),
            typeof(ProgressiveAlgorithm),
            typeof(ConstantStimulusAlgorithm),
            typeof(AdaptiveScanAlgorithm),
            typeof(ScriptedAlgorithm)
        )]
        public IBinaryOutcomeAlgorithm Algorithm { get; set; }

        TaskType ITaskConfiguration.GetTaskType()
        {
            return TaskType._4I2C;
        }

        IAlgorithm ITaskConfiguration.GetAlgorithm()
        {
            return Algorithm;
        }

        /// <summary>
        /// Fixed at Sterile because this class has no style setting.
        /// </summary>
        IntervalStyle IIntervalTaskParameters.IntervalStyle => IntervalStyle.Sterile;

        /// <summary>
        /// Same conversion to seconds as FourInterval; for example the 500 ms minimum stimulus
        /// interval default returns 0.5.
        /// </summary>
        double IIntervalTaskParameters.InterStimulusInterval
        {
            get { return 0.001 * InterStimulusInterval; }
        }

        double IIntervalTaskParameters.MinimumStimulusInterval
        {
            get { return 0.001 * MinimumStimulusInterval; }
        }

        double IIntervalTaskParameters.FeedbackDuration
        {
            get { return 0.001 * FeedbackDuration; }
        }

        /// <summary>
        /// GetDuration is read fresh on each access and passed on without scaling.
        /// </summary>
        double IIntervalTaskParameters.InterTrialInterval
        {
            get { return IntertrialInterval.GetDuration(); }
        }

        IBinaryOutcomeAlgorithm IIntervalTaskParameters.GetAlgorithm()
        {
            return Algorithm;
        }
    }

    /// <summary>
    /// Same fields, defaults and conversions as FourIntervalChoice; it differs only in the TaskType
    /// it reports.
    /// </summary>
    [PropertyChoiceTitle("Three Interval", "")]
    [DoubleFieldDisplay("InterstimInterval", "Interstimulus Interval", 250.0f, 0.0f, 10000.0f, "ms")]
    [DoubleFieldDisplay("MinStimInterval", "Minimum Stimulus Interval", 500.0f, 0.0f, 10000.0f, "ms")]
    [DoubleFieldDisplay("FeedbackDuration", "Feedback Duration", 250.0f, 0.0f, 10000.0f, "ms")]
    public class ThreeInterval : StimulusPropertyGroup, ITaskConfiguration, IIntervalTaskParameters
    {
        [DisplayInputField("InterstimInterval")]
        public double InterStimulusInterval { get; set; }

        [DisplayInputField("MinStimInterval")]
        public double MinimumStimulusInterval { get; set; }

        [DisplayInputField("FeedbackDuration")]
        public double FeedbackDuration { get; set; }

        [AppendSelection(typeof(FixedIntertrialInterval), typeof(RovingIntertrialInterval))]
        public IIntertrialInterval IntertrialInterval { get; set; }

        [AppendSelection(
            typeof(FixedPresentationAlgorithm),
            typeof(SimpleStaircaseAlgorithm),
            typeof(StagedStaircaseAlgorithm),
            typeof(ProgressiveAlgorithm),
            typeof(ConstantStimulusAlgorithm),
            typeof(AdaptiveScanAlgorithm),
            typeof(ScriptedAlgorithm)
        )]
        public IBinaryOutcomeAlgorithm Algorithm { get; set; }

        TaskType ITaskConfiguration.GetTaskType()
        {
            return TaskType._3I2A;
        }

        IAlgorithm ITaskConfiguration.GetAlgorithm()
        {
            return Algorithm;
        }

        /// <summary>
        /// Fixed at Sterile, as in FourIntervalChoice.
        /// </summary>
        IntervalStyle IIntervalTaskParameters.IntervalStyle => IntervalStyle.Sterile;

        double IIntervalTaskParameters.InterStimulusInterval
        {
            get { return 0.001 * InterStimulusInterval; }
        }

        double IIntervalTaskParameters.MinimumStimulusInterval
        {
            get { return 0.001 * MinimumStimulusInterval; }
        }

        /// <summary>
        /// The 250 ms feedback default reaches the task as 0.25 s.
        /// </summary>
        double IIntervalTaskParameters.FeedbackDuration
        {
            get { return 0.001 * FeedbackDuration; }
        }

        double IIntervalTaskParameters.InterTrialInterval
        {
            // Unscaled, like the other inter-trial getters in this file.
            get { return IntertrialInterval.GetDuration(); }
        }

        IBinaryOutcomeAlgorithm IIntervalTaskParameters.GetAlgorithm()
        {
            return Algorithm;
        }
    }
}
