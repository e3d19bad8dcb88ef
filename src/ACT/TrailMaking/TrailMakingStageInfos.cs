/*
 * Declares the editable settings for the trail-making stages: an instructions stage, and two grid
 * stages that share a grid label, short instructions, a sound flag and begin/end markers. The
 * demonstration stage adds timing, node count, an error detour and looping. The task stage adds
 * practice, help and guide-line settings, plus a chosen error behavior whose error flag it writes
 * to a script variable.
 */
using RALNOFEN.Parameters;
using RALNOFEN.Scripting;
using ACT.Utility;

namespace ACT.TrailMaking
{
    [BoolDisplay("ShowContinueArrow", "Show Continue Arrow", false)]
    public abstract class TrailMakingBaseStageInfo : ACTStageInfo
    {
        [DisplayInputField("ShowContinueArrow")]
        public bool ShowContinueArrow { get; set; }
    }

    [PropertyChoiceTitle("Trail Making: Instructions", "TrailMakingInstructions")]
    [MultiLineStringFieldDisplay("Instructions", "Instructions", "")]
    public class TrailMakingInstructionsStageInfo : TrailMakingBaseStageInfo
    {
        [DisplayInputField("Instructions")]
        public string Instructions { get; set; }
    }

    /// <summary>
    /// The base default is "Sample A" and the task stage overrides it with "Part A"; both are
    /// labels that CircleGrid.GetCircleGridByLabel recognizes.
    /// </summary>
    [StringFieldDisplay("GridType", "Grid", CircleGrid.SampleA)]
    [MultiLineStringFieldDisplay("Instructions", "Short Instructions", "")]
    [BoolDisplay("PlaySound", "Play Sound", false)]
    [BoolDisplay("ShowStartEnd", "Show Begin and End", true)]
    public abstract class TrailMakingGridStageInfo : TrailMakingBaseStageInfo
    {
        [DisplayInputField("GridType")]
        public string GridType { get; set; }

        [DisplayInputField("Instructions")]
        public string Instructions { get; set; }

        [DisplayInputField("PlaySound")]
        public bool PlaySound { get; set; }

        [DisplayInputField("ShowStartEnd")]
        public bool ShowStartEnd { get; set; }
    }

    [PropertyChoiceTitle("Trail Making: Demonstration", "TrailMakingDemonstration")]
    [DoubleFieldDisplay("TimeBetweenNodes", "Time Between Nodes", 1000, 100, 10000, "ms")]
    [IntFieldDisplay("DemoNodeCount", "Demonstrated Nodes", 4, 0, 100)]
    [BoolDisplay("DemonstrateError", "Demonstrate Error", false)]
    [BoolDisplay("Loop", "Loop", false)]
    public class TrailMakingDemonstrationStageInfo : TrailMakingGridStageInfo
    {
        [DisplayInputField("TimeBetweenNodes")]
        public double TimeBetweenNodes { get; set; }

        /// <summary>
        /// The range allows 0, which SampleDrawer treats as all circles.
        /// </summary>
        [DisplayInputField("DemoNodeCount")]
        public int DemoNodeCount { get; set; }

        [DisplayInputField("DemonstrateError")]
        public bool DemonstrateError { get; set; }

        [DisplayInputField("Loop")]
        public bool Loop { get; set; }

        /// <summary>
        /// Appends the grid label, so with the default the text ends in " Sample A".
        /// </summary>
        public override string DisplayText => base.DisplayText + " " + GridType;
    }

    [PropertyChoiceTitle("Trail Making: Task", "TrailMakingTask")]
    [StringFieldDisplay("GridType", "Grid", CircleGrid.PartA)]
    [BoolDisplay("PracticeMode", "Practice Mode", false)]
    [IntFieldDisplay("HelpOnErrorThreshold", "Help After Errors", 1, 0, 100)]
    [DoubleFieldDisplay("SoftContinueTime", "Soft Continue Time", 0, 0, 3600, "s")]
    [IntFieldDisplay("DemonstrateCount", "Guide Lines", 0, 0, 100)]
    [BoolDisplay("DemonstrateAllAtStart", "Guide Lines At Start", false)]
    public class TrailMakingTaskStageInfo : TrailMakingGridStageInfo
    {
        [DisplayInputField("PracticeMode")]
        public bool PracticeMode { get; set; }

        [DisplayInputField("HelpOnErrorThreshold")]
        public int HelpOnErrorThreshold { get; set; }

        [DisplayInputField("SoftContinueTime")]
        public double SoftContinueTime { get; set; }

        [DisplayInputField("DemonstrateCount")]
        public int DemonstrateCount { get; set; }

        [DisplayInputField("DemonstrateAllAtStart")]
        public bool DemonstrateAllAtStart { get; set; }

        /// <summary>
        /// The editor offers either the Stop or the Continue behavior as the value.
        /// </summary>
        [AppendSelection(typeof(TrailMakingErrorBehaviorStop), typeof(TrailMakingErrorBehaviorContinue))]
        public TrailMakingErrorBehavior TrailMakingErrorBehavior { get; set; }

        public override string DisplayText => base.DisplayText + " " + GridType;

        /// <summary>
        /// Writes output only for a Stop behavior that has a variable name; the value is
        /// ErrorVariable, which is true once the error limit has been reached.
        /// </summary>
        public override void PopulateScriptContextOutputs(GlobalRuntimeContext scriptContext)
        {
            if (TrailMakingErrorBehavior is TrailMakingErrorBehaviorStop stop && !string.IsNullOrEmpty(stop.ErrorVariableName))
            {
                scriptContext.SetValue(stop.ErrorVariableName, stop.ErrorVariable);
            }
        }
    }
}
