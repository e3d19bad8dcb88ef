/*
 * Runs an open-interval listening task as a per-frame state machine: after a pre-stimulus wait,
 * one target stimulus plays and the listener has a response window in which to press the task
 * button. Update polls timers and readiness for the current TaskState and requests a change
 * through newTaskState. HandleTaskTransition applies that change and runs the new state's entry
 * actions. BeginTask must run first to set up the assessment, stimulus renderer and algorithm.
 * Each trial is logged, hits and timeouts are reported to the algorithm, and once it is done
 * results are logged and the battery advances.
 */
using System;
using System.Linq;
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
using RALNOFEN.Parameters;
using RALNOFEN.Parameters.Algorithms;
using Stimuli;
using Stimuli.PreBuiltNoise;

public class OpenIntervalTaskEngine : ModePanel
{
	/// <summary>
	/// MAX is a sentinel: newTaskState holds it whenever no transition is pending.
	/// </summary>
	public enum TaskState
	{
		Menu,
		PreStimulusInterval,
		ResponseWindow,
		Feedback,
		PostTaskDelay,
		PostTrialCleanup,
		ErrorFeedback,
		MAX
	}

	#region Field Declarations

	// Startup Vars
	[Header("Engine References")]
	[SerializeField] private RALNOFENClipPlayer clipPlayer;

	// Display Vars
	[Header("Task Displays")]

	[SerializeField]
	private Text ParameterDisplay = null;

	[SerializeField]
	private Text instructionsText = null;

	[SerializeField]
	private Image responseLightNeutral = null;

	[SerializeField]
	private Image responseLightIlluminated = null;

	[SerializeField]
	private Text errorText = null;

	[SerializeField]
	private GameObject errorTextPanel = null;

	// hide and display response buttons

	[Header("Control Elements")]
	[SerializeField] private Button taskButton;
	[SerializeField] private Button quitButton;

	private bool quitting = false;
	private bool showParams = false;

	// Parameter Object and display setup
	private AssessmentInfo assessment;

	private IOpenIntervalTask openIntervalTask = null;
	private IBinaryOutcomeAlgorithm algorithm = null;

	/// <summary>
	/// One-element set passed to BuildSet each trial, so each trial builds a single target
	/// stimulus.
	/// </summary>
	private static readonly bool[] targetSet = { true };
	private StimulusCollectionRenderer stim = null;

	// Scripting
	private GlobalRuntimeContext scriptContext;

	// Game Type Vars
	private IBGCStream stimulus = null;

	// State Tracking Vars
	private TaskState taskState = TaskState.Menu;
	private TaskState newTaskState = TaskState.MAX;

	/// <summary>
	/// Counts presses made before the stimulus played; checked against GetFalseAlarmsForgiven to
	/// choose error feedback.
	/// </summary>
	private int falseAlarmCount = 0;

	private int trialNum = 0;
	private double taskStartTime = -1;
	private double trialStartTime = -1;
	/// <summary>
	/// Stays -1 until the stimulus plays in the current trial; ResponseClicked treats -1 as a false
	/// alarm.
	/// </summary>
	private double presentationTime = -1;
	private string assessmentName = "";

	/// <summary>
	/// Deadline in Time.time seconds for the current timed state.
	/// </summary>
	private float stateTimer;

	/// <summary>
	/// Reaction times of hits in Epoch.Time units, averaged when the task ends.
	/// </summary>
	private readonly List<double> responseTimes = new List<double>();

	#endregion

	private void Awake()
	{
		taskState = TaskState.Menu;
		newTaskState = TaskState.MAX;
		trialNum = 0;
		quitButton.onClick.AddListener(QuitButtonPressed);
		taskButton.onClick.AddListener(ResponseClicked);
		quitButton.gameObject.SetActive(true);
	}

	private void Update()
	{
		// A quit or a transition requested outside Update (such as a button press) is applied
		// before any per-state logic runs this frame.
		if (quitting || newTaskState != TaskState.MAX)
		{
			HandleTaskTransition();
			return;
		}

		switch (taskState)
		{
			case TaskState.PreStimulusInterval:
				// This point in the sequence is used to guarantee that any multithreaded
				// stimulus processing is complete before the stimulus is displayed.
				if (Time.time > stateTimer && stim.AllSoundsReady)
				{
					// A non-empty error report ends the run and shows the message; clearing it
					// stops the same report from being handled again.
					if (!string.IsNullOrEmpty(stim.errorReport))
					{
						ConfirmQuit();
						ModalDialog.ShowSimpleModal(ModalDialog.Mode.OK, "Stimulus Error", stim.errorReport, null);
						stim.errorReport = null;
						break;
					}
					else if (stim.cachedExceptions.Count > 0)
					{
						// With cached exceptions but no report, the state is left unchanged and
						// the check repeats next frame.
						break;
					}
					newTaskState = TaskState.ResponseWindow;
				}
				break;
			case TaskState.ResponseWindow:
				if (Time.time > stateTimer)
				{
					// A window that expires without a press counts as a miss.
					HandleTimeout();
					newTaskState = TaskState.PostTrialCleanup;
				}
				break;
			case TaskState.Feedback:
			case TaskState.ErrorFeedback:
				if (Time.time > stateTimer)
				{
					errorTextPanel.SetActive(false);
					ShowFeedback(false);
					newTaskState = TaskState.PostTrialCleanup;
				}
				break;
			case TaskState.PostTrialCleanup:
				// The next trial starts only when the new set is ready and the previous clip has
				// finished playing.
				if (stim.AllSoundsReady && !clipPlayer.IsPlaying)
				{
					newTaskState = TaskState.PreStimulusInterval;
				}

				break;
			case TaskState.PostTaskDelay:
				{
					if (Time.time > stateTimer)
					{
						newTaskState = TaskState.Menu;
					}
				}
				break;
			case TaskState.Menu:
				break;
			default:
				Debug.LogError(string.Format("Unexpected TaskState: {0}", taskState));
				break;
		}

		// Transitions requested by this frame's state logic are applied in the same frame.
		if (newTaskState != TaskState.MAX)
		{
			HandleTaskTransition();
		}
	}

	/// <summary>
	/// Runs the entry actions for newTaskState, then commits it to taskState and resets
	/// newTaskState to MAX; the Menu case does this itself and returns early.
	/// </summary>
	public void HandleTaskTransition()
	{
		if (quitting)
		{
			newTaskState = TaskState.Menu;
		}

		switch (newTaskState)
		{
			case TaskState.Menu:
				ShowFeedback(false);
				taskState = newTaskState;
				newTaskState = TaskState.MAX;
				instructionsText.text = "";
				if (quitting)
				{
					quitting = false;
					BatteryManager.AbortBattery();
				}
				else
				{
					BatteryManager.AdvanceBatteryStage();
				}
				return;
			case TaskState.PreStimulusInterval:
				// When the algorithm reports done, no trial is built; control jumps into the
				// PostTaskDelay entry actions, and taskState becomes PostTaskDelay at the end.
				if (algorithm.IsDone())
				{
					newTaskState = TaskState.PostTaskDelay;
					goto case TaskState.PostTaskDelay;
				}
				trialStartTime = Epoch.Time;
				presentationTime = -1;
				taskButton.interactable = true;

				// Update waits in PreStimulusInterval for AllSoundsReady before this set is used.
				stim.BuildSet(targetSet);

				// For example, an interval of 2.0 starting at Time.time 10 sets the deadline to
				// 12.
				stateTimer = Time.time + (float)openIntervalTask.GetPreStimulusInterval();

				if (showParams)
				{
					ParameterDisplay.text = assessment.GetControlledParameterDisplay();
				}

				break;
			case TaskState.ResponseWindow:
				{
					presentationTime = Epoch.Time;
					// Only the first clip is taken because targetSet builds exactly one.
					stimulus = stim.GetClips().First();
					clipPlayer.PlayStream(stimulus);
					stateTimer = Time.time + (float)openIntervalTask.ResponseTimeInterval;
				}
				break;

			case TaskState.PostTaskDelay:
				stateTimer = Time.time + 1.0f;
				// -1 stands for the average when no hits were recorded.
				double averageResponseTime = responseTimes.Count > 0 ? responseTimes.Average() : -1;
				openIntervalTask.NotifyStats(trialNum, averageResponseTime, falseAlarmCount);

				JsonArray assessmentOutput = assessment.PopulateOutputs(scriptContext);

				LogManager.LogAssessment(assessmentName, taskStartTime, assessmentOutput);
				PlayerData.Save();

				//Stop the noise from continuing past the end of the task if it was playing....
				ContinuousClipPlayer.Stop();

				break;

			case TaskState.Feedback:
				stateTimer = Time.time + (float)openIntervalTask.FeedbackDuration;
				ShowFeedback(true);
				break;

			case TaskState.ErrorFeedback:
				stateTimer = Time.time + (float)openIntervalTask.ErrorTextDuration;
				errorText.text = openIntervalTask.ErrorText;
				errorTextPanel.SetActive(true);
				break;

			case TaskState.PostTrialCleanup:
				// If sounds are ready and playback has stopped, the next trial starts in this same
				// call instead of waiting a frame.
				if (stim.AllSoundsReady && !clipPlayer.IsPlaying)
				{
					newTaskState = TaskState.PreStimulusInterval;
					goto case TaskState.PreStimulusInterval;
				}
				break;
			default:
				Debug.LogError(string.Format("Unexpected TaskState: {0}", newTaskState));
				break;
		}

		taskState = newTaskState;
		newTaskState = TaskState.MAX;
	}

	public void BeginTask(AssessmentInfo assessmentInfo, GlobalRuntimeContext scriptContext)
	{
		this.scriptContext = scriptContext;

		// Later initialization and cleanup act on the clone, not on the passed object.
		assessment = assessmentInfo.Clone();
		assessment.InitializeParameters(scriptContext);

		openIntervalTask = assessment.TaskConfiguration as IOpenIntervalTask;
		// With the wrong task configuration, no state change is requested; dismissing the dialog
		// advances the battery.
		if (openIntervalTask == null)
		{
			ModalDialog.ShowSimpleModal(ModalDialog.Mode.OK, "Unknown Failure", "OpenIntervalTask received inappropriate Stimulus type.  Report to developer.",
				(_) => { BatteryManager.AdvanceBatteryStage(); });
			return;
		}

		stim = assessment.StimulusCollection.ConstructSound(1);

		assessment.InitializeScripts(scriptContext);

		algorithm = openIntervalTask.GetAlgorithm();
		algorithm.Initialize(0.0);

		assessment.InitializeAssessment();
		trialNum = 0;
		taskStartTime = Epoch.Time;
		assessmentName = GetLogName(assessment);


		LogManager.CreateNewAssessmentLogFile(assessmentName, TaskType.OpenInterval, assessment, scriptContext.Serialize());

		// The first trial begins when the next Update applies this pending transition.
		newTaskState = TaskState.PreStimulusInterval;

		showParams = assessment.TestingFeatures.GetDisplayParameters();
		ParameterDisplay.gameObject.SetActive(showParams);

		if (showParams)
		{
			ParameterDisplay.text = assessment.GetControlledParameterDisplay();
		}

		errorTextPanel.SetActive(false);

		ShowFeedback(false);
		instructionsText.text = openIntervalTask.InstructionsText;


		falseAlarmCount = 0;
		responseTimes.Clear();
	}

	public static string GetLogName(AssessmentInfo assessment)
	{
		string assessmentName = assessment.Name;

		if (string.IsNullOrEmpty(assessmentName))
		{
			// For example, unnamed stimuli titled "Tone" and "Noise" give "Custom_Tone_Noise"
			// before sanitizing.
			assessmentName = "Custom_" + string.Join("_", assessment.StimulusCollection.Stimuli.Select(x => x.ItemTitle));
		}

		return FilePath.SanitizeForFilename(assessmentName, ' ', "CustomAssessment");
	}

	private void QuitButtonPressed()
	{
		ModalDialog.ShowSimpleModal(ModalDialog.Mode.OK_CANCEL, "Confirm Quit", "Are you sure you want to quit the current battery?",
			delegate (ModalDialog.Response response)
			{
				switch (response)
				{
					case ModalDialog.Response.OK:
						ConfirmQuit();
						break;
					case ModalDialog.Response.CANCEL:
						break;
					default:
						Debug.LogError(string.Format("Unexpected ModalDialog.Response: {0}", response));
						break;
				}
			}
		);
	}

	/// <summary>
	/// Only stops audio and sets the flag; the next Update then routes to Menu, which clears the
	/// flag and aborts the battery.
	/// </summary>
	private void ConfirmQuit()
	{
		clipPlayer.Stop(false);

		ContinuousClipPlayer.Stop();
		quitting = true;
	}

	private void HandleTimeout()
	{
		// Logged with no response time (-1), then the trial index advances and the button is
		// locked until the next trial.
		LogManager.LogOpenIntervalTrial(trialNum, false, false, true, trialStartTime, presentationTime, -1, assessment.GetLoggedParameters());
		trialNum++;
		taskButton.interactable = false;
		algorithm.SubmitTrialResult(false);
	}

	private void ShowFeedback(bool show)
	{
		responseLightNeutral.gameObject.SetActive(!show);
		responseLightIlluminated.gameObject.SetActive(show);
	}

	private void ResponseClicked()
	{
		taskButton.interactable = false;

		// A press with no stimulus presented in this trial is a false alarm.
		bool falseAlarm = presentationTime == -1;
		LogManager.LogOpenIntervalTrial(trialNum, !falseAlarm, true, !falseAlarm, trialStartTime, presentationTime, Epoch.Time, assessment.GetLoggedParameters());
		trialNum++;
		// Feedback is the default outcome and is replaced by ErrorFeedback only when the forgiven
		// count is exceeded.
		newTaskState = TaskState.Feedback;

		if (!falseAlarm)
		{
			responseTimes.Add((Epoch.Time - presentationTime));
			// Only hits reach the algorithm; false alarms are counted but not submitted as
			// results.
			algorithm.SubmitTrialResult(true);
		}
		else
		{
			falseAlarmCount++;

			// For example, with two forgiven, the first two false alarms get normal feedback and
			// the third and later ones get error feedback.
			if (falseAlarmCount > openIntervalTask.GetFalseAlarmsForgiven())
			{
				newTaskState = TaskState.ErrorFeedback;
			}
		}

	}
	public override void FocusAcquired()
	{
	}

	public override void FocusLost()
	{
		//It's important to do this here instead of in ConfirmQuit(),
		//since the battery manager might hand us off as the next game in the
		//battery manager's button callback before the focus is lost, and we
		//don't want to be cleaning up after the next game....
		responseTimes.Clear();
		clipPlayer.Clear();

		//Dont want this running after any tasks end.
		Stimuli.PreBuiltNoise.ContinuousClipPlayer.Clear();

		// Fields are nulled after cleanup, so BeginTask must run again before this engine can run
		// another task.
		assessment.Cleanup();
		errorTextPanel.SetActive(false);

		stimulus = null;
		stim = null;
		assessment = null;
		algorithm = null;
		openIntervalTask = null;
	}
}
