/*
 * Each AdvanceBatteryStage call moves to the next copied stage and hands it to the matching
 * MenuManager screen, until the list runs out. Sub-batteries are spliced in after the current
 * stage. Configuration stages are skipped over but stay readable through GetConfiguration. All
 * state is static, so only one run exists at a time, and a new Run replaces the current one.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RALNOFEN.Parameters;
using RALNOFEN.Scripting;
using RALNOFEN.Study;
using RALNOFEN.Users;
using Stimuli;

// Runs a battery's stages through MenuManager with one script context; the screen shown at the start
// is pushed and shown again when the run ends or is aborted.
public static class BatteryManager
{
    // Set by every run, and by the scene, since a protocol element starts its battery without one.
    public static MenuManager MenuManager { get; set; }

    // The name of the running battery, which its logs carry; a stage under test runs without one.
    public static string BatteryName { get; private set; }

    /// <summary>
    /// Guards AdvanceBatteryStage and AbortBattery, so calls made with no run only warn or do
    /// nothing.
    /// </summary>
    private static bool running;
    private static List<BatteryStageInfo> stages = new List<BatteryStageInfo>();
    /// <summary>
    /// Starts at -1 so that the first AdvanceBatteryStage lands on index 0.
    /// </summary>
    private static int stageIndex = -1;
    /// <summary>
    /// The same context is passed to every stage of a run and dropped when the run ends.
    /// </summary>
    private static GlobalRuntimeContext scriptContext;
    /// <summary>
    /// Only completed runs started from a protocol report completion to ProtocolManager.
    /// </summary>
    private static bool protocolElement;

    public static void RunBattery(BatteryInfo battery, MenuManager menuManager, bool fromProtocol = false) =>
        Run(battery.Name, battery.Stages, menuManager, fromProtocol);

    public static void RunTestBatteryStage(BatteryStageInfo stage, MenuManager menuManager) =>
        Run(null, new[] { stage }, menuManager, false);

    public static void VisualizeAssessment(AssessmentInfo assessment, MenuManager menuManager)
    {
        // Shows the assessment with a fresh context and starts no run, so the battery state is
        // left as it is.
        menuManager.PushCurrentWindowState();
        menuManager.InitiateVisualization(assessment, new GlobalRuntimeContext());
    }

    private static void Run(string batteryName, IEnumerable<BatteryStageInfo> batteryStages, MenuManager menuManager, bool fromProtocol)
    {
        MenuManager = menuManager;
        BatteryName = batteryName;
        running = true;
        // Copies, so the run never changes the caller's stages.
        stages = batteryStages.Select(x => PropertyGroups.Clone(x)).ToList();
        stageIndex = -1;
        scriptContext = new GlobalRuntimeContext();
        protocolElement = fromProtocol;
        // Pushed before the first stage, so the pop in EndBattery returns to the screen that
        // started the run.
        MenuManager.PushCurrentWindowState();
        AdvanceBatteryStage();
    }

    public static void AdvanceBatteryStage()
    {
        if (!running)
        {
            Debug.LogWarning("AdvanceBatteryStage called with no battery running");
            return;
        }

        stageIndex++;
        // An empty stage list reaches this at once and ends the run as completed.
        if (stageIndex >= stages.Count)
        {
            EndBattery(true);
            return;
        }
        RunStage(stages[stageIndex]);
    }

    public static void AbortBattery()
    {
        if (running)
        {
            EndBattery(false);
        }
    }

    /// <summary>
    /// Returns the first configuration of type T among the run's stages, including spliced
    /// sub-battery stages. If there is none, it returns a new default T; this also happens outside
    /// a run, since stages is then empty.
    /// </summary>
    public static T GetConfiguration<T>() where T : CommonPropertyGroup, IBatteryStageConfiguration, new() =>
        stages.OfType<ConfigurationStageInfo>().Select(x => x.Configuration).OfType<T>().FirstOrDefault() ?? new T();

    private static void EndBattery(bool completed)
    {
        running = false;
        // After this, GetConfiguration returns only default configurations.
        stages = new List<BatteryStageInfo>();
        scriptContext = null;
        MenuManager.PopWindowState();

        // An aborted run, or one not started from a protocol, only returns to the earlier screen.
        // For other statuses from CompleteElement nothing extra is shown, but the player data is
        // still saved.
        if (completed && protocolElement)
        {
            switch (ProtocolManager.CompleteElement())
            {
                case ProtocolStatus.SessionFinished:
                    MenuManager.InitiateLockdown("This session is complete. Thank you!");
                    break;
                case ProtocolStatus.ProtocolFinished:
                    Study.RALNOFENScience.StudyFinished = true;
                    MenuManager.InitiateLockdown("You are finished with the study. Thank you!");
                    break;
            }
            PlayerData.Save();
        }
    }

    private static void RunStage(BatteryStageInfo stage)
    {
        switch (stage)
        {
            case LocalAssessmentStageInfo local:
                RunAssessment(local.AssessmentInfo, local.DisplayText);
                break;
            case SharedAssessmentStageInfo shared:
                RunAssessment(shared.GetAssessment(), shared.DisplayText);
                break;
            case SubBatteryStageInfo subBattery:
                // Inserted right after the current stage, so the sub-battery runs in place before
                // the remaining stages. A name that is not found inserts nothing.
                stages.InsertRange(stageIndex + 1,
                    Serialization.BatterySerialization.GetBattery(subBattery.BatteryName)?.Stages ?? new List<BatteryStageInfo>());
                // Goes straight on to the next stage with no screen shown. A configuration stage
                // does the same.
                AdvanceBatteryStage();
                break;
            case ConfigurationStageInfo _:
                AdvanceBatteryStage();
                break;
            case InstructionsStageInfo instructions:
                MenuManager.InitiateInstructions(instructions, scriptContext);
                break;
            case BreakStageInfo breakStage:
                MenuManager.InitiateBreak(breakStage, scriptContext);
                break;
            case SurveyStageInfo survey:
                MenuManager.InitiateSurvey(survey, scriptContext);
                break;
            case InputStageInfo input:
                MenuManager.InitiateInput(input, scriptContext);
                break;
            case ReportStageInfo report:
                MenuManager.InitiateReport(report, scriptContext);
                break;
            case MatrixReasoningStageInfo matrixReasoning:
                MenuManager.InitiateMatrixReasoning(matrixReasoning, scriptContext);
                break;
            case DogsAndMonkeysStageInfo dogsAndMonkeys:
                MenuManager.InitiateDogsAndMonkeys(dogsAndMonkeys, scriptContext);
                break;
            case CorsiBlocksStageInfo corsiBlocks:
                MenuManager.InitiateCorsiBlocks(corsiBlocks, scriptContext);
                break;
            case Stimuli.Pod.PodInitializationStageInfo pod:
                MenuManager.InitiatePodInitialization(pod, scriptContext);
                break;
            case ACT.Drawing.DrawingBaseStageInfo drawing:
                MenuManager.InitiateDrawingTask(drawing, scriptContext);
                break;
            case ACT.TrailMaking.TrailMakingBaseStageInfo trailMaking:
                MenuManager.InitiateTrailMakingTask(trailMaking, scriptContext);
                break;
            case ACT.WordList.WordListBaseStageInfo wordList:
                MenuManager.InitiateWordListTask(wordList, scriptContext);
                break;
            case ACT.Question.QuestionBaseStageInfo question:
                MenuManager.InitiateQuestionTask(question, scriptContext);
                break;
            default:
                // Any stage type not matched above ends up here and shows an error break naming
                // the stage.
                MenuManager.InitiateErrorBreak($"Unexpected battery stage: {stage.DisplayText}", 6, false, true, scriptContext);
                break;
        }
    }

    private static void RunAssessment(AssessmentInfo assessment, string displayText)
    {
        // A null assessment from either kind of assessment stage shows an error break instead of a
        // task.
        if (assessment == null)
        {
            MenuManager.InitiateErrorBreak($"Assessment not found: {displayText}", 6, false, true, scriptContext);
            return;
        }
        MenuManager.InitiateTask(assessment, scriptContext, assessment.TestingFeatures.GetHideIncomingTransition());
    }
}
