/*
 * Holds one assessment, made of a name, a task configuration, a stimulus collection and testing
 * features, and the steps run against it. InitializeParameters hands the stimulus collection's
 * randomizers one generator, InitializeScripts overwrites fields from script context values, and
 * InitiatePhase drives the generation phases. After a run, the same ControlledValues pairs are
 * read out three ways: as display text, as a logged JSON object, and as outputs that are also
 * written back to the context.
 */
using System;
using System.Globalization;
using System.Linq;
using LightJson;
using RALNOFEN.Parameters;
using RALNOFEN.Scripting;

namespace Stimuli
{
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

        /// <summary>
        /// Reads through TaskConfiguration, so it needs one to be set.
        /// </summary>
        public TaskType TaskType => TaskConfiguration.GetTaskType();

        /// <summary>
        /// Lives as long as this object, so repeated InitializeParameters calls hand out the same
        /// generator and continue its sequence.
        /// </summary>
        private readonly Random random = new Random();

        // The constructor already builds every part.
        public void BuildPartialPropertyGroup()
        {
        }

        public AssessmentInfo Clone() => PropertyGroups.Clone(this);

        // Every randomizer of the assessment draws from one generator for the run.
        public void InitializeParameters(GlobalRuntimeContext scriptContext) => StimulusCollection.InitializeAllRandomizers(() => random);

        // A context value under a field's title (e.g. "TaskConfiguration > Algorithm > Max Trials") replaces it.
        public void InitializeScripts(GlobalRuntimeContext scriptContext)
        {
            foreach (PropertyField field in PropertyGroups.GetFields(this))
            {
                if (scriptContext.HasValue(field.Title))
                {
                    // Invariant culture keeps numbers such as 0.5 written as "0.5" rather than
                    // "0,5", whatever the device's locale.
                    field.Text = Convert.ToString(scriptContext.GetValue(field.Title), CultureInfo.InvariantCulture);
                }
            }
        }

        public void InitializeAssessment() => InitiatePhase(GenerationPhase.Task);

        // StimulusCollection.InitiatePhase forwards here, so this must not call it back.
        public void InitiatePhase(GenerationPhase phase) => PropertyGroups.InitiatePhase(this, phase);

        /// <summary>
        /// The "0.###" format keeps at most three decimals and drops trailing zeros, so a numeric
        /// 62.34567 shows as "Level: 62.346" and 60 as "Level: 60".
        /// </summary>
        public string GetControlledParameterDisplay() =>
            string.Join("\n", PropertyGroups.ControlledValues(this).Select(x => $"{x.Key}: {x.Value:0.###}"));

        public JsonObject GetLoggedParameters()
        {
            JsonObject parameters = new JsonObject();
            foreach (var value in PropertyGroups.ControlledValues(this))
            {
                // Keys are the same titles used in the display; a repeated key keeps the last
                // value.
                parameters[value.Key] = value.Value;
            }
            return parameters;
        }

        // The final controlled values go to the context under "<Name>.<title>".
        public JsonArray PopulateOutputs(GlobalRuntimeContext scriptContext)
        {
            JsonArray outputs = new JsonArray();
            foreach (var value in PropertyGroups.ControlledValues(this))
            {
                scriptContext.SetValue($"{Name}.{value.Key}", value.Value);
                // The returned entries keep the bare title, without the assessment-name prefix
                // used for the context key; for Name "Pitch" the context gets "Pitch.Level" and
                // the entry "Level".
                outputs.Add(new JsonObject { ["Name"] = value.Key, ["Value"] = value.Value });
            }
            return outputs;
        }

        // A run's state lives in the engine's clone, which the engine then drops.
        public void Cleanup()
        {
        }
    }
}
