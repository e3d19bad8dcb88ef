/*
 * Builds the menu scene in code and returns its MenuManager. Build creates an inactive root for
 * templates and an inactive canvas, adds the canvas-wide components, then calls one builder per
 * screen. Each builder makes its panel as an inactive child of the canvas, adds child objects, and
 * hands them to the panel's fields through chained SetField calls keyed by field name. Builders
 * depend on what Build has already made: the template root in prefabs, the MenuManager and
 * ModePanelManager on the canvas, the shared clip player and the status panel. The canvas is
 * switched on only after all fields are wired.
 */
using RALNOFEN.Audio;
using RALNOFEN.Drawing;
using RALNOFEN.MonoUtility;
using RALNOFEN.UI.Dialogs;
using RALNOFEN.UI.Panels;
using Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Scene
{
    public static partial class SceneBuilder
    {
        /// <summary>
        /// Parent for template objects, assigned by Build; the public builders that create
        /// templates therefore need Build to have run first. Because the root is inactive,
        /// templates placed under it stay inactive in the hierarchy.
        /// </summary>
        private static Transform prefabs;

        #region Scene

        public static MenuManager Build()
        {
            prefabs = CreateObject("Prefabs", null).transform;
            // Deactivated before any template is added, so templates neither render nor start
            // their scripts while they sit here.
            prefabs.gameObject.SetActive(false);

            GameObject canvasObject = CreateObject("Canvas", null);
            // Components added to an inactive object do not get Awake until it is activated.
            // Keeping the canvas off during the wiring means MenuManager and the other canvas
            // components first run with every field below already set.
            canvasObject.SetActive(false);
            Transform canvas = canvasObject.transform;
            canvasObject.AddComponent<RectMask2D>();
            MenuManager menuManager = canvasObject.AddComponent<MenuManager>();
            ModePanelManager panelManager = canvasObject.AddComponent<ModePanelManager>();
            // Created before any builder because several builders look it up among the canvas's
            // children through ClipPlayer(canvas).
            Create<RALNOFENClipPlayer>("ClipPlayer", canvas);
            // Built ahead of the chain because BuildRALNOFENScienceUserIDMenu finds the status
            // panel by searching the canvas instead of taking it as an argument. The same instance
            // is also handed to the menu manager at the end.
            StatusPanel statusPanel = BuildStatusPanel(canvas);

            // Each builder runs when its argument is evaluated, left to right, so the panels
            // become canvas children in this order, which is also their sibling and draw order.
            // The string keys must match MenuManager's field names exactly. The two inline
            // CreatePanel calls give bare panels with no children.
            menuManager
                .SetField("panelManager", panelManager)
                .SetField("titleScreenManager", BuildRALNOFENScienceUserIDMenu(canvas))
                .SetField("managePanelUI", BuildManagePanelUI(canvas))
                .SetField("viewReportsPanelUI", BuildViewReportsPanelUI(canvas))
                .SetField("assessmentSettingsUI", BuildAssessmentSettingsUI(canvas))
                .SetField("batteryCustomizationUI", BuildBatteryCustomizationUI(canvas))
                .SetField("breakPanelUI", BuildBreakPanelUI(canvas))
                .SetField("qaaqTaskEngine", BuildQAAQTaskEngine(canvas))
                .SetField("qccqTaskEngine", CreatePanel<QCCQTaskEngine>(canvas, out _))
                .SetField("spatialReleaseTaskEngine", BuildSpatialReleaseEngine(canvas))
                .SetField("dichoticSentencesEngine", BuildDichoticSentencesTaskEngine(canvas))
                .SetField("digitSequenceEngine", BuildDigitSequenceEngine(canvas))
                .SetField("dialTaskEngine", BuildDialTaskEngine(canvas))
                .SetField("yesNoTaskEngine", BuildYesNoTaskEngine(canvas))
                .SetField("openIntervalTaskEngine", BuildOpenIntervalTaskEngine(canvas))
                .SetField("_REABXTaskEngine", BuildSwipeTaskEngine(canvas))
                .SetField("settingsMenu", BuildSettingsInnerPanel(canvas))
                .SetField("inputPanelUI", BuildInputPanelUI(canvas))
                .SetField("surveyPanelUI", BuildSurveyPanelUI(canvas))
                .SetField("reportPanelUI", BuildReportPanelUI(canvas))
                .SetField("instructionsPanelUI", BuildInstructionsPanelUI(canvas))
                .SetField("visualizationPanelUI", BuildVisualizationPanelUI(canvas))
                .SetField("matrixReasoningEngine", BuildMatrixReasoningEngine(canvas))
                .SetField("dogsAndMonkeysEngine", BuildDogsAndMonkeysEngine(canvas))
                .SetField("corsiBlocksEngine", BuildNeoCorsiBlocksEngine(canvas))
                .SetField("drawingTaskEngine", BuildDrawingTaskEngine(canvas))
                .SetField("trailMakingEngine", BuildTrailMakingTaskEngine(canvas))
                .SetField("wordListEngine", BuildWordListTaskEngine(canvas))
                .SetField("questionTaskEngine", BuildQuestionTaskEngine(canvas))
                .SetField("podInitializationPanelUI", BuildPodInitializationPanelUI(canvas))
                .SetField("customSelectionTaskEngine", BuildCustomSelectionTaskEngine(canvas))
                .SetField("pipesTaskEngine", BuildPipesTaskEngine(canvas))
                .SetField("modalDialog", BuildModalDialog(canvas))
                .SetField("modalListDialog", CreatePanel<ModalListDialog>(canvas, out _))
                .SetField("statusPanel", statusPanel);

            // Assigned before activation, so the static reference is already in place when the
            // canvas components wake.
            BatteryManager.MenuManager = menuManager;
            // Activating the canvas does not wake the panels, because CreatePanel switched each of
            // them off individually; only the canvas's own components start here.
            canvasObject.SetActive(true);
            return menuManager;
        }

        /// <summary>
        /// The object takes the component type's name unless one is given. For example,
        /// CreatePanel&lt;StatusPanel&gt; yields an object called "StatusPanel", while
        /// BuildTrialTask passes names such as "QAAQTaskPanel".
        /// </summary>
        public static T CreatePanel<T>(Transform canvas, out Transform panel, string name = null) where T : Component
        {
            GameObject gameObject = CreateObject(name ?? typeof(T).Name, canvas);
            // Deactivating before AddComponent defers the component's Awake until the panel is
            // first activated. By then the builder's SetField calls have filled its fields.
            // PodInitializationPanelUI relies on this: its Awake adds listeners to buttons that
            // are set this way.
            gameObject.SetActive(false);
            panel = gameObject.transform;
            return gameObject.AddComponent<T>();
        }

        /// <summary>
        /// Works like CreatePanel and also sets the menu's menuManager from the canvas. This
        /// requires MenuManager to be on the canvas already, which Build arranges before calling
        /// any builder.
        /// </summary>
        private static T CreateMenuPanel<T>(Transform canvas, out Transform panel, string title = null) where T : Component
        {
            T menu = CreatePanel<T>(canvas, out panel);
            // The title text is created before the caller adds anything else, so it becomes the
            // panel's first child. With a null title, as in the battery editor, no Title object is
            // made.
            if (title != null)
            {
                CreateText("Title", panel, title);
            }
            return menu.SetField("menuManager", canvas.GetComponent<MenuManager>());
        }

        /// <summary>
        /// Templates go under the inactive prefabs root. If Build has not yet run, this passes a
        /// null parent.
        /// </summary>
        public static GameObject CreatePrefab(string name) => CreateObject(name, prefabs);

        private static Button CreateLocalizedButton(string name, Transform parent, string label)
        {
            Button button = CreateButton(name, parent, label);
            button.gameObject.AddComponent<LocalizedButton>();
            return button;
        }

        private static Text CreateLocalizedText(string name, Transform parent, string text = "")
        {
            Text label = CreateText(name, parent, text);
            label.gameObject.AddComponent<LocalizedText>();
            return label;
        }

        /// <summary>
        /// Each call creates a separate "Arrow" template, so the drawing, trail making and question
        /// engines each hold their own copy rather than sharing one.
        /// </summary>
        private static GameObject CreateArrowPrefab()
        {
            GameObject arrow = CreatePrefab("Arrow");
            arrow.AddComponent<Image>();
            CreateLocalizedText("ArrowText", arrow.transform, "TAP");
            return arrow;
        }

        private static DrawingImageClient CreateDrawingImage(Transform parent)
        {
            // Fills an area of the texture's size, as the trail making engine stretches its anchors.
            GameObject area = CreateObject("DrawingArea", parent);
            area.GetComponent<RectTransform>().sizeDelta = new Vector2(1080, 1440);
            GameObject image = CreateObject("DrawingImage", area.transform);
            RectTransform rect = image.GetComponent<RectTransform>();
            // With both anchors at the corners and a zero size delta, the image takes exactly its
            // parent's rect, which here is 1080 by 1440.
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.sizeDelta = Vector2.zero;
            RawImage rawImage = image.AddComponent<RawImage>();
            // The client gets the RawImage on its own object through rawImage. The caller receives
            // the client, while the surrounding area object stays as a child of the panel.
            return image.AddComponent<DrawingImageClient>().SetField("rawImage", rawImage);
        }

        /// <summary>
        /// Searches the canvas and its children at build time. It therefore only finds a player
        /// that already exists, which is why Build creates the shared one before calling any
        /// builder.
        /// </summary>
        private static RALNOFENClipPlayer ClipPlayer(Transform canvas) =>
            canvas.GetComponentInChildren<RALNOFENClipPlayer>();

        #endregion Scene
        #region Dialogs

        /// <summary>
        /// Built with CreatePanel rather than CreateMenuPanel, so, like the status panel below, the
        /// dialog receives no menuManager field. Its children are created in the order they are
        /// wired: the two texts, then the three buttons.
        /// </summary>
        private static ModalDialog BuildModalDialog(Transform canvas) =>
            CreatePanel<ModalDialog>(canvas, out Transform panel)
                .SetField("titleText", CreateText("Title", panel))
                .SetField("bodyText", CreateText("Body", panel))
                .SetField("primaryButton", CreateButton("PrimaryButton", panel))
                .SetField("secondaryButton", CreateButton("SecondaryButton", panel))
                .SetField("tertiaryButton", CreateButton("TertiaryButton", panel));

        private static StatusPanel BuildStatusPanel(Transform canvas) =>
            CreatePanel<StatusPanel>(canvas, out Transform panel)
                .SetField("titleText", CreateText("Title", panel))
                .SetField("statusText", CreateText("Status", panel));

        #endregion Dialogs
        #region Menus

        public static RALNOFENScienceUserIDMenu BuildRALNOFENScienceUserIDMenu(Transform canvas)
        {
            // Uses plain CreatePanel, so this menu gets no menuManager field and its Title text is
            // created directly.
            RALNOFENScienceUserIDMenu menu = CreatePanel<RALNOFENScienceUserIDMenu>(canvas, out Transform panel);
            CreateText("Title", panel, "Users");

            // The user button and separator are templates under prefabs, not children of the
            // panel. Only the list, the buttons and the texts appear in the menu; the templates
            // reach it through userButtonTemplate and userEntrySeparatorTemplate.
            GameObject userButton = CreateButton("UserButton", prefabs).gameObject;
            userButton.AddComponent<OnlineUserButton>();
            GameObject separator = CreatePrefab("Separator");
            separator.AddComponent<Image>();

            // Some fields take GameObjects rather than components. The user list gets the scroll
            // area's content object, and deviceUnlockedText gets the object of its text. The
            // status panel is found with includeInactive set to true because CreatePanel left its
            // object inactive, and Build creates that panel before this builder runs.
            return menu
                .SetField("userButtonPanel", CreateScrollArea("UserList", panel).content.gameObject)
                .SetField("createNewUserButton", CreateButton("CreateNewUserButton", panel, "Create New User"))
                .SetField("startButton", CreateButton("StartButton", panel, "Start"))
                .SetField("deviceUnlockedText", CreateText("DeviceUnlockedText", panel, "Device Unlocked").gameObject)
                .SetField("statusPanel", canvas.GetComponentInChildren<StatusPanel>(true))
                .SetField("userButtonTemplate", userButton)
                .SetField("userEntrySeparatorTemplate", separator);
        }

        /// <summary>
        /// The settings, manage and reports menus all go through CreateMenuPanel. Each gets a Title
        /// text with the given heading and a menuManager reference before its own buttons are
        /// added.
        /// </summary>
        public static SettingsInnerPanel BuildSettingsInnerPanel(Transform canvas) =>
            CreateMenuPanel<SettingsInnerPanel>(canvas, out Transform panel, "Settings")
                .SetField("batteriesButton", CreateButton("BatteriesButton", panel, "Batteries"))
                .SetField("usersButton", CreateButton("UsersButton", panel, "Users"))
                .SetField("reportsButton", CreateButton("ReportsButton", panel, "Reports"));

        public static ManagePanelUI BuildManagePanelUI(Transform canvas) =>
            CreateMenuPanel<ManagePanelUI>(canvas, out Transform panel, "Batteries")
                .SetField("batteryList", CreateScrollArea("BatteryList", panel).content.gameObject)
                .SetField("newBatteryButton", CreateButton("NewBatteryButton", panel, "New Battery"))
                .SetField("backButton", CreateButton("BackButton", panel, "Back"));

        public static ViewReportsPanelUI BuildViewReportsPanelUI(Transform canvas) =>
            CreateMenuPanel<ViewReportsPanelUI>(canvas, out Transform panel, "Reports")
                .SetField("reportsText", CreateText("Reports", panel))
                .SetField("backButton", CreateButton("BackButton", panel, "Back"));

        #endregion Menus
        #region Battery Editor

        public static BatteryCustomizationUI BuildBatteryCustomizationUI(Transform canvas)
        {
            // No title is passed, so the editor has no Title text of its own.
            BatteryCustomizationUI editor = CreateMenuPanel<BatteryCustomizationUI>(canvas, out Transform panel);

            // The stage button template carries a ListViewButtonControl and lives under prefabs.
            // The editor receives it as taskTextButton.
            GameObject stageButton = CreateButton("StageButton", prefabs).gameObject;
            stageButton.AddComponent<ListViewButtonControl>();

            // The info panel is a plain child created with CreateObject, so it stays active, and
            // its InfoPanelControl is wired to two texts inside it.
            GameObject info = CreateObject("InfoPanel", panel);
            InfoPanelControl infoPanel = info.AddComponent<InfoPanelControl>()
                .SetField("titleText", CreateText("StageTitle", info.transform))
                .SetField("detailsText", CreateText("StageDetails", info.transform));

            // The field addSpecialButton receives the button named AddStageButton. Children are
            // created in the listed order: the info panel, two input fields, the stage list, then
            // the buttons.
            editor
                .SetField("infoPanelControl", infoPanel)
                .SetField("batteryNameInputField", CreateInputField("BatteryNameInput", panel))
                .SetField("batteryDescriptionInputField", CreateInputField("BatteryDescriptionInput", panel))
                .SetField("batteryStageScrollArea", CreateScrollArea("StageList", panel).content.gameObject)
                .SetField("moveUpButton", CreateButton("MoveUpButton", panel, "Move Up"))
                .SetField("removeButton", CreateButton("RemoveButton", panel, "Remove"))
                .SetField("moveDownButton", CreateButton("MoveDownButton", panel, "Move Down"))
                .SetField("addSpecialButton", CreateButton("AddStageButton", panel, "Add Stage"))
                .SetField("testStageButton", CreateButton("TestButton", panel, "Test"))
                .SetField("editStageButton", CreateButton("EditButton", panel, "Edit"))
                .SetField("visualizeStageButton", CreateButton("VisualizeButton", panel, "Visualize"))
                .SetField("saveButton", CreateButton("SaveButton", panel, "Save"))
                .SetField("runButton", CreateButton("RunButton", panel, "Run"))
                .SetField("cancelButton", CreateButton("CancelButton", panel, "Cancel"))
                .SetField("taskTextButton", stageButton);

            // Deactivated before AddComponent, so the add-stage panel starts hidden and its
            // control does not wake until it is shown, by which time every field is set. The
            // control gets the editor through batteryCustomizationUI, and the editor keeps the
            // control as addSpecialPanelControl, so each can reach the other.
            GameObject add = CreateObject("AddStagePanel", panel);
            add.SetActive(false);
            Transform addPanel = add.transform;
            return editor.SetField("addSpecialPanelControl", add.AddComponent<AddBatteryStagePanelControl>()
                .SetField("batteryCustomizationUI", editor)
                .SetField("titleText", CreateText("Title", addPanel))
                .SetField("assessmentNameInputField", CreateInputField("AssessmentNameInput", addPanel))
                .SetField("newLocalAssessmentButton", CreateButton("NewLocalAssessmentButton", addPanel, "New Local Assessment"))
                .SetField("newSharedAssessmentButton", CreateButton("NewSharedAssessmentButton", addPanel, "New Shared Assessment"))
                .SetField("optionList", CreateScrollArea("Options", addPanel).content.gameObject)
                .SetField("applyButton", CreateButton("ApplyButton", addPanel, "Apply"))
                .SetField("closeButton", CreateButton("CloseButton", addPanel, "Close")));
        }

        /// <summary>
        /// No title is passed to CreateMenuPanel, so the only Title text is the one wired to
        /// titleText, created here without text. The visualization panel below follows the same
        /// pattern.
        /// </summary>
        public static AssessmentSettingsUI BuildAssessmentSettingsUI(Transform canvas) =>
            CreateMenuPanel<AssessmentSettingsUI>(canvas, out Transform panel)
                .SetField("titleText", CreateText("Title", panel))
                .SetField("fieldList", CreateScrollArea("Fields", panel).content.gameObject)
                .SetField("saveButton", CreateButton("SaveButton", panel, "Save"))
                .SetField("cancelButton", CreateButton("CancelButton", panel, "Cancel"));

        public static VisualizationPanelUI BuildVisualizationPanelUI(Transform canvas) =>
            CreateMenuPanel<VisualizationPanelUI>(canvas, out Transform panel)
                .SetField("titleText", CreateText("Title", panel))
                .SetField("clipsText", CreateText("Clips", panel))
                .SetField("backButton", CreateButton("BackButton", panel, "Back"));

        #endregion Battery Editor
        #region Stage Panels

        /// <summary>
        /// Stage panels use plain CreatePanel, so unlike the menus they get no menuManager field.
        /// </summary>
        public static BreakPanelUI BuildBreakPanelUI(Transform canvas) =>
            CreatePanel<BreakPanelUI>(canvas, out Transform panel)
                .SetField("breakText", CreateText("BreakText", panel))
                .SetField("timerText", CreateText("Timer", panel))
                .SetField("continueButton", CreateButton("ContinueButton", panel, "Continue"));

        public static InstructionsPanelUI BuildInstructionsPanelUI(Transform canvas) =>
            CreatePanel<InstructionsPanelUI>(canvas, out Transform panel)
                .SetField("titleText", CreateText("Title", panel))
                .SetField("instructionsText", CreateText("Instructions", panel))
                .SetField("continueButton", CreateButton("ContinueButton", panel, "Continue"));

        #endregion Stage Panels
        #region Task Engines

        public static DrawingTaskEngine BuildDrawingTaskEngine(Transform canvas)
        {
            DrawingTaskEngine engine = CreatePanel<DrawingTaskEngine>(canvas, out Transform panel);
            Text title = CreateText("Title", panel);
            // The drawing area is built at 1080 by 1440 by CreateDrawingImage, and its client is
            // wired to drawingImageClient.
            DrawingImageClient drawingImage = CreateDrawingImage(panel);

            // The pen and eraser buttons each get an Icon image child beside their label.
            Button penButton = CreateLocalizedButton("PenButton", panel, "Draw");
            CreateImage("Icon", penButton.transform);
            Button eraserButton = CreateLocalizedButton("EraserButton", panel, "Erase");
            CreateImage("Icon", eraserButton.transform);

            // The preview area is 300 by 800 and holds the "Submitted Drawings" label. Preview
            // images are made from the separate RawImage template under prefabs.
            GameObject preview = CreateObject("PreviewCanvas", panel);
            preview.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 800);
            Text submittedText = CreateLocalizedText("SubmittedDrawingsText", preview.transform, "Submitted Drawings");

            GameObject previewImage = CreatePrefab("PreviewImage");
            previewImage.AddComponent<RawImage>();

            // exampleTextures gets a one-element array holding a NamedTexture2D named "Cube" with
            // a new 256 by 256 texture. submittedDrawingsText takes the LocalizedText component,
            // not the Text; CreateLocalizedText added that component to the same object.
            return engine
                .SetField("clipPlayer", ClipPlayer(canvas))
                .SetField("titleText", title)
                .SetField("drawingImageClient", drawingImage)
                .SetField("exampleImage", Create<RawImage>("ExampleImage", panel))
                .SetField("instructionsText", CreateText("Instructions", panel))
                .SetField("shortInstructionsText", CreateText("ShortInstructions", panel))
                .SetField("penButton", penButton)
                .SetField("eraserButton", eraserButton)
                .SetField("clearButton", CreateLocalizedButton("ClearButton", panel, "Clear"))
                .SetField("submitButton", CreateLocalizedButton("SubmitButton", panel, "Submit"))
                .SetField("quitButton", CreateButton("QuitButton", panel, "Quit"))
                .SetField("continueButton", CreateLocalizedButton("ContinueButton", panel, "Continue"))
                .SetField("previewCanvas", preview)
                .SetField("arrowPrefab", CreateArrowPrefab())
                .SetField("previewImagePrefab", previewImage)
                .SetField("exampleTextures", new[] { new NamedTexture2D { Name = "Cube", Texture = new Texture2D(256, 256) } })
                .SetField("submittedDrawingsText", submittedText.GetComponent<LocalizedText>());
        }

        public static TrailMakingTaskEngine BuildTrailMakingTaskEngine(Transform canvas)
        {
            TrailMakingTaskEngine engine = CreatePanel<TrailMakingTaskEngine>(canvas, out Transform panel);

            // The circle template is 80 by 80 and has an Image plus a Label text child. The
            // start/end template instead puts Text and LocalizedText directly on its own object.
            GameObject circle = CreatePrefab("Circle");
            circle.GetComponent<RectTransform>().sizeDelta = new Vector2(80, 80);
            circle.AddComponent<Image>();
            CreateText("Label", circle.transform);
            GameObject startEnd = CreatePrefab("StartEnd");
            startEnd.AddComponent<Text>();
            startEnd.AddComponent<LocalizedText>();

            // title and completeText receive the Text returned by CreateLocalizedText, whose
            // object also carries a LocalizedText.
            return engine
                .SetField("clipPlayer", ClipPlayer(canvas))
                .SetField("title", CreateLocalizedText("Title", panel))
                .SetField("instructions", CreateText("Instructions", panel))
                .SetField("shortInstructions", CreateText("ShortInstructions", panel))
                .SetField("completeText", CreateLocalizedText("CompleteText", panel))
                .SetField("drawingImageClient", CreateDrawingImage(panel))
                .SetField("continueButton", CreateLocalizedButton("ContinueButton", panel, "Continue"))
                .SetField("replayButton", CreateLocalizedButton("ReplayButton", panel, "Restart"))
                .SetField("quitButton", CreateButton("QuitButton", panel, "Quit"))
                .SetField("circlePrefab", circle)
                .SetField("arrowPrefab", CreateArrowPrefab())
                .SetField("startEndPrefab", startEnd);
        }

        public static QuestionTaskEngine BuildQuestionTaskEngine(Transform canvas)
        {
            QuestionTaskEngine engine = CreatePanel<QuestionTaskEngine>(canvas, out Transform panel);

            // The answer panel template is 600 by 80 and holds one AnswerButton child. The grid
            // answer button template's CircleImage child starts inactive.
            GameObject answerPanel = CreatePrefab("AnswerPanel");
            answerPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 80);
            CreateButton("AnswerButton", answerPanel.transform);
            GameObject gridAnswerText = CreatePrefab("GridAnswerText");
            gridAnswerText.AddComponent<Text>();
            GameObject gridAnswerButton = CreateButton("GridAnswerButton", prefabs).gameObject;
            CreateImage("CircleImage", gridAnswerButton.transform).gameObject.SetActive(false);
            GameObject gridQuestionText = CreatePrefab("GridQuestionText");
            gridQuestionText.AddComponent<Text>();

            // modePanelManager is read from the canvas, so Build must have added ModePanelManager
            // before this runs. The four layout containers are empty RectTransforms under the
            // panel.
            return engine
                .SetField("clipPlayer", ClipPlayer(canvas))
                .SetField("modePanelManager", canvas.GetComponent<ModePanelManager>())
                .SetField("titleText", CreateText("Title", panel))
                .SetField("singleQuestionText", CreateText("QuestionText", panel))
                .SetField("singleAnswerPanel", CreateObject("SingleAnswerPanel", panel).GetComponent<RectTransform>())
                .SetField("multiAnswerPanel", CreateObject("MultiAnswerPanel", panel).GetComponent<RectTransform>())
                .SetField("multiAnswerButtonPanel", CreateObject("MultiAnswerButtonPanel", panel).GetComponent<RectTransform>())
                .SetField("multiQuestionPanel", CreateObject("MultiQuestionPanel", panel).GetComponent<RectTransform>())
                .SetField("continueButton", CreateLocalizedButton("ContinueButton", panel, "Continue"))
                .SetField("quitButton", CreateButton("QuitButton", panel, "Quit"))
                .SetField("answerPanelPrefab", answerPanel)
                .SetField("gridAnswerTextPrefab", gridAnswerText)
                .SetField("gridAnswerButtonPrefab", gridAnswerButton)
                .SetField("gridQuestionTextPrefab", gridQuestionText)
                .SetField("arrowPrefab", CreateArrowPrefab());
        }

        public static OpenIntervalTaskEngine BuildOpenIntervalTaskEngine(Transform canvas)
        {
            OpenIntervalTaskEngine engine = CreatePanel<OpenIntervalTaskEngine>(canvas, out Transform panel);
            // The error text is created inside this panel, so toggling the panel's object also
            // shows or hides the text. Both the text and the panel are wired.
            GameObject errorPanel = CreateObject("ErrorTextPanel", panel);
            // The key "ParameterDisplay" is capitalised to match the engine's field name exactly,
            // unlike the lower-case keys used elsewhere.
            return engine
                .SetField("clipPlayer", ClipPlayer(canvas))
                .SetField("ParameterDisplay", CreateText("ParameterDisplay", panel))
                .SetField("instructionsText", CreateText("Instructions", panel))
                .SetField("responseLightNeutral", CreateImage("ResponseLightNeutral", panel))
                .SetField("responseLightIlluminated", CreateImage("ResponseLightIlluminated", panel))
                .SetField("errorText", CreateText("ErrorText", errorPanel.transform))
                .SetField("errorTextPanel", errorPanel)
                .SetField("taskButton", CreateButton("TaskButton", panel, "Respond"))
                .SetField("quitButton", CreateButton("QuitButton", panel, "Quit"));
        }

        #endregion Task Engines
    }
}
