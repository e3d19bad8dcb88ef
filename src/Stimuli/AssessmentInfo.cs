using System;
using System.Globalization;
using System.Linq;
using LightJson;
using RALNOFEN.Parameters;
using RALNOFEN.Scripting;

namespace Stimuli
{
    /// <summary>
    /// A complete assessment: what task runs, the stimuli it plays and the testing switches.
    /// </summary>
    [PropertyChoiceTitle("Assessment", "")]
    [StringFieldDisplay("Name", "Name", "")]
    public class AssessmentInfo : CommonPropertyGroup
    {
        [DisplayInputField("Name")]
        public string Name { get; set; }

        [AppendSelection(
            typeof(OpenIntervalTask),
            typeof(FourInterval),
            typeof(FourIntervalChoice),
            typeof(ThreeInterval),
            typeof(CRMGrid),
            typeof(CRMPipes),
            typeof(SwipeTask),
            typeof(DichoticSentencesTask),
            typeof(DigitSequenceTask),
            typeof(DialTask),
            typeof(YesNoTask),
            typeof(CustomSelectionTask))]
        public ITaskConfiguration TaskConfiguration { get; set; }

        [AppendSelection(typeof(StimulusCollection))]
        public StimulusCollection StimulusCollection { get; set; }

        [AppendSelection(typeof(TestingFeatures))]
        public ITestingFeatures TestingFeatures { get; set; }

        public TaskType TaskType => TaskConfiguration.GetTaskType();

        private readonly Random random = new Random();

        /// <summary>
        /// Builds whichever parts are missing, e.g. in a group read from a file written without
        /// them.
        /// </summary>
        public void BuildPartialPropertyGroup()
        {
            AssessmentInfo full = new AssessmentInfo();
            TaskConfiguration = TaskConfiguration ?? full.TaskConfiguration;
            StimulusCollection = StimulusCollection ?? full.StimulusCollection;
            TestingFeatures = TestingFeatures ?? full.TestingFeatures;
            ((IPropertyGroup)TaskConfiguration).SetParent(this);
            ((IPropertyGroup)StimulusCollection).SetParent(this);
            ((IPropertyGroup)TestingFeatures).SetParent(this);
        }

        public AssessmentInfo Clone() => PropertyGroups.Clone(this);

        /// <summary>
        /// Every randomizer of the assessment draws from one generator for the run.
        /// </summary>
        public void InitializeParameters(GlobalRuntimeContext scriptContext)
        {
            InitializeRandomizers(() => random);
        }

        /// <summary>
        /// A value that an earlier stage put in the context under the title of one of the
        /// assessment's fields (e.g. "TaskConfiguration > Algorithm > Max Trials") replaces it.
        /// </summary>
        public void InitializeScripts(GlobalRuntimeContext scriptContext)
        {
            foreach (PropertyField field in PropertyGroups.GetFields(this))
            {
                if (scriptContext.HasValue(field.Title))
                {
                    field.Text = Convert.ToString(scriptContext.GetValue(field.Title), CultureInfo.InvariantCulture);
                }
            }
        }

        public void InitializeAssessment()
        {
            InitiatePhase(GenerationPhase.Task);
        }

        /// <summary>
        /// Draws the randomized values that change with this phase. StimulusCollection.InitiatePhase
        /// forwards here, so this must not call it back.
        /// </summary>
        public void InitiatePhase(GenerationPhase phase)
        {
            PropertyGroups.InitiatePhase(this, phase);
        }

        public string GetControlledParameterDisplay() =>
            string.Join("\n", PropertyGroups.ControlledValues(this).Select(x => $"{x.Key}: {x.Value:0.###}"));

        public JsonObject GetLoggedParameters()
        {
            JsonObject parameters = new JsonObject();
            foreach (var value in PropertyGroups.ControlledValues(this))
            {
                parameters[value.Key] = value.Value;
            }
            return parameters;
        }

        /// <summary>
        /// Writes the final controlled values to the context, under "<Name>.<title>", and returns
        /// them for the log.
        /// </summary>
        public JsonArray PopulateOutputs(GlobalRuntimeContext scriptContext)
        {
            JsonArray outputs = new JsonArray();
            foreach (var value in PropertyGroups.ControlledValues(this))
            {
                scriptContext.SetValue($"{Name}.{value.Key}", value.Value);
                outputs.Add(new JsonObject { ["Name"] = value.Key, ["Value"] = value.Value });
            }
            return outputs;
        }

        /// <summary>
        /// A run's state lives in the engine's clone, which the engine then drops; nothing else is
        /// held to release.
        /// </summary>
        public void Cleanup()
        {
        }
    }
}
