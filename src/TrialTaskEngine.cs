/*
 * Runs trial-based listening tasks as a frame-driven state machine that subclasses adapt.
 * BeginTask prepares the assessment and gets the adaptive algorithm from ReadConfiguration, then
 * builds the stimulus renderer, opens the log and starts the first trial. Update acts only once
 * Time.time reaches stateTimer. It waits for rendered sounds, plays the queued clips with their
 * spacing, and after feedback either moves on or waits for Next. Button clicks end the Response
 * state. StartTrial ends the task once the algorithm reports done, and FocusLost drops all
 * per-task state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LightJson;
using RALNOFEN.Audio;
using RALNOFEN.UI.Panels;
using RALNOFEN.Scripting;
using RALNOFEN.Utility;
using RALNOFEN.Users;
using RALNOFEN.IO;
using RALNOFEN.UI.Dialogs;
using RALNOFEN.Parameters.Algorithms;
using Stimuli;
using Stimuli.PreBuiltNoise;

public abstract class TrialTaskEngine : ModePanel
{
    /// <summary>
    /// Idle, Response and WaitForNext have no Update branch; only clicks move the task out of them.
    /// </summary>
    private enum TaskState
    {
        Idle,
        PreTrial,
        Playing,
        Response,
        Feedback,
        WaitForNext,
        End
    }

    #region Field Declarations

    [SerializeField] private RALNOFENClipPlayer clipPlayer;

    [SerializeField] private Text instructionsText;
    [SerializeField] private Text feedbackText;
    [SerializeField] private Text parameterDisplay;

    [SerializeField] private Button[] responseButtons;
    [SerializeField] private InputField responseField;
    [SerializeField] private Button submitButton;
    [SerializeField] private Button nextButton;
    [SerializeField] private Button quitButton;

    /// <summary>
    /// Shared by every engine for picking target and non-target trials.
    /// </summary>
    protected static readonly System.Random random = new System.Random();
    protected static readonly bool[] singleTarget = { true };

    private AssessmentInfo assessment;
    private GlobalRuntimeContext scriptContext;
    private IBinaryOutcomeAlgorithm algorithm;
    /// <summary>
    /// Built once per task for IntervalCount intervals; each trial rebuilds its sound set through
    /// BuildSet.
    /// </summary>
    private StimulusCollectionRenderer stim;
    /// <summary>
    /// Filled when the sounds are ready; Playing takes one clip per timer expiry.
    /// </summary>
    private Queue<IBGCStream> clips;

    private TaskState taskState = TaskState.Idle;
    /// <summary>
    /// A Time.time deadline; Update does nothing until it passes, whatever the state.
    /// </summary>
    private float stateTimer;
    private string assessmentName = "";
    /// <summary>
    /// The expected response for the current trial, set by NextTrial and passed to Score.
    /// </summary>
    private string target;
    private bool showParams;
    private int trialNum;
    private double taskStartTime;
    private double trialStartTime;
    /// <summary>
    /// Reset to -1 at each trial start and set when the clips are queued for playback.
    /// </summary>
    private double presentationTime;

    #endregion

    #region Engine Rules

    /// <summary>
    /// Returning null makes BeginTask show an error dialog and skip to the next battery stage.
    /// </summary>
    protected abstract IBinaryOutcomeAlgorithm ReadConfiguration(ITaskConfiguration configuration);

    /// <summary>
    /// Returns the expected response and one flag per interval marking which intervals carry the
    /// target; the flags go straight to BuildSet.
    /// </summary>
    protected abstract (string target, bool[] targets) NextTrial();

    /// <summary>
    /// By default the strings must match exactly, case included.
    /// </summary>
    protected virtual bool Score(string response, string target) => response == target;

    /// <summary>
    /// Returning null ignores the click and leaves the trial open, so a subclass can gather a
    /// response over several clicks.
    /// </summary>
    protected virtual string CollectResponse(string clicked) => clicked;

    protected virtual string Instructions => "";
    protected virtual bool SpeaksTarget => false;
    protected virtual int IntervalCount => 1;
    /// <summary>
    /// These durations are in seconds and are added to Time.time for the state deadlines.
    /// </summary>
    protected virtual double InterStimulusInterval => 0.0;
    protected virtual double MinimumStimulusInterval => 0.0;
    protected virtual double FeedbackDuration => 0.5;
    protected virtual double InterTrialInterval => 0.5;
    /// <summary>
    /// When true, the response controls are enabled as soon as playback starts and clicks are
    /// accepted while clips are still playing.
    /// </summary>
    protected virtual bool RespondDuringPlayback => false;
    /// <summary>
    /// When false, the Next button is shown after feedback and the next trial waits for it.
    /// </summary>
    protected virtual bool AutoAdvance => true;

    protected IEnumerable<Button> ResponseButtons => responseButtons;
    protected AssessmentInfo Assessment => assessment;

    #endregion

    private void Awake()
    {
        foreach (Button button in responseButtons)
        {
            // The response is the button name without "Button", e.g. "YesButton" gives "Yes"; the
            // local copy gives each listener its own value.
            string response = button.name.Replace("Button", "");
            button.onClick.AddListener(() => ResponseClicked(response));
        }

        if (submitButton != null)
        {
            // The typed answer is trimmed before it reaches CollectResponse.
            submitButton.onClick.AddListener(() => ResponseClicked(responseField.text.Trim()));
        }

        nextButton.onClick.AddListener(NextClicked);
        quitButton.onClick.AddListener(QuitButtonPressed);
    }

    public void BeginTask(AssessmentInfo assessmentInfo, GlobalRuntimeContext scriptContext)
    {
        this.scriptContext = scriptContext;

        // All later steps work on the object returned by Clone, not on assessmentInfo itself.
        assessment = assessmentInfo.Clone();
        assessment.InitializeParameters(scriptContext);

        algorithm = ReadConfiguration(assessment.TaskConfiguration);
        if (algorithm == null)
        {
            ModalDialog.ShowSimpleModal(ModalDialog.Mode.OK, "Unknown Failure", $"{GetType().Name} received inappropriate Stimulus type.  Report to developer.",
                (_) => { BatteryManager.AdvanceBatteryStage(); });
            return;
        }

        // The sound is constructed after parameters are initialized and before the scripts and the
        // algorithm.
        stim = assessment.StimulusCollection.ConstructSound(IntervalCount);

        assessment.InitializeScripts(scriptContext);
        algorithm.Initialize(0.0);
        assessment.InitializeAssessment();

        trialNum = 0;
        taskStartTime = Epoch.Time;
        // Uses the same log naming as OpenIntervalTaskEngine.
        assessmentName = OpenIntervalTaskEngine.GetLogName(assessment);
        LogManager.CreateNewAssessmentLogFile(assessmentName, assessment.TaskType, assessment, scriptContext.Serialize());

        instructionsText.text = Instructions;
        feedbackText.text = "";
        showParams = assessment.TestingFeatures.GetDisplayParameters();
        parameterDisplay.gameObject.SetActive(showParams);
        // Controls stay disabled until the first trial's clips have played.
        SetResponseActive(false);
        StartTrial();
    }

    private void Update()
    {
        if (Time.time < stateTimer)
        {
            return;
        }

        switch (taskState)
        {
            case TaskState.PreTrial:
                // PreTrial polls each frame until rendering finishes; StartTrial's 0.5 s deadline
                // adds a minimum pause before the check.
                if (!stim.AllSoundsReady)
                {
                    break;
                }

                // A render error is shown once, cleared, and then the whole battery is aborted
                // through Quit.
                if (!string.IsNullOrEmpty(stim.errorReport))
                {
                    ModalDialog.ShowSimpleModal(ModalDialog.Mode.OK, "Stimulus Error", stim.errorReport, null);
                    stim.errorReport = null;
                    Quit();
                }
                else if (stim.cachedExceptions.Count == 0)
                {
                    clips = new Queue<IBGCStream>(stim.GetClips());
                    presentationTime = Epoch.Time;
                    SetResponseActive(RespondDuringPlayback);
                    taskState = TaskState.Playing;
                }
                break;

            case TaskState.Playing:
                // Example: a 0.3 s clip with MinimumStimulusInterval 0.5 and InterStimulusInterval
                // 0.1 and more clips waiting sets the next tick 0.6 s later; the last clip gets no
                // gap, only its 0.5 s.
                if (clips.Count > 0)
                {
                    IBGCStream clip = clips.Dequeue();
                    clipPlayer.PlayStream(clip);
                    stateTimer = Time.time + (float)Math.Max(clip.Duration, MinimumStimulusInterval) +
                        (clips.Count > 0 ? (float)InterStimulusInterval : 0f);
                }
                else
                {
                    // This runs only after the last clip's deadline has passed.
                    SetResponseActive(true);
                    taskState = TaskState.Response;
                }
                break;

            case TaskState.Feedback:
                // Reached once FeedbackDuration plus InterTrialInterval has elapsed after the
                // response.
                feedbackText.text = "";
                if (AutoAdvance)
                {
                    StartTrial();
                }
                else
                {
                    nextButton.gameObject.SetActive(true);
                    taskState = TaskState.WaitForNext;
                }
                break;

            case TaskState.End:
                // Setting Idle first means the battery is advanced only once.
                taskState = TaskState.Idle;
                BatteryManager.AdvanceBatteryStage();
                break;
        }
    }

    private void StartTrial()
    {
        // Completion is checked at the start of each trial, so the final response's feedback still
        // plays out first.
        if (algorithm.IsDone())
        {
            LogManager.LogAssessment(assessmentName, taskStartTime, assessment.PopulateOutputs(scriptContext));
            PlayerData.Save();
            ContinuousClipPlayer.Stop();
            instructionsText.text = "";
            taskState = TaskState.End;
            // A one-second pause before End hands control back to the battery.
            stateTimer = Time.time + 1f;
            return;
        }

        trialStartTime = Epoch.Time;
        presentationTime = -1;
        bool[] targets;
        (target, targets) = NextTrial();
        // The target is passed for speaking only when SpeaksTarget is true; otherwise null.
        stim.BuildSet(targets, SpeaksTarget ? target : null);
        if (showParams)
        {
            parameterDisplay.text = assessment.GetControlledParameterDisplay();
        }
        taskState = TaskState.PreTrial;
        // Gives at least 0.5 s before the PreTrial readiness check runs.
        stateTimer = Time.time + 0.5f;
    }

    private void ResponseClicked(string clicked)
    {
        // Clicks count only in Response, or in Playing when RespondDuringPlayback is set; later
        // clicks land in Feedback and are ignored.
        if (taskState != TaskState.Response && (taskState != TaskState.Playing || !RespondDuringPlayback))
        {
            return;
        }

        string response = CollectResponse(clicked);
        if (response == null)
        {
            return;
        }

        // Stops any clip still playing when the answer arrives during playback.
        clipPlayer.Stop();
        SetResponseActive(false);

        bool correct = Score(response, target);
        LogManager.LogTrial(assessmentName, new JsonObject
        {
            ["Trial"] = trialNum,
            ["Target"] = target,
            ["Response"] = response,
            ["Correct"] = correct,
            ["TrialStartTime"] = trialStartTime,
            ["PresentationTime"] = presentationTime,
            ["ResponseTime"] = Epoch.Time,
            ["Parameters"] = assessment.GetLoggedParameters()
        });
        // Trials are logged from 0, because the counter is incremented after logging.
        trialNum++;
        // The algorithm gets the result before the completion check in the next StartTrial.
        algorithm.SubmitTrialResult(correct);

        if (assessment.TestingFeatures.GetDisplayFeedback())
        {
            feedbackText.text = correct ? "Correct" : "Incorrect";
        }

        taskState = TaskState.Feedback;
        // With the defaults, 0.5 + 0.5 means the feedback text stays up for 1 s before the
        // Feedback branch runs.
        stateTimer = Time.time + (float)(FeedbackDuration + InterTrialInterval);
    }

    private void NextClicked()
    {
        // Next is ignored unless the engine is waiting for it.
        if (taskState == TaskState.WaitForNext)
        {
            nextButton.gameObject.SetActive(false);
            StartTrial();
        }
    }

    private void SetResponseActive(bool active)
    {
        foreach (Button button in responseButtons)
        {
            button.interactable = active;
        }

        if (submitButton != null)
        {
            submitButton.interactable = active;
            if (!active)
            {
                // The typed answer is cleared whenever the controls are disabled.
                responseField.text = "";
            }
        }

        // Any change to the response controls also hides Next.
        nextButton.gameObject.SetActive(false);
    }

    private void QuitButtonPressed()
    {
        ModalDialog.ShowSimpleModal(ModalDialog.Mode.OK_CANCEL, "Confirm Quit", "Are you sure you want to quit the current battery?",
            (ModalDialog.Response response) =>
            {
                if (response == ModalDialog.Response.OK)
                {
                    Quit();
                }
            });
    }

    private void Quit()
    {
        // Setting Idle halts the state machine before the battery is aborted, not advanced.
        clipPlayer.Stop(false);
        ContinuousClipPlayer.Stop();
        taskState = TaskState.Idle;
        PlayerData.Save();
        BatteryManager.AbortBattery();
    }

    public override void FocusLost()
    {
        // Idle keeps Update from touching the references cleared below; BeginTask must run again
        // before the next task.
        taskState = TaskState.Idle;
        clipPlayer.Clear();
        ContinuousClipPlayer.Clear();
        assessment?.Cleanup();
        assessment = null;
        algorithm = null;
        stim = null;
        clips = null;
    }
}
