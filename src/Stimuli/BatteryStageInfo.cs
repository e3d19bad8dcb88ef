/*
 * Defines the kinds of stage a battery can hold, all derived from BatteryStageInfo. Its virtual
 * members give each stage's display text and its testable, visualizable and standard-editor flags,
 * which subclasses override. Six kinds carry property attributes for their editable fields.
 * AddSharedAssessment, NewAssessment and CloneBattery stages carry none: they only hold values
 * fixed at construction, or a private source stage. Shared assessment stages keep just a name and
 * fetch the assessment from AssessmentSerialization on each call.
 */
using RALNOFEN.Parameters;

namespace Stimuli
{
    public abstract class BatteryStageInfo : CommonPropertyGroup
    {
        /// <summary>
        /// The type name with every "StageInfo" removed; the kinds that don't override it show
        /// "AddSharedAssessment", "NewAssessment" or "CloneBattery".
        /// </summary>
        public virtual string DisplayText => GetType().Name.Replace("StageInfo", "");

        public virtual bool IsTestable => true;

        public virtual bool IsVisualizable => false;

        public virtual bool UsesStandardEditor => true;
    }

    public interface IBatteryStageConfiguration
    {
        string BatteryStageName { get; }
    }

    [PropertyChoiceTitle("Local Assessment", "")]
    public class LocalAssessmentStageInfo : BatteryStageInfo
    {
        [AppendSelection(typeof(AssessmentInfo))]
        public AssessmentInfo AssessmentInfo { get; set; }

        public LocalAssessmentStageInfo()
        {
        }

        /// <summary>
        /// The given assessment is adopted, not copied, and its parent becomes this stage, so edits
        /// through either reference change the same object.
        /// </summary>
        public LocalAssessmentStageInfo(AssessmentInfo assessment)
        {
            AssessmentInfo = assessment;
            assessment.SetParent(this);
        }

        /// <summary>
        /// Reads AssessmentInfo.Name, so an assessment must be set before this is shown.
        /// </summary>
        public override string DisplayText => "Local Assessment: " + AssessmentInfo.Name;
        public override bool IsVisualizable => true;
        public override bool UsesStandardEditor => false;
    }

    [PropertyChoiceTitle("Shared Assessment", "")]
    [StringFieldDisplay("AssessmentName", "Assessment Name", "")]
    public class SharedAssessmentStageInfo : BatteryStageInfo
    {
        [DisplayInputField("AssessmentName")]
        public string AssessmentName { get; set; }

        public SharedAssessmentStageInfo()
        {
        }

        public SharedAssessmentStageInfo(string assessmentName)
        {
            AssessmentName = assessmentName;
        }

        /// <summary>
        /// Looks the name up in the store on each call; a name that isn't stored gives null, which
        /// GetBatteryDependencies treats as a stage without an assessment.
        /// </summary>
        public AssessmentInfo GetAssessment() => Serialization.AssessmentSerialization.GetAssessment(AssessmentName);

        public override string DisplayText => "Shared Assessment: " + AssessmentName;
        public override bool IsVisualizable => true;
        public override bool UsesStandardEditor => false;
    }

    // Runs the stages of another stored battery in its place.
    [PropertyChoiceTitle("Battery", "")]
    [StringFieldDisplay("BatteryName", "Battery Name", "")]
    public class SubBatteryStageInfo : BatteryStageInfo
    {
        [DisplayInputField("BatteryName")]
        public string BatteryName { get; set; }

        /// <summary>
        /// Only the name is kept; BatterySerialization.GetSubBatteries collects these names from a
        /// battery's stages.
        /// </summary>
        public override string DisplayText => "Battery: " + BatteryName;
    }

    [PropertyChoiceTitle("Instructions", "")]
    [StringFieldDisplay("Title", "Title", "Instructions")]
    [MultiLineStringFieldDisplay("Instructions", "Instructions", "")]
    public class InstructionsStageInfo : BatteryStageInfo
    {
        [DisplayInputField("Title")]
        public string Title { get; set; }

        [DisplayInputField("Instructions")]
        public string Instructions { get; set; }

        public override string DisplayText => "Instructions: " + Title;
    }

    [PropertyChoiceTitle("Break", "")]
    [MultiLineStringFieldDisplay("BreakText", "Break Text", "Take a short break.")]
    [DoubleFieldDisplay("Duration", "Duration", 30.0, 0.0, 3600.0, "s")]
    [BoolDisplay("AutomaticallyEnd", "Automatically End", false)]
    [BoolDisplay("AllowSkip", "Allow Skip", true)]
    public class BreakStageInfo : BatteryStageInfo
    {
        [DisplayInputField("BreakText")]
        public string BreakText { get; set; }

        /// <summary>
        /// Seconds, from 0 to 3600 by its display attribute, default 30; DisplayText shows a value
        /// of 30 as "Break: 30 s".
        /// </summary>
        [DisplayInputField("Duration")]
        public double Duration { get; set; }

        [DisplayInputField("AutomaticallyEnd")]
        public bool AutomaticallyEnd { get; set; }

        [DisplayInputField("AllowSkip")]
        public bool AllowSkip { get; set; }

        public override string DisplayText => $"Break: {Duration} s";
    }

    // Holds one engine's options for the whole battery (BatteryManager.GetConfiguration); running it does nothing.
    [PropertyChoiceTitle("Configuration", "")]
    public class ConfigurationStageInfo : BatteryStageInfo
    {
        [AppendSelection(
            typeof(DrawingTaskEngine.ConfigurationOptions),
            typeof(QuestionTaskEngine.ConfigurationOptions),
            typeof(TrailMakingTaskEngine.ConfigurationOptions))]
        public IBatteryStageConfiguration Configuration { get; set; }

        /// <summary>
        /// Needs Configuration to be set; the text comes from the chosen options type's
        /// BatteryStageName.
        /// </summary>
        public override string DisplayText => "Configuration: " + Configuration.BatteryStageName;
        public override bool IsTestable => false;
    }

    // Requests from the add panel.
    public class AddSharedAssessmentStageInfo : BatteryStageInfo
    {
        public string AssessmentName { get; }
        public bool CopyAsLocal { get; }

        public AddSharedAssessmentStageInfo(string assessmentName, bool copyAsLocal)
        {
            AssessmentName = assessmentName;
            CopyAsLocal = copyAsLocal;
        }

        public AssessmentInfo GetAssessment() => Serialization.AssessmentSerialization.GetAssessment(AssessmentName);
    }

    public class NewAssessmentStageInfo : BatteryStageInfo
    {
        public string AssessmentName { get; }
        public bool AddAsLocal { get; }

        public NewAssessmentStageInfo(string assessmentName, bool addAsLocal)
        {
            AssessmentName = assessmentName;
            AddAsLocal = addAsLocal;
        }
    }

    public class CloneBatteryStageInfo : BatteryStageInfo
    {
        private readonly BatteryStageInfo source;

        public CloneBatteryStageInfo(BatteryStageInfo source)
        {
            this.source = source;
        }

        /// <summary>
        /// Each call returns a new clone, so repeated calls give independent stages; the source is
        /// held by reference, so changes made to it before a call show up in that call's clone.
        /// </summary>
        public BatteryStageInfo GetBatteryStageInfo() => PropertyGroups.Clone(source);
    }
}
