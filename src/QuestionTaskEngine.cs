/*
 * Runs one questionnaire stage. A stage is either a single question with a list of answer buttons,
 * or several questions sharing one answer list, shown one question at a time or as a grid of
 * selectable circles. BeginTask stores the stage and script context, applies configuration and
 * hides all UI. PortraitAcquired, overridden from the base panel, then builds the layout for the
 * stage type. Answer buttons record selections, and the continue button either moves to the next
 * question or sets finishTask. Update calls FinishTask, which logs the answers, writes script
 * outputs, saves, clears state and advances or aborts the battery. UI objects are pooled: created
 * on first need, hidden between tasks and reused.
 */
using System;
using System.Collections.Generic;
using ACT.Question;
using ACT.Utility;
using RALNOFEN.Audio;
using RALNOFEN.Parameters;
using RALNOFEN.Scripting;
using RALNOFEN.UI.Dialogs;
using RALNOFEN.UI.Panels;
using RALNOFEN.Users;
using RALNOFEN.Utility;
using LightJson;
using Localization;
using Stimuli;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// ReSharper disable InconsistentNaming
// ReSharper disable FieldCanBeMadeReadOnly.Local
// ReSharper disable ConvertToAutoProperty
// ReSharper disable UnusedMember.Local

public class QuestionTaskEngine : PortraitModePanel
{
	// Exported Variables (Set in Inspector)
	[Header("Engine References")]
	[SerializeField]
	private RALNOFENClipPlayer clipPlayer;

	/// <summary>
	/// Used only in non-grid multi-question mode, to animate the change to the next question.
	/// </summary>
	[SerializeField]
	private ModePanelManager modePanelManager;

	[Header("Task Elements")]
	[SerializeField]
	private Text titleText;

	[SerializeField]
	private Text singleQuestionText;

	[SerializeField]
	private RectTransform singleAnswerPanel;

	[SerializeField]
	private RectTransform multiAnswerPanel;

	/// <summary>
	/// Parent for every grid answer button, across all question rows; their anchors place them
	/// within this panel.
	/// </summary>
	[SerializeField]
	private RectTransform multiAnswerButtonPanel;

	[SerializeField]
	private RectTransform multiQuestionPanel;

	[SerializeField]
	private Button continueButton;

	[SerializeField]
	private Button quitButton;

	[Header("Prefabs")]
	[SerializeField]
	private GameObject answerPanelPrefab;

	[SerializeField]
	private GameObject gridAnswerTextPrefab;

	[SerializeField]
	private GameObject gridAnswerButtonPrefab;

	[SerializeField]
	private GameObject gridQuestionTextPrefab;

	[SerializeField]
	private GameObject arrowPrefab;

	/// <summary>
	/// Both bounce values are read only in Awake, when the Bouncer is built, so later changes have
	/// no effect.
	/// </summary>
	[Header("Instructions")]
	[SerializeField]
	private float arrowBounceLength = 75.0f;

	[SerializeField]
	private float arrowBounceSpeed = 2.0f;

	// Private Variables
	private GameObject arrowGameObject;
	private Bouncer arrowBouncer;
	private QuestionBaseStageInfo baseStageInfo;
	private GlobalRuntimeContext scriptContext;
	private ConfigurationOptions configurationOptions;

	/// <summary>
	/// Epoch time at BeginTask; passed to the log in FinishTask and reset to 0 afterwards.
	/// </summary>
	private double taskStartTime = 0;
	/// <summary>
	/// Set by ConfirmQuit. Update turns it into finishTask, and FinishTask then aborts the battery
	/// instead of advancing.
	/// </summary>
	private bool quitting = false;
	/// <summary>
	/// Set by ContinueButtonPressed and consumed by Update, so the task finishes on a later frame,
	/// not inside the button callback.
	/// </summary>
	private bool finishTask = false;

	/// <summary>
	/// Pooled answer panels, indexed by answer position. They are shared by single-question mode
	/// and non-grid multi-question mode, and they grow but are never destroyed.
	/// </summary>
	private readonly List<GameObject> singleAnswerObjects = new List<GameObject>();

	private readonly List<QAInfo> multiQuestionStrings = new List<QAInfo>();
	private readonly List<QAInfo> multiAnswerStrings = new List<QAInfo>();
	/// <summary>
	/// One slot per multi question holding the chosen answer index, or -1 while unanswered. It
	/// stays empty in single-question mode.
	/// </summary>
	private readonly List<int> selectedMultiAnswerIndex = new List<int>();
	private readonly List<GameObject> multiAnswerTextObjects = new List<GameObject>();
	/// <summary>
	/// Grid buttons by question row, then answer column. A row list must exist before
	/// CreateMultiAnswerButtonObject adds to it.
	/// </summary>
	private readonly List<List<GameObject>> multiAnswerButtonObjects = new List<List<GameObject>>();
	private readonly List<GameObject> multiQuestionTextObjects = new List<GameObject>();

	private int selectedAnswerIndex = 0;
	/// <summary>
	/// Question shown in non-grid multi mode. It is also the slot that SingleAnswerPressed writes
	/// into.
	/// </summary>
	private int multiQuestionCurrentIndex = 0;

	// ReSharper disable once NotAccessedField.Local
	private readonly struct QAInfo
	{
		/// <summary>
		/// Holds the question or answer title. Grid buttons show it and the log records it, while
		/// text holds the displayed wording.
		/// </summary>
		public readonly string id;
		public readonly string text;

		public QAInfo(string id, string text)
		{
			this.id = id;
			this.text = text;
		}
	}

	// Unity Functions (alphabetized)
	private void Awake()
	{
		//Add Listeners
		continueButton.onClick.AddListener(ContinueButtonPressed);
		quitButton.onClick.AddListener(QuitButtonPressed);

		//Create Instruction Arrow
		arrowGameObject = Instantiate(arrowPrefab);
		arrowGameObject.transform.localScale = Vector3.one;
		arrowGameObject.SetActive(false);

		//Create arrow Bouncer
		arrowBouncer = new Bouncer(arrowGameObject, arrowBounceLength, arrowBounceSpeed);
	}

	// Update is called once per frame
	private void Update()
	{
		// Quitting is checked before the bounce update, so a quit confirmed in a dialog callback
		// finishes in the same Update.
		if (quitting)
		{
			finishTask = true;
		}

		arrowBouncer.Update();

		if (finishTask)
		{
			FinishTask();
		}
	}

	// Public Functions (alphabetized)
	public void BeginTask(QuestionBaseStageInfo baseStageInfo, GlobalRuntimeContext scriptContext)
	{
		this.baseStageInfo = baseStageInfo;
		this.scriptContext = scriptContext;
		selectedAnswerIndex = 0;

		baseStageInfo.InitializeParameters(scriptContext);
		ApplyConfiguration();

		taskStartTime = Epoch.Time;

		titleText.text = baseStageInfo.TitleText;

		HideAllUI();
		AttachArrowGameObject();

		// The layout is built later, in PortraitAcquired, not here.
		AllowPortraitAcquired = true;
	}

	// Protected Functions (alphabetized)
	protected override void PortraitAcquired()
	{
		// A stage of any other type builds no layout.
		switch (baseStageInfo)
		{
			case QuestionSingleStageInfo questionSingleStageInfo:
				BeginSingleQuestionTask(questionSingleStageInfo);
				break;
			case QuestionMultiStageInfo questionMultiStageInfo:
				BeginMultiQuestionTask(questionMultiStageInfo);
				break;
		}
	}

	// Private Functions (alphabetized)
	private void BeginSingleQuestionTask(QuestionSingleStageInfo questionSingleStageInfo)
	{
		//Show the question title and answer panel
		singleQuestionText.gameObject.SetActive(true);
		singleQuestionText.text = questionSingleStageInfo.QuestionText;
		singleAnswerPanel.gameObject.SetActive(true);

		//Create, enable, and assign text to the Single Answer Prefabs
		for (var i = 0; i < questionSingleStageInfo.Answers.Count; i++)
		{
			var answerStageElement = questionSingleStageInfo.Answers[i];
			if (i >= singleAnswerObjects.Count)
			{
				CreateSingleAnswerObject(i);
			}

			var answerObject = singleAnswerObjects[i];
			answerObject.GetComponentInChildren<Text>().text = answerStageElement.AnswerText;
			answerObject.SetActive(true);
		}
	}

	/// <summary>
	/// Panels stack downward with a gap of a quarter of the panel height. For a panel 80 high,
	/// index 2 sits at y = -2 × 100 = -200.
	/// </summary>
	private void CreateSingleAnswerObject(int answerIndex)
	{
		var answerPanelObject = Instantiate(answerPanelPrefab);
		var answerPanelRectTransform = answerPanelObject.GetComponent<RectTransform>();

		answerPanelRectTransform.anchoredPosition =
			new Vector2(
				answerPanelRectTransform.anchoredPosition.x,
				-answerIndex * (answerPanelRectTransform.rect.height * 1.25f));

		answerPanelRectTransform.localScale = Vector3.one;
		answerPanelObject.SetActive(false);

		// answerIndex is a parameter, so each lambda keeps its own index.
		answerPanelObject.GetComponentInChildren<Button>().onClick.AddListener(() => SingleAnswerPressed(answerIndex));
		singleAnswerObjects.Add(answerPanelObject);
		// With worldPositionStays false, the local scale and anchored position set above survive
		// parenting.
		answerPanelRectTransform.SetParent(singleAnswerPanel, false);
	}

	private void CreateMultiAnswerTextObject()
	{
		var answerTextObject = Instantiate(gridAnswerTextPrefab);
		var answerTextRectTransform = answerTextObject.GetComponent<RectTransform>();
		answerTextRectTransform.localScale = Vector3.one;
		answerTextObject.SetActive(false);

		multiAnswerTextObjects.Add(answerTextObject);
		answerTextRectTransform.SetParent(multiAnswerPanel, false);
	}

	/// <summary>
	/// The click handler is bound to fixed question and answer indices, which stay valid because
	/// pooled buttons are reused at the same grid position.
	/// </summary>
	private void CreateMultiAnswerButtonObject(int questionIndex, int answerIndex)
	{
		var answerButtonObject = Instantiate(gridAnswerButtonPrefab);
		var answerButtonRectTransform = answerButtonObject.GetComponent<RectTransform>();
		answerButtonRectTransform.localScale = Vector3.one;
		answerButtonObject.SetActive(false);

		answerButtonObject
			.GetComponentInChildren<Button>()
			.onClick.AddListener(() => MultiAnswerPressed(questionIndex, answerIndex));
		multiAnswerButtonObjects[questionIndex].Add(answerButtonObject);
		answerButtonRectTransform.SetParent(multiAnswerButtonPanel, false);
	}

	private void CreateMultiQuestionTextObject()
	{
		var questionTextObject = Instantiate(gridQuestionTextPrefab);
		var questionTextRectTransform = questionTextObject.GetComponent<RectTransform>();
		questionTextRectTransform.localScale = Vector3.one;
		questionTextObject.SetActive(false);

		multiQuestionTextObjects.Add(questionTextObject);
		questionTextRectTransform.SetParent(multiQuestionPanel, false);
	}

	/// <summary>
	/// Serves both single-question mode and non-grid multi mode. Select keeps the chosen button
	/// highlighted.
	/// </summary>
	private void SingleAnswerPressed(int answerIndex)
	{
		//Enable the continue button
		selectedAnswerIndex = answerIndex;
		singleAnswerObjects[selectedAnswerIndex].GetComponentInChildren<Button>().Select();
		continueButton.gameObject.SetActive(true);

		//Assign answer to currently available answer slot
		if (multiQuestionCurrentIndex < selectedMultiAnswerIndex.Count)
		{
			selectedMultiAnswerIndex[multiQuestionCurrentIndex] = answerIndex;
		}
	}

	private void MultiAnswerPressed(int questionIndex, int answerIndex)
	{
		//Set the selected Index
		selectedMultiAnswerIndex[questionIndex] = answerIndex;

		//Enable the selected answer circle and disable the others
		var buttonObjectList = multiAnswerButtonObjects[questionIndex];
		// Only one circle per row is shown, which mirrors the single index kept for that row.
		foreach (var buttonObject in buttonObjectList)
		{
			SetCircleImageActive(buttonObject, false);
		}

		SetCircleImageActive(buttonObjectList[answerIndex], true);

		//Enable or disable the continue button based on answer completion
		if (!selectedMultiAnswerIndex.Contains(-1))
		{
			continueButton.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// includeInactive is true because a hidden circle's object is itself inactive. Only the first
	/// child image named CircleImage is toggled.
	/// </summary>
	private void SetCircleImageActive(GameObject buttonObject, bool active)
	{
		var images = buttonObject.GetComponentsInChildren<Image>(true);
		foreach (var image in images)
		{
			if (image.gameObject.name != "CircleImage")
			{
				continue;
			}

			image.gameObject.SetActive(active);
			break;
		}
	}

	/// <summary>
	/// Stage elements are split by type in their listed order. That order fixes the question and
	/// answer indices used in selections and in the log.
	/// </summary>
	private void BeginMultiQuestionTask(QuestionMultiStageInfo questionMultiStageInfo)
	{
		//Check Question Lists
		multiQuestionStrings.Clear();
		multiAnswerStrings.Clear();
		multiQuestionCurrentIndex = 0;

		foreach (var stageElement in questionMultiStageInfo.QuestionsAndAnswers)
		{
			switch (stageElement)
			{
				case MultiQuestionStageElement currentQuestion:
					multiQuestionStrings.Add(new QAInfo(currentQuestion.QuestionTitle, currentQuestion.QuestionText));
					break;
				case MultiAnswerStageElement currentAnswer:
					multiAnswerStrings.Add(new QAInfo(currentAnswer.AnswerTitle, currentAnswer.AnswerText));
					break;
				default:
					Debug.LogError($"Unexpected propertyGroup: {stageElement.GetType().Name}");
					break;
			}
		}

		//If the question or answer lists are empty, then just finish the task
		if (multiQuestionStrings.Count == 0 || multiAnswerStrings.Count == 0)
		{
			FinishTask();
			return;
		}

		selectedMultiAnswerIndex.Clear();
		//If the multi-question should not be in grid layout
		if (!questionMultiStageInfo.GridLayout)
		{
			//Show the first question title and answer panel
			singleQuestionText.gameObject.SetActive(true);
			singleQuestionText.text = multiQuestionStrings[0].text;
			singleAnswerPanel.gameObject.SetActive(true);

			//Create, enable, and assign text to the Single Answer Prefabs
			for (var i = 0; i < multiAnswerStrings.Count; i++)
			{
				if (i >= singleAnswerObjects.Count)
				{
					CreateSingleAnswerObject(i);
				}

				var answerObject = singleAnswerObjects[i];
				answerObject.GetComponentInChildren<Text>().text = multiAnswerStrings[i].text;
				answerObject.SetActive(true);
			}

			//Assign the selectedMultiAnswerIndexList for single answer panel usage
			for (var i = 0; i < multiQuestionStrings.Count; i++)
			{
				selectedMultiAnswerIndex.Add(-1);
			}
		}
		//Should be in grid layout
		else
		{
			//Show grid instructions in the title and the answer panel
			singleQuestionText.gameObject.SetActive(true);
			singleQuestionText.text = questionMultiStageInfo.GridInstructions;
			// The single answer panel is activated in grid mode too, but no answer objects are
			// shown in it.
			singleAnswerPanel.gameObject.SetActive(true);
			multiAnswerPanel.gameObject.SetActive(true);
			multiAnswerButtonPanel.gameObject.SetActive(true);
			multiQuestionPanel.gameObject.SetActive(true);

			//Automatically create all layout elements in grid layout fassion
			var questionAndAnswerWidth = 1.0f / multiAnswerStrings.Count;
			var textPadding = 0.9f / multiAnswerStrings.Count;

			//Creates and Assigns a width for each answer text
			for (var i = 0; i < multiAnswerStrings.Count; i++)
			{
				if (i >= multiAnswerTextObjects.Count)
				{
					CreateMultiAnswerTextObject();
				}

				var answerTextObject = multiAnswerTextObjects[i];
				answerTextObject.GetComponentInChildren<Text>().text = multiAnswerStrings[i].text;
				answerTextObject.SetActive(true);

				var answerTextRectTransform = answerTextObject.GetComponent<RectTransform>();

				answerTextRectTransform.anchorMin = new Vector2(questionAndAnswerWidth * i, 0);
				answerTextRectTransform.anchorMax =
					new Vector2(answerTextRectTransform.anchorMin.x + textPadding, 1);
			}

			//Creates a 2D list of answerObjects which will have a max length of multiAnswerStrings.length per question index
			for (var questionIndex = 0; questionIndex < multiQuestionStrings.Count; questionIndex++)
			{
				//Initialize the selectedIndexList
				selectedMultiAnswerIndex.Add(-1);

				//Add an initial row for all question count
				if (questionIndex >= multiAnswerButtonObjects.Count)
				{
					multiAnswerButtonObjects.Add(new List<GameObject>());
				}

				//Create and assign text and active the Question prefab
				if (questionIndex >= multiQuestionTextObjects.Count)
				{
					CreateMultiQuestionTextObject();
				}

				var questionTextObject = multiQuestionTextObjects[questionIndex];
				questionTextObject.GetComponentInChildren<Text>().text = multiQuestionStrings[questionIndex].text;
				questionTextObject.SetActive(true);

				// Rows are at most a fifth of the height. Three questions give 0.2, so row 1 spans
				// y from 1 - (0.2 + 0.18) = 0.62 up to 0.8. Ten questions give rows of 0.1.
				var questionRowHeight = Math.Min(1.0f / multiQuestionStrings.Count, 0.2f);
				var minMaxYWidth = questionRowHeight * 0.9f;

				var questionTextRectTransform = questionTextObject.GetComponent<RectTransform>();
				questionTextRectTransform.anchorMin =
					new Vector2(0, 1 - (questionRowHeight * questionIndex + minMaxYWidth));
				questionTextRectTransform.anchorMax =
					new Vector2(1, 1 - questionRowHeight * questionIndex);

				//Create an answerButtonPrefab, assign text, set visibility, assign anchors
				for (var answerIndex = 0; answerIndex < multiAnswerStrings.Count; answerIndex++)
				{
					if (answerIndex >= multiAnswerButtonObjects[questionIndex].Count)
					{
						CreateMultiAnswerButtonObject(questionIndex, answerIndex);
					}

					var answerButtonObject = multiAnswerButtonObjects[questionIndex][answerIndex];
					// Grid buttons are labelled with the answer title, while the column header
					// above shows the answer text.
					answerButtonObject.GetComponentInChildren<Text>().text = multiAnswerStrings[answerIndex].id;
					// Pooled buttons may still show a circle from an earlier task, so each one is
					// cleared.
					SetCircleImageActive(answerButtonObject, false);

					var answerButtonRectTransform = answerButtonObject.GetComponent<RectTransform>();

					answerButtonObject.SetActive(true);

					answerButtonRectTransform.anchorMin =
						new Vector2(questionAndAnswerWidth * answerIndex,
							1 - (questionRowHeight * questionIndex + minMaxYWidth));
					answerButtonRectTransform.anchorMax =
						new Vector2(answerButtonRectTransform.anchorMin.x + textPadding,
							1 - questionRowHeight * questionIndex);
				}
			}
		}
	}

	/// <summary>
	/// A given button takes priority. Otherwise the arrow goes on the continue button if the stage
	/// asks for it, or it is hidden with its label reset.
	/// </summary>
	private void AttachArrowGameObject(Button button = null)
	{
		var rectTransform =
			button != null
				? button.GetComponent<RectTransform>()
				: baseStageInfo != null && baseStageInfo.ShowContinueArrow
					? continueButton.GetComponent<RectTransform>()
					: null;

		if (rectTransform != null)
		{
			arrowGameObject.transform.SetParent(rectTransform, false);

			arrowGameObject.GetComponentInChildren<LocalizedText>().SetText(configurationOptions.TapArrowText);
			arrowGameObject.SetActive(true);
		}
		else
		{
			arrowGameObject.GetComponentInChildren<LocalizedText>().ResetText();
			arrowGameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Builds one JSON object per question. In single mode it reads the stage's own answer list; in
	/// multi mode it reads the collected QAInfo lists, so it must run before ResetTask clears them.
	/// </summary>
	private JsonArray GetAnswers()
	{
		var answerJsonArray = new JsonArray();
		switch (baseStageInfo)
		{
			case QuestionSingleStageInfo questionSingleStageInfo:
				var singleJsonObject = new JsonObject
				{
					["QuestionIndex"] = 0,
					["QuestionText"] = questionSingleStageInfo.QuestionText,
					["AnswerIndex"] = selectedAnswerIndex,
					["AnswerTitle"] = questionSingleStageInfo.Answers[selectedAnswerIndex].AnswerTitle,
					["AnswerText"] = questionSingleStageInfo.Answers[selectedAnswerIndex].AnswerText
				};

				answerJsonArray.Add(singleJsonObject);
				break;
			case QuestionMultiStageInfo _:
				for (var i = 0; i < multiQuestionStrings.Count; i++)
				{
					var multiJsonObject = new JsonObject
					{
						["QuestionIndex"] = i,
						["QuestionTitle"] = multiQuestionStrings[i].id,
						["QuestionText"] = multiQuestionStrings[i].text
					};

					var multiAnswerIndex = selectedMultiAnswerIndex[i];
					multiJsonObject["AnswerIndex"] = multiAnswerIndex;
					// An unanswered question keeps AnswerIndex -1 and gets no AnswerTitle or
					// AnswerText keys.
					if (multiAnswerIndex >= 0)
					{
						multiJsonObject["AnswerTitle"] = multiAnswerStrings[multiAnswerIndex].id;
						multiJsonObject["AnswerText"] = multiAnswerStrings[multiAnswerIndex].text;
					}

					answerJsonArray.Add(multiJsonObject);
				}

				break;
		}

		return answerJsonArray;
	}

	private void ApplyConfiguration()
	{
		configurationOptions = BatteryManager.GetConfiguration<ConfigurationOptions>();
		continueButton.GetComponent<LocalizedButton>().SetText(configurationOptions.ContinueButtonText);
	}

	/// <summary>
	/// The order matters: logging and script outputs read baseStageInfo and the answer lists, which
	/// ResetTask then clears. The UI itself stays visible until the next BeginTask hides it.
	/// </summary>
	private void FinishTask()
	{
		//Log the result
		LogManager.LogQuestionnaireTask(taskStartTime, baseStageInfo.Serialize(), GetAnswers());

		//Assign variables to the Context Scripting Varibles
		baseStageInfo.PopulateScriptContextOutputs(scriptContext);

		//Save Data
		PlayerData.Save();

		//Clean up any currently assigned variables of last task
		ResetTask();

		//Disable the continue button
		continueButton.interactable = false;

		//If the player press the quit button
		if (quitting)
		{
			quitting = false;
			BatteryManager.AbortBattery();
		}
		else
		{
			BatteryManager.AdvanceBatteryStage();
		}

		// Cleared last, so Update does not run FinishTask again on the next frame.
		finishTask = false;
	}

	/// <summary>
	/// selectedAnswerIndex and multiQuestionCurrentIndex are not reset here; BeginTask and
	/// BeginMultiQuestionTask set them.
	/// </summary>
	private void ResetTask()
	{
		baseStageInfo = null;

		taskStartTime = 0;

		multiQuestionStrings.Clear();
		multiAnswerStrings.Clear();
		selectedMultiAnswerIndex.Clear();
	}

	private void HideAllUI()
	{
		// Clears any Select highlight left from the previous task.
		EventSystem.current.SetSelectedGameObject(null);

		continueButton.gameObject.SetActive(false);

		singleQuestionText.gameObject.SetActive(false);
		singleAnswerPanel.gameObject.SetActive(false);
		multiAnswerPanel.gameObject.SetActive(false);
		multiAnswerButtonPanel.gameObject.SetActive(false);
		multiQuestionPanel.gameObject.SetActive(false);

		foreach (var singleAnswerObject in singleAnswerObjects)
		{
			singleAnswerObject.SetActive(false);
		}

		foreach (var answerTextObject in multiAnswerTextObjects)
		{
			answerTextObject.SetActive(false);
		}

		foreach (var questionTextObject in multiQuestionTextObjects)
		{
			questionTextObject.SetActive(false);
		}

		foreach (var answerButtonList in multiAnswerButtonObjects)
		{
			foreach (var answerButton in answerButtonList)
			{
				answerButton.SetActive(false);
			}
		}
	}

	// Events
	private void ContinueButtonPressed()
	{
		//Intercept state of Multi question until all have been answered and the last question isnt quit early
		if (baseStageInfo is QuestionSingleStageInfo questionSingleStageInfo)
		{
			questionSingleStageInfo.AnswerVariable =
				questionSingleStageInfo.Answers[selectedAnswerIndex].AnswerTitle;
		}
		else if (baseStageInfo is QuestionMultiStageInfo questionMultiStageInfo &&
		         !questionMultiStageInfo.GridLayout)
		{
			multiQuestionCurrentIndex++;
			if (multiQuestionCurrentIndex < multiQuestionStrings.Count)
			{
				// The callback reads multiQuestionCurrentIndex when the swipe runs, and by then it
				// has already been incremented.
				modePanelManager.SimulatePanelSwipe(
					this,
					() =>
					{
						singleQuestionText.text = multiQuestionStrings[multiQuestionCurrentIndex].text;
						EventSystem.current.SetSelectedGameObject(null);
					});
				// The button is hidden until the next answer is chosen. Returning here keeps
				// finishTask unset.
				continueButton.gameObject.SetActive(false);
				return;
			}
		}

		// Grid mode, the last non-grid question and single mode all end here. The button stays
		// non-interactable until FocusAcquired.
		continueButton.interactable = false;
		finishTask = true;
	}

	private void QuitButtonPressed()
	{
		ModalDialog.ShowSimpleModal(ModalDialog.Mode.YesNo, "Confirm Quit",
			"Are you sure you want to quit the current battery?",
			response =>
			{
				switch (response)
				{
					case ModalDialog.Response.Yes:
						ConfirmQuit();
						break;
					case ModalDialog.Response.No:
						break;
					default:
						Debug.LogError($"Unexpected ModalDialog.Response: {response}");
						break;
				}
			});
	}

	/// <summary>
	/// Audio is stopped at once. The quit itself completes when Update sees the quitting flag and
	/// FinishTask aborts the battery.
	/// </summary>
	private void ConfirmQuit()
	{
		clipPlayer.Stop(false);
		Stimuli.PreBuiltNoise.ContinuousClipPlayer.Stop();
		quitting = true;
	}

	/// <summary>
	/// The attributes list display fields with labels and defaults. Only ContinueButtonText and
	/// TapArrowText have properties in this class, and only those two are read by this engine.
	/// </summary>
	[PropertyChoiceTitle("Question Options", "QuestionOptions", ChoiceRenderingModifier.Normal)]
	[StringFieldDisplay("ContinueButtonText", "Continue Button Text", "Continue")]
	[StringFieldDisplay("TapArrowText", "Tap Arrow Text", "TAP")]
	[StringFieldDisplay("NextWordButtonText", "Next Word Button Text", "Next Word")]
	[StringFieldDisplay("YesButtonText", "Yes Button Text", "YES")]
	[StringFieldDisplay("NoButtonText", "No Button Text", "NO")]
	[StringFieldDisplay("SayTheWordsText", "Say the Words Text", "Say the Words")]
	[StringFieldDisplay("TimesUpText", "Time's Up Text", "Time's up")]
	[StringFieldDisplay("InstructionsTitleText", "Instructions Title Text", "Instructions")]
	[StringFieldDisplay("ShowWordsTitleText", "Show Words Title Text", "Word List")]
	[StringFieldDisplay("RecognitionTitleText", "Recognition Title Text", "Word List Recognition")]
	public class ConfigurationOptions : CommonPropertyGroup, IBatteryStageConfiguration
	{
		public string BatteryStageName => "Question";

		[DisplayInputField("ContinueButtonText")]
		public string ContinueButtonText { get; set; }

		[DisplayInputField("TapArrowText")]
		public string TapArrowText { get; set; }
	}

	/// <summary>
	/// Restores the interactable state that ContinueButtonPressed and FinishTask turn off.
	/// </summary>
	public override void FocusAcquired()
	{
		base.FocusAcquired();
		continueButton.interactable = true;
	}

	public override void FocusLost()
	{
		base.FocusLost();
	}
}
