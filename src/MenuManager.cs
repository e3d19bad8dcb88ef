/*
 * Routes the app between full-screen panels. Each WindowState is mapped to one serialized panel or
 * task engine by GetModePanel, and SetWindowState hands that panel to the panel manager with a
 * show mode. PushWindowState and PopWindowState keep a history stack so editors can go back to
 * where they were opened from, while the Initiate methods used during a session switch panels
 * without touching that stack. On startup it shows the settings panel, may warn about
 * recalibration, then checks the server version and, when online with an accepted version, uploads
 * log files while a status panel shows progress. currentWindowState and windowStack are the shared
 * state that every transition reads or changes.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;

public class MenuManager : MonoBehaviour 
{
    /// <summary>
    /// Every value here has a case in GetModePanel. A new value needs one too, or SetWindowState
    /// logs an error and passes null to the panel manager.
    /// </summary>
    public enum WindowState
    {
        Title,
        Battery,
        Assessments,
        QAAQTask,
        QCCQTask,
        SRTask,
        DSITask,
        DigitSequenceTask,
        DialTask,
        YesNoTask,
        OpenInvervalTask,
        REABXTask,
        Settings,
        Manage,
        ViewReports,
        Break,
        Input,
        Survey,
        Instructions,
        Report,
        Visualization,
        MatrixReasoning,
        DogsAndMonkeys,
        CorsiBlocks,
        DrawingTask,
        TrailMakingTask,
        WordListTask,
        QuestionTask,
        PodInitialization,
        CustomSelectionTask,
        PipesTask,
    }
    
    /// <summary>
    /// Each of these is returned as a ModePanel by GetModePanel, so their types must convert to
    /// ModePanel. The Initiate methods also call into them directly.
    /// </summary>
    [Header("Engine References")]
    [SerializeField] private RALNOFEN.UI.Panels.ModePanelManager panelManager;
    [SerializeField] private RALNOFENScienceUserIDMenu titleScreenManager;
    [SerializeField] private ManagePanelUI managePanelUI;
    [SerializeField] private ViewReportsPanelUI viewReportsPanelUI;
    [SerializeField] private AssessmentSettingsUI assessmentSettingsUI;
    [SerializeField] private BatteryCustomizationUI batteryCustomizationUI;
    [SerializeField] private BreakPanelUI breakPanelUI;
    [SerializeField] private QAAQTaskEngine qaaqTaskEngine;
    [SerializeField] private QCCQTaskEngine qccqTaskEngine;
    [SerializeField] private SpatialReleaseEngine spatialReleaseTaskEngine;
    [SerializeField] private DichoticSentencesTaskEngine dichoticSentencesEngine;
    [SerializeField] private DigitSequenceEngine digitSequenceEngine;
    [SerializeField] private DialTaskEngine dialTaskEngine;
    [SerializeField] private YesNoTaskEngine yesNoTaskEngine;
    [SerializeField] private OpenIntervalTaskEngine openIntervalTaskEngine;
    [SerializeField] private SwipeTaskEngine _REABXTaskEngine;
    [SerializeField] private SettingsInnerPanel settingsMenu;
    [SerializeField] private InputPanelUI inputPanelUI;
    [SerializeField] private SurveyPanelUI surveyPanelUI;
    [SerializeField] private ReportPanelUI reportPanelUI;
    [SerializeField] private InstructionsPanelUI instructionsPanelUI;
    [SerializeField] private VisualizationPanelUI visualizationPanelUI;
    [SerializeField] private Cognitive.MatrixReasoning.MatrixReasoningEngine matrixReasoningEngine;
    [SerializeField] private Cognitive.DogsAndMonkeys.DogsAndMonkeysEngine dogsAndMonkeysEngine;
    [SerializeField] private Cognitive.CorsiBlocks.NeoCorsiBlocksEngine corsiBlocksEngine;
    [SerializeField] private DrawingTaskEngine drawingTaskEngine;
    [SerializeField] private TrailMakingTaskEngine trailMakingEngine;
    [SerializeField] private WordListTaskEngine wordListEngine;
    [SerializeField] private QuestionTaskEngine questionTaskEngine;
    [SerializeField] private Pod.PodInitializationPanelUI podInitializationPanelUI;
    [SerializeField] private CustomSelectionTaskEngine customSelectionTaskEngine;
    [SerializeField] private PipesTaskEngine pipesTaskEngine;
    
    /// <summary>
    /// Awake initializes both dialogs. The status panel is shown during the version check and the
    /// uploads, and is hidden when either one ends.
    /// </summary>
    [Header("Modals")]
    [SerializeField] private RALNOFEN.UI.Dialogs.ModalDialog modalDialog;
    [SerializeField] private RALNOFEN.UI.Dialogs.ModalListDialog modalListDialog;
    [SerializeField] private RALNOFEN.MonoUtility.StatusPanel statusPanel;

    /// <summary>
    /// History of states to go back to. PushWindowState and PushCurrentWindowState add to it,
    /// PopWindowState takes from it and ClearWindowStack empties it. SetWindowState and the
    /// Initiate methods leave it as it is.
    /// </summary>
    private readonly Stack<WindowState> windowStack = new Stack<WindowState>();

    /// <summary>
    /// Holds the state last passed to SetWindowState, or the one Start sets. Push methods save this
    /// value, so it must match the panel actually shown, or a later pop returns to the wrong panel.
    /// </summary>
    private WindowState currentWindowState;

    /// <summary>
    /// Awake runs before Start, so both dialogs are initialized before Start can show the
    /// recalibration modal. GetComponent returns null when this GameObject has no RectMask2D, and
    /// the next line would then throw.
    /// </summary>
    private void Awake ()
    {
        // Enable RectMask2D
        GetComponent<RectMask2D>().enabled = true;
        
        modalDialog.Initialize();
        modalListDialog.Initialize();
    }

    private void Start ()
    {
        // Set by hand because ImmediatePanelSet bypasses SetWindowState. Without this line the
        // field would keep the enum default Title, and the first push would save Title instead of
        // Settings.
        currentWindowState = WindowState.Settings;
        panelManager.ImmediatePanelSet(settingsMenu);

        // The flag is cleared before the modal is shown. CheckVersion then runs from the dialog
        // callback, and the return skips the direct call below, so CheckVersion runs once on
        // either path.
        if (RALNOFEN.Audio.Calibration.RecalibrationNeeded)
        {
            RALNOFEN.Audio.Calibration.RecalibrationNeeded = false;
            RALNOFEN.UI.Dialogs.ModalDialog.ShowSimpleModal(
                RALNOFEN.UI.Dialogs.ModalDialog.Mode.Yes,
                "Recalibration", 
                "The calibration procedures and data have changed. It is recommended you recalibrate.",
            (RALNOFEN.UI.Dialogs.ModalDialog.Response response) =>
            {
                CheckVersion();
            });
            return;
        }
        
        CheckVersion();
    }

    private void CheckVersion()
    {
        statusPanel.gameObject.SetActive(true);
        // The callback has three outcomes. If the version is valid and the device is online, the
        // panel stays up and the uploads run. If the version is valid but the device is offline,
        // the panel is hidden and nothing more runs. If the version is invalid, the panel is
        // hidden and the update modal opens with a null callback, so nothing follows it.
        RALNOFEN.Web.AWSServer.UsingAcceptedServerVersion(statusPanel, (bool internet, bool validServerVersion) =>
        {
            if (validServerVersion)
            {
                if (internet)
                {
                    HandleUploads();
                }
                else
                {
                    statusPanel.gameObject.SetActive(false);
                }
            }
            else
            {
                statusPanel.gameObject.SetActive(false);
                RALNOFEN.UI.Dialogs.ModalDialog.ShowSimpleModal(
                    RALNOFEN.UI.Dialogs.ModalDialog.Mode.Yes,
                    "Please Update", 
                    "App version is no longer supported. Please update.",
                null);
            }
        });
    }

    /// <summary>
    /// This is the general purpose WindowState changer. It is used to tell the game to go from
    /// the current window state to the specified <see cref="WindowState"/> modal.
    /// This function is the heart of the WindowState and it's prefix variants.
    /// </summary>
    /// <param name="state"> The dsired <see cref="WindowState"/></param>
    /// <param name="mode"> The <see cref="RALNOFEN.UI.Panels.ShowPanelMode"/></param>
    public void SetWindowState (WindowState state, RALNOFEN.UI.Panels.ShowPanelMode mode = RALNOFEN.UI.Panels.ShowPanelMode.LinkedShow)
    {
        // The field is updated before the panel switch. It therefore names the target state even
        // when GetModePanel returns null for it.
        currentWindowState = state;
        panelManager.SetPanelActive (GetModePanel (state), mode);
    }

    /// <summary>
    /// Triggers a transition of the <see cref="WindowState"/>.
    /// </summary>
    /// <param name="state">The new <see cref="WindowState"/> to transit to.</param>
    public void PushWindowState (WindowState state)
    {
        // Saves the state being left, then shows the new one with LinkedPush. For example, from
        // Settings, PushWindowState(Battery) leaves the stack as [Settings] with Battery current.
        // PopWindowState then shows Settings again with LinkedPop.
        windowStack.Push (currentWindowState);
        SetWindowState (state, RALNOFEN.UI.Panels.ShowPanelMode.LinkedPush);
    }

    /// <summary>
    /// <para>
    /// Can be used to add the current window state to the stack without making a transition.
    /// </para>
    /// </summary>
    public void PushCurrentWindowState ()
    {
        // Use this before a SetWindowState or Initiate call, which do not push. A later
        // PopWindowState then comes back to the state saved here.
        windowStack.Push(currentWindowState);
    }

    public void PushBatteryToEditor (string batteryName)
    {
        // The battery editor is pushed first and filled afterwards. The assessment editors below
        // load their data first and push after it.
        PushWindowState (WindowState.Battery);
        batteryCustomizationUI.FillSelectedBattery (batteryName);
    }

    public void PushSharedAssessmentToEditor (Stimuli.AssessmentInfo assessment)
    {
        // Loading before the push means the panel already has its content when the transition
        // starts.
        assessmentSettingsUI.LoadAssessmentInfo(assessment);
        PushWindowState(WindowState.Assessments);
    }

    public void PushLocalAssessmentToEditor (Stimuli.LocalAssessmentStageInfo localAssessmentStageInfo)
    {
        assessmentSettingsUI.LoadLocalAssessmentInfo (localAssessmentStageInfo);
        PushWindowState (WindowState.Assessments);
    }
    
    /// <summary>
    /// Like the other Initiate methods, this uses SetWindowState with LinkedTransposition and does
    /// not push. A PopWindowState afterwards goes to the last pushed state, not to the stage shown
    /// before this one.
    /// </summary>
    public void InitiateInstructions (Stimuli.InstructionsStageInfo instructionsStageInfo, RALNOFEN.Scripting.GlobalRuntimeContext scriptContext)
    {
        instructionsPanelUI.ShowInstructions(instructionsStageInfo, scriptContext);
        SetWindowState(WindowState.Instructions, RALNOFEN.UI.Panels.ShowPanelMode.LinkedTransposition);
    }

    public void InitiateSurvey (Stimuli.SurveyStageInfo surveyStageInfo, RALNOFEN.Scripting.GlobalRuntimeContext scriptContext)
    {
        surveyPanelUI.StartSurvey (surveyStageInfo, scriptContext);
        SetWindowState (WindowState.Survey, RALNOFEN.UI.Panels.ShowPanelMode.LinkedTransposition);
    }

    public void InitiateVisualization (Stimuli.AssessmentInfo assessmentInfo, RALNOFEN.Scripting.GlobalRuntimeContext scriptContext)
    {
        // Unlike instructions and survey, the panel is switched first and filled second. The
        // Drawing, TrailMaking, WordList and Question tasks below follow the same order.
        SetWindowState (WindowState.Visualization, RALNOFEN.UI.Panels.ShowPanelMode.LinkedTransposition);
        visualizationPanelUI.ShowVisualization (assessmentInfo, scriptContext);
    }

    public void InitiateMatrixReasoning (Stimuli.MatrixReasoningStageInfo matrixReasoningStageInfo, RALNOFEN.Scripting.GlobalRuntimeContext scriptContext)
    {
        matrixReasoningEngine.PrepareMRAssessment(matrixReasoningStageInfo, scriptContext);
        SetWindowState (WindowState.MatrixReasoning, RALNOFEN.UI.Panels.ShowPanelMode.LinkedTransposition);
    }

    public void InitiateDogsAndMonkeys (Stimuli.DogsAndMonkeysStageInfo dogsAndMonkeysStageInfo, RALNOFEN.Scripting.GlobalRuntimeContext scriptContext)
    {
        dogsAndMonkeysEngine.PrepareAssessment(dogsAndMonkeysStageInfo, scriptContext);
        SetWindowState(WindowState.DogsAndMonkeys, RALNOFEN.UI.Panels.ShowPanelMode.LinkedTransposition);
    }

    public void InitiateCorsiBlocks(Stimuli.CorsiBlocksStageInfo corsiBlocksStageInfo, RALNOFEN.Scripting.GlobalRuntimeContext scriptContext)
    {
        corsiBlocksEngine.PrepareAssessment(corsiBlocksStageInfo, scriptContext);
        SetWindowState(WindowState.CorsiBlocks, RALNOFEN.UI.Panels.ShowPanelMode.LinkedTransposition);
    }

    public void InitiateDrawingTask (ACT.Drawing.DrawingBaseStageInfo stageInfo, RALNOFEN.Scripting.GlobalRuntimeContext scriptContext)
    {
        SetWindowState(WindowState.DrawingTask, RALNOFEN.UI.Panels.ShowPanelMode.LinkedTransposition);
        drawingTaskEngine.BeginTask (stageInfo);
    }

    public void InitiateTrailMakingTask (ACT.TrailMaking.TrailMakingBaseStageInfo stageInfo, RALNOFEN.Scripting.GlobalRuntimeContext scriptContext)
    {
        SetWindowState(WindowState.TrailMakingTask, RALNOFEN.UI.Panels.ShowPanelMode.LinkedTransposition);
        trailMakingEngine.BeginTask(stageInfo, scriptContext);
    }

    public void InitiateWordListTask (ACT.WordList.WordListBaseStageInfo stageInfo, RALNOFEN.Scripting.GlobalRuntimeContext scriptContext)
    {
        SetWindowState(WindowState.WordListTask, RALNOFEN.UI.Panels.ShowPanelMode.LinkedTransposition);
        wordListEngine.BeginTask(stageInfo);
    }

    public void InitiateQuestionTask (ACT.Question.QuestionBaseStageInfo stageInfo, RALNOFEN.Scripting.GlobalRuntimeContext scriptContext)
    {
        SetWindowState(WindowState.QuestionTask, RALNOFEN.UI.Panels.ShowPanelMode.LinkedTransposition);
        questionTaskEngine.BeginTask(stageInfo, scriptContext);
    }
    
    public void InitiateTask (Stimuli.AssessmentInfo assessment, RALNOFEN.Scripting.GlobalRuntimeContext scriptContext, bool hideTransition)
    {
        // hideTransition chooses LinkedInstantSwitch instead of LinkedTransposition. The choice
        // only affects the cases that open a task panel; the error cases go through
        // InitiateErrorBreak, which always uses LinkedTransposition.
        RALNOFEN.UI.Panels.ShowPanelMode mode = hideTransition? RALNOFEN.UI.Panels.ShowPanelMode.LinkedInstantSwitch : RALNOFEN.UI.Panels.ShowPanelMode.LinkedTransposition;
        // Each supported TaskType opens the matching task panel and then starts its engine. Types
        // with no engine here end in an error break instead.
        switch (assessment.TaskType)
        {
            case TaskType._4I2C:
                // These two interval types show an error break rather than a task. The break gets
                // duration 6, automaticallyEnd false and allowSkip true.
                InitiateErrorBreak($"Four Interval Choice Tasks\n\nNot Yet Fully Implemented: {assessment.Name}", 6, false, true, scriptContext);
                break;
            case TaskType._3I2A:
                InitiateErrorBreak($"Three Interval Tasks\n\nNot Yet Fully Implemented: {assessment.Name}", 6, false, true, scriptContext);
                break;
            case TaskType._4I2A:
                // In each task case, SetWindowState comes before BeginTask, so the engine's panel
                // is already the target of the transition when the task starts.
                SetWindowState(WindowState.QAAQTask, mode);
                qaaqTaskEngine.BeginTask(assessment, scriptContext);
                break;
            case TaskType.CRMGrid:
                SetWindowState(WindowState.SRTask, mode);
                spatialReleaseTaskEngine.BeginTask(assessment, scriptContext);
                break;
            case TaskType.CRMPipes:
                SetWindowState(WindowState.PipesTask, mode);
                pipesTaskEngine.BeginTask(assessment, scriptContext);
                break;
            case TaskType.REABX:
                SetWindowState(WindowState.REABXTask, mode);
                _REABXTaskEngine.BeginTask(assessment, scriptContext);
                break;
            case TaskType.DSI:
                SetWindowState(WindowState.DSITask, mode);
                dichoticSentencesEngine.BeginTask(assessment, scriptContext);
                break;
            case TaskType.DigitSequence:
                SetWindowState(WindowState.DigitSequenceTask, mode);
                digitSequenceEngine.BeginTask(assessment, scriptContext);
                break;
            case TaskType.DialTask:
                SetWindowState(WindowState.DialTask, mode);
                dialTaskEngine.BeginTask(assessment, scriptContext);
                break;
            case TaskType.YesNo:
                SetWindowState(WindowState.YesNoTask, mode);
                yesNoTaskEngine.BeginTask(assessment, scriptContext);
                break;
            case TaskType.OpenInterval:
                SetWindowState(WindowState.OpenInvervalTask, mode);
                openIntervalTaskEngine.BeginTask(assessment, scriptContext);
                break;
            case TaskType.CustomSelection:
                SetWindowState(WindowState.CustomSelectionTask, mode);
                customSelectionTaskEngine.BeginTask(assessment, scriptContext);
                break;
            default:
                // The message is logged here and again by InitiateErrorBreak, which logs its own
                // break text as an error.
                Debug.LogError($"Unexpected TaskType: {assessment.TaskType}");
                InitiateErrorBreak($"Unexpected TaskType ({assessment.TaskType}) for Task: {assessment.Name}", 6, false, true, scriptContext);
                break;
        }
    }
    
    /// <summary>
    /// Reuses the Instructions panel with the fixed title "Session Completed" and the caller's
    /// message. Like the other Initiate methods, it does not push.
    /// </summary>
    public void InitiateLockdown(string message)
    {
        instructionsPanelUI.ShowLockdown("Session Completed", message);
        SetWindowState(WindowState.Instructions, RALNOFEN.UI.Panels.ShowPanelMode.LinkedTransposition);
    }

    public void InitiateBreak(Stimuli.BreakStageInfo breakStageInfo, RALNOFEN.Scripting.GlobalRuntimeContext scriptContext)
    {
        breakPanelUI.StartBreak(breakStageInfo, scriptContext);
        SetWindowState(WindowState.Break, RALNOFEN.UI.Panels.ShowPanelMode.LinkedTransposition);
    }

    /// <summary>
    /// Same as the stage-info overload, but the caller passes the text, duration and end and skip
    /// options directly.
    /// </summary>
    public void InitiateBreak(string breakText, int breakDuration, bool automaticallyEnd, bool allowSkip, RALNOFEN.Scripting.GlobalRuntimeContext scriptContext)
    {
        breakPanelUI.StartBreak(breakText, breakDuration, automaticallyEnd, allowSkip, scriptContext);
        SetWindowState(WindowState.Break, RALNOFEN.UI.Panels.ShowPanelMode.LinkedTransposition);
    }
    
    /// <summary>
    /// Behaves like the InitiateBreak overload above but also logs the text as an error.
    /// InitiateTask uses it for task types it cannot run.
    /// </summary>
    public void InitiateErrorBreak(string breakText, int breakDuration, bool automaticallyEnd, bool allowSkip, RALNOFEN.Scripting.GlobalRuntimeContext scriptContext)
    {
        breakPanelUI.StartBreak(breakText, breakDuration, automaticallyEnd, allowSkip, scriptContext);
        Debug.LogError($"Error break initiated with message: {breakText}");
        SetWindowState(WindowState.Break, RALNOFEN.UI.Panels.ShowPanelMode.LinkedTransposition);
    }

    public void InitiatePodInitialization(Stimuli.Pod.PodInitializationStageInfo podInitializationStageInfo, RALNOFEN.Scripting.GlobalRuntimeContext scriptContext)
    {
        podInitializationPanelUI.StartPodInitialization(podInitializationStageInfo, scriptContext);
        SetWindowState(WindowState.PodInitialization, RALNOFEN.UI.Panels.ShowPanelMode.LinkedTransposition);
    }

    public void InitiateInput(Stimuli.InputStageInfo inputStageInfo, RALNOFEN.Scripting.GlobalRuntimeContext scriptContext)
    {
        inputPanelUI.StartInput(inputStageInfo, scriptContext);
        SetWindowState(WindowState.Input, RALNOFEN.UI.Panels.ShowPanelMode.LinkedTransposition);
    }

    public void InitiateReport(Stimuli.ReportStageInfo reportStageInfo, RALNOFEN.Scripting.GlobalRuntimeContext scriptContext)
    {
        reportPanelUI.ShowReport(reportStageInfo, scriptContext);
        SetWindowState(WindowState.Report, RALNOFEN.UI.Panels.ShowPanelMode.LinkedTransposition);
    }

    /// <summary>
    /// <para>Triggers a transition to the top <see cref="WindowState"/> in the stack.</para> 
    /// </summary>
    public void PopWindowState ()
    {
        // On an empty stack nothing happens, and the current state and panel stay as they are.
        // Otherwise the saved state is removed and shown with LinkedPop.
        if (windowStack.Count > 0)
            SetWindowState (windowStack.Pop (), RALNOFEN.UI.Panels.ShowPanelMode.LinkedPop);
    }

    /// <summary>
    /// <para>Clears the window stack, removing any history</para>
    /// </summary>
    public void ClearWindowStack ()
    {
        // Only the history is removed; the current panel and currentWindowState stay. Until
        // something is pushed again, PopWindowState does nothing.
        windowStack.Clear();
    }

    /// <summary>
    /// Maps a state to its serialized panel. A state with no case logs an error and returns null,
    /// and SetWindowState passes that null on to SetPanelActive.
    /// </summary>
    private RALNOFEN.UI.Panels.ModePanel GetModePanel (WindowState state)
    {
        switch (state)
        {
            case WindowState.Title: return titleScreenManager;
            case WindowState.Manage: return managePanelUI;
            case WindowState.ViewReports: return viewReportsPanelUI;
            case WindowState.Battery: return batteryCustomizationUI;
            case WindowState.Assessments: return assessmentSettingsUI;
            case WindowState.QAAQTask: return qaaqTaskEngine;
            case WindowState.QCCQTask: return qccqTaskEngine;
            case WindowState.SRTask: return spatialReleaseTaskEngine;
            case WindowState.DSITask: return dichoticSentencesEngine;
            case WindowState.DigitSequenceTask: return digitSequenceEngine;
            case WindowState.DialTask: return dialTaskEngine;
            case WindowState.YesNoTask: return yesNoTaskEngine;
            case WindowState.OpenInvervalTask: return openIntervalTaskEngine;
            case WindowState.REABXTask: return _REABXTaskEngine;
            case WindowState.Settings: return settingsMenu;
            case WindowState.Break: return breakPanelUI;
            case WindowState.Input: return inputPanelUI;
            case WindowState.Survey: return surveyPanelUI;
            case WindowState.Instructions: return instructionsPanelUI;
            case WindowState.Report: return reportPanelUI;
            case WindowState.Visualization: return visualizationPanelUI;
            case WindowState.MatrixReasoning: return matrixReasoningEngine;
            case WindowState.DogsAndMonkeys: return dogsAndMonkeysEngine;
            case WindowState.CorsiBlocks: return corsiBlocksEngine;
            case WindowState.DrawingTask: return drawingTaskEngine;
            case WindowState.TrailMakingTask: return trailMakingEngine;
            case WindowState.WordListTask: return wordListEngine;
            case WindowState.QuestionTask: return questionTaskEngine;
            case WindowState.CustomSelectionTask: return customSelectionTaskEngine;
            case WindowState.PipesTask: return pipesTaskEngine;
            case WindowState.PodInitialization: return podInitializationPanelUI;
        }
        Debug.LogError (String.Format ("Unsupported WindowState: {0}", state));
        return null;
    }

    private void ReportRemainingFiles (int remainingFiles)
    {
        // Called through the Progress<int> built in HandleUploads. Progress<T> runs its handler on
        // the synchronization context captured when it was created, here the one current when
        // HandleUploads started.
        statusPanel.Status = $"Remaining Files: {remainingFiles}";
    }

    private void ReportUserName (string username)
    {
        // Prefixes the name with the current stage. For example, username "user01" during the
        // upload gives the title "Uploading user01".
        statusPanel.Title = uploadStage + " " + username;
    }

    /// <summary>
    /// Starts empty and is set in HandleUploads before MigrateFiles is called. Title reports made
    /// before that would begin with a single space.
    /// </summary>
    private string uploadStage = "";

    /// <summary>
    /// async void, so CheckVersion's callback returns as soon as MigrateFiles first yields. The
    /// status panel stays visible until the awaited migration completes.
    /// </summary>
    private async void HandleUploads()
    {
        var userProgress = new Progress<string>(ReportUserName);
        var countProgress = new Progress<int>(ReportRemainingFiles);
        // Set before the migration starts, so every username report gets the prefix.
        uploadStage = "Uploading";
        // The migration data is built from three fixed strings. Both progress reporters and
        // ApplicationData.Name are passed along with it, so name and count updates reach the
        // status panel while files upload.
        await RALNOFEN.Utility.LogFilesTos3.MigrateFiles(RALNOFEN.Users.PlayerData.GetMigrationData(
            "PushLogs", "Organization", "Study"), userProgress, countProgress, ApplicationData.Name);
        statusPanel.gameObject.SetActive(false);
    }
}
