/*
 * Runs one stage of a drawing task in a battery: an instructions screen, copying an example
 * picture, or drawing freehand. BeginTask stores the stage and hides the UI, and PortraitAcquired
 * later builds that stage's screen and fresh logging state. Until then, the starting flag keeps
 * Update from enforcing time limits. While the user draws, the drawing client's stroke callbacks
 * feed a per-drawing summary and an event log. Each cleared or submitted drawing becomes a PNG
 * plus an entry in imagesLog. FinishTask writes the stage log, resets state and either advances or
 * aborts the battery, depending on the quitting flag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using System;
using System.Collections.Generic;
using System.Linq;

using RALNOFEN.Audio;
using RALNOFEN.Drawing;
using RALNOFEN.Users;
using RALNOFEN.UI.Dialogs;
using RALNOFEN.Parameters;
using Localization;
using RALNOFEN.Utility;
using LightJson;
using ACT.Drawing;


public class DrawingTaskEngine : ACT.Utility.PortraitModePanel
{
    // Various actions that the engine needs to perform
    [Header ("Engine References")]
    [SerializeField] private RALNOFENClipPlayer clipPlayer = null;


    // UI Elements that are part of the drawing task
    [Header("Drawing Task Elements")]
    [SerializeField] private Text titleText = null;
    /// <summary>
    /// Surface the user draws on; its callbacks are wired up in Awake.
    /// </summary>
    [SerializeField] private DrawingImageClient drawingImageClient = null;
    /// <summary>
    /// Shows the copy stage's example picture, looked up by name in exampleTextureMap.
    /// </summary>
    [SerializeField] private RawImage exampleImage = null;
    /// <summary>
    /// The long instructions text is used only by the instructions stage; every other stage puts
    /// its instructions in shortInstructionsText.
    /// </summary>
    [SerializeField] private Text instructionsText = null;
    [SerializeField] private Text shortInstructionsText = null;
    [SerializeField] private Button penButton = null;
    [SerializeField] private Button eraserButton = null;
    [SerializeField] private Button clearButton = null;
    [SerializeField] private Button submitButton = null;
    [SerializeField] private Button quitButton;
    [SerializeField] private Button continueButton = null;
    /// <summary>
    /// Holds the thumbnails of submitted drawings and is shown only when a freehand stage allows
    /// multiple submissions; its first Text child is treated as the title when laying out
    /// thumbnails.
    /// </summary>
    [SerializeField] private GameObject previewCanvas = null;

    [Header("Instructions")]
    [SerializeField] private float arrowBounceLength = 75;
    /// <summary>
    /// Passed to the Bouncer together with arrowBounceLength when the arrow is created in Awake, so
    /// later changes in the inspector don't affect an already-built arrow.
    /// </summary>
    [SerializeField] private float arrowBounceSpeed = 2;

    [Header("Prefabs")]
    [SerializeField] private GameObject arrowPrefab = null;
    /// <summary>
    /// Instantiated once per submitted drawing; it must carry a RawImage and a RectTransform.
    /// </summary>
    [SerializeField] private GameObject previewImagePrefab = null;

    [Header("Textures")]
    [SerializeField] private NamedTexture2D[] exampleTextures = null;

    [Header("Sizes")]
    [SerializeField] private SizeUnit penRadiusUnit = SizeUnit.Centimeters;
    /// <summary>
    /// Radii are applied in Start in the chosen unit, so the pen and eraser sizes are independent
    /// of the texture resolution.
    /// </summary>
    [SerializeField] private float penRadius = 0.2f;
    [SerializeField] private SizeUnit eraserRadiusUnit = SizeUnit.Centimeters;
    [SerializeField] private float eraserRadius = 0.5f;

    [Header("Localization")]
    [SerializeField] private LocalizedText submittedDrawingsText = null;

    // Navigation arrow
    private GameObject arrowGameObject = null;
    /// <summary>
    /// Animates the arrow and is ticked every frame from Update, even before a stage has finished
    /// starting.
    /// </summary>
    private ACT.Utility.Bouncer arrowBouncer = null;

    /// <summary>
    /// Maps example names to textures; if two entries share a name, the last one in exampleTextures
    /// wins.
    /// </summary>
    private Dictionary<string, Texture2D> exampleTextureMap = null;

    /// <summary>
    /// Child images and texts of the pen and eraser buttons, cached in Awake and recoloured by
    /// SetDrawMode to show which tool is active.
    /// </summary>
    private Image penImage = null;
    private Image eraserImage = null;
    private Text penText = null;
    private Text eraserText = null;
    /// <summary>
    /// Colours captured from the scene in Awake so an inactive tool's label can go back to its
    /// designed colour.
    /// </summary>
    private Color penTextInitialColor = new Color();
    private Color eraserTextInitialColor = new Color();
    
    /// <summary>
    /// Current stage; null between tasks, which also makes Update's stage switch match nothing.
    /// </summary>
    DrawingBaseStageInfo baseStageInfo = null;
    ConfigurationOptions configurationOptions = null;
    private double taskStartTime = 0;
    /// <summary>
    /// Stays -1 until FocusAcquired records the real frame rate that FocusLost restores.
    /// </summary>
    private int originalTargetFramerate = -1;

    /// <summary>
    /// Set by ConfirmQuit so the next Update finishes the task through the abort path instead of
    /// advancing.
    /// </summary>
    private bool quitting = false;
    /// <summary>
    /// True from BeginTask until PortraitAcquired completes, so no time limit is checked against a
    /// half-built stage.
    /// </summary>
    private bool starting = true;

    // Used to track cleared and submitted drawings
    List<GameObject> previewImages = null;
    /// <summary>
    /// A value of 0 means no stroke has begun since the last reset; OnDragBegin only stamps the
    /// start while it is still 0.
    /// </summary>
    double drawingStartTime = 0;
    double drawingEndTime = 0;
    /// <summary>
    /// Entries for every cleared or submitted drawing in the current task; its Count also numbers
    /// the PNG files.
    /// </summary>
    private readonly JsonArray imagesLog = new JsonArray();

    /// <summary>
    /// Stroke statistics for the drawing in progress; it is replaced after every logged drawing so
    /// each entry holds only its own strokes.
    /// </summary>
    ACT.Drawing.DrawingTaskSummaryData drawingSummary = null;
    /// <summary>
    /// Stays null for the instructions stage, which is why every use is null-conditional.
    /// </summary>
    private DrawingTaskLog eventLog = null;

    /// <summary>
    /// Sets up state that doesn't depend on a stage: texture lookup, button handlers, the hidden
    /// arrow, cached tool visuals and drawing callbacks.
    /// </summary>
    private void Awake()
    {
        // Load all example textures
        exampleTextureMap = new Dictionary<string, Texture2D>(exampleTextures.Length);
        foreach (var exampleTexture in exampleTextures)
            exampleTextureMap[exampleTexture.Name] = exampleTexture.Texture;

        // Hook up callbacks and any rendering modifications needed
        continueButton.onClick.AddListener(ContinueButtonPressed);

        penButton.onClick.AddListener(() => SetDrawMode(DrawingImageClient.DrawModeEnum.Draw));
        eraserButton.onClick.AddListener(() => SetDrawMode(DrawingImageClient.DrawModeEnum.Erase));
        clearButton.onClick.AddListener(ClearImagePrompt);
        submitButton.onClick.AddListener(SubmitImagePressed);
        quitButton.onClick.AddListener(QuitButtonPressed);

        // Grab the arrow prefab
        arrowGameObject = Instantiate(arrowPrefab);
        arrowGameObject.transform.localScale = Vector3.one;
        arrowGameObject.SetActive(false);
        arrowBouncer = new ACT.Utility.Bouncer(arrowGameObject, arrowBounceLength, arrowBounceSpeed);

        // Store some image / text components so we don't have to perform look-ups later
        penImage = penButton.GetComponentsInChildren<Image>().Where(c => c.gameObject != penButton.gameObject).First();
        eraserImage = eraserButton.GetComponentsInChildren<Image>().Where(c => c.gameObject != eraserButton.gameObject).First();
        penText = penButton.GetComponentsInChildren<Text>().Where(c => c.gameObject != penButton.gameObject).First();
        eraserText = eraserButton.GetComponentsInChildren<Text>().Where(c => c.gameObject != eraserButton.gameObject).First();

        penTextInitialColor = penText.color;
        eraserTextInitialColor = eraserText.color;

        // Initialize the drawing engine to draw mode, and hook up all callbacks
        drawingImageClient.DrawMode = DrawingImageClient.DrawModeEnum.Draw;
        drawingImageClient.OnDragBegin = OnDragBegin;
        drawingImageClient.OnDrag = OnDrag;
        drawingImageClient.OnDragEnd = OnDragEnd;
        drawingImageClient.OnRawDragEvent = OnRawDragEvent;
    }
    /// <summary>
    /// Radii are pushed to the client here, after Awake on all objects has run.
    /// </summary>
    private void Start()
    {
        drawingImageClient.SetDrawRadius(penRadiusUnit, penRadius);
        drawingImageClient.SetEraseRadius(eraserRadiusUnit, eraserRadius);
    }

    /// <summary>
    /// Quitting takes priority and finishes the task; FinishTask clears the flag, so this happens
    /// once per quit.
    /// </summary>
    private void Update()
    {
        if (quitting)
        {
            FinishTask();
            return;
        }

        arrowBouncer.Update();
        if (starting)
            return;
        // The instructions stage has no per-frame work, and a null stage after ResetTask matches
        // no case.
        switch (baseStageInfo)
        {
            case DrawingCopyStageInfo copyStageInfo:
                UpdateCopy(copyStageInfo);
                break;
            case DrawingFreehandStageInfo freehandStageInfo:
                UpdateFreehand(freehandStageInfo);
                break;
        }
    }

    /// <summary>
    /// Returning true accepts the stroke. Only the first stroke of a drawing sets drawingStartTime,
    /// so the logged start covers the whole drawing.
    /// </summary>
    private bool OnDragBegin(int x, int y)
    {
        if (drawingStartTime == 0)
        {
            drawingStartTime = Epoch.Time;
        }

        drawingSummary?.InitPause(x, y);
        drawingSummary?.RecordTouch();
        return true;
    }
    private void OnDrag(int x, int y)
    {
        drawingSummary?.RecordPause(x, y);
    }
    /// <summary>
    /// Overwritten on every lift, so by logging time it holds the end of the last stroke.
    /// </summary>
    private void OnDragEnd(int x, int y)
    {
        drawingEndTime = Epoch.Time;
        drawingSummary?.RecordPause(x, y);
        drawingSummary?.RecordLift();
    }
    /// <summary>
    /// Records every raw pointer event, alongside the smoothed drag callbacks, for pressure
    /// statistics and the event log.
    /// </summary>
    private void OnRawDragEvent(DrawingImageClient.RawDragEventType type, PointerEventData eventData, int x, int y)
    {
        int texWidth = drawingImageClient.ImageWidth;
        int texHeight = drawingImageClient.ImageHeight;
        // With no texture yet, coordinates are meaningless, so nothing is recorded.
        if (texWidth < 1 || texHeight < 1) { return; }

        double pressure = 0.0;
        // The pointer id is used as an index into the current touches; a mouse pointer has a
        // negative id, and an id past the touch count fails the bounds check, so both record a
        // pressure of 0.
        if (eventData != null && eventData.pointerId >= 0 && eventData.pointerId < Input.touches.Length)
        {
            var unityTouch = Input.touches[eventData.pointerId];
            pressure = unityTouch.pressure;
        }

        switch (type)
        {
            case DrawingImageClient.RawDragEventType.Down:
                drawingSummary?.InitRawStats(x, y);
                eventLog?.LogDown(x, y);
                break;
            case DrawingImageClient.RawDragEventType.Drag:
                drawingSummary?.RecordRawStats(x, y, pressure);
                eventLog?.LogDrag(x, y, pressure);
                break;
            case DrawingImageClient.RawDragEventType.Up:
                drawingSummary?.ResetRawStats();
                eventLog?.LogUp(x, y);
                break;
        }
    }

    /// <summary>
    /// Begins a drawing task based on the provided stage info.
    /// </summary>
    public void BeginTask(DrawingBaseStageInfo baseStageInfo)
    {
        this.starting = true;
        this.baseStageInfo = baseStageInfo;

        // Must come first: AttachArrowGameObject reads TapArrowText from the configuration loaded
        // here.
        ApplyConfiguration();

        taskStartTime = Epoch.Time;

        HideAllUI();
        AttachArrowGameObject();

        // Have to go through PortraitModePanel to enable font auto-sizing support
        AllowPortraitAcquired = true;
    }
    /// <summary>
    /// Builds the stage screen, opens the event log for drawing stages and resets all per-drawing
    /// state before clearing starting. That order lets Update's time-limit check run only against a
    /// fully built stage.
    /// </summary>
    protected override void PortraitAcquired()
    {
        // Turn on the instructions
        if (baseStageInfo.Instructions?.Length > 0)
        {
            if (baseStageInfo is DrawingInstructionsStageInfo)
            {
                instructionsText.gameObject.SetActive(true);
                instructionsText.text = baseStageInfo.Instructions;
            }
            else
            {
                shortInstructionsText.gameObject.SetActive(true);
                shortInstructionsText.text = baseStageInfo.Instructions;
            }
        }

        switch (baseStageInfo)
        {
            case DrawingInstructionsStageInfo instructionsStageInfo:
                StartInstructions(instructionsStageInfo);
                break;
            case DrawingCopyStageInfo copyStageInfo:
                StartCopy(copyStageInfo);
                break;
            case DrawingFreehandStageInfo freehandStageInfo:
                StartFreehand(freehandStageInfo);
                break;
        }

        // Instructions stages only log their start time and settings in FinishTask, so they get no
        // event log.
        if (!(baseStageInfo is DrawingInstructionsStageInfo))
        {
            eventLog = new DrawingTaskLog();
            eventLog.LogStart(baseStageInfo.Serialize());
        }

        // Configure initial drawing options
        SetDrawMode(DrawingImageClient.DrawModeEnum.Draw);
        drawingImageClient.ClearImage();
        drawingStartTime = 0;
        drawingEndTime = 0;
        imagesLog.Clear();
        drawingSummary = new ACT.Drawing.DrawingTaskSummaryData();
        starting = false;
    }

    /// <summary>
    /// An explicit button takes priority; otherwise the arrow points at the continue button only
    /// when the stage asks for it. If there is no target, the label is reset and the arrow hidden.
    /// </summary>
    private void AttachArrowGameObject(Button button = null)
    {
        RectTransform attachElement = null;
        if (button != null)
            attachElement = button.GetComponent<RectTransform>();
        else if (baseStageInfo != null && baseStageInfo.ShowContinueArrow)
            attachElement = continueButton.GetComponent<RectTransform>();

        if (attachElement != null)
        {
            // Passing false keeps the arrow's local position and scale relative to the new parent
            // instead of preserving its world placement.
            arrowGameObject.transform.SetParent(attachElement, false);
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
    /// Switches the client's tool and highlights it: the active tool's icon and label turn green,
    /// the inactive icon turns black and its label returns to its original colour.
    /// </summary>
    private void SetDrawMode(DrawingImageClient.DrawModeEnum drawMode)
    {
        // Engine
        drawingImageClient.DrawMode = drawMode;

        // Button appearances
        var handColor = new Color(0, 0.75f, 0);
        penImage.color = (drawMode == DrawingImageClient.DrawModeEnum.Draw) ? handColor : Color.black;
        eraserImage.color = (drawMode == DrawingImageClient.DrawModeEnum.Erase) ? handColor : Color.black;
        penText.color = (drawMode == DrawingImageClient.DrawModeEnum.Draw) ? penImage.color : penTextInitialColor;
        eraserText.color = (drawMode == DrawingImageClient.DrawModeEnum.Erase) ? eraserImage.color : eraserTextInitialColor;
    }

    /// <summary>
    /// On confirm, the current drawing is logged as cleared before the canvas is wiped, because
    /// LogDrawing reads the cropped texture from the canvas. An empty canvas logs nothing.
    /// </summary>
    private void ClearImagePrompt()
    {
        // Alert the user of the pending deletion and give them a chance to cancel
        ModalDialog.ShowCustomSimpleModal(configurationOptions.ClearDrawingTitleText,
            configurationOptions.ClearDrawingBodyText, configurationOptions.ClearDrawingConfirmText, configurationOptions.ClearDrawingCancelText, "",
            response => {
                switch (response)
                {
                    case ModalDialog.Response.ConfirmAccept:
                        LogDrawing(false);
                        drawingImageClient.ClearImage();

                        eventLog?.LogClear();

                        break;
                    case ModalDialog.Response.Cancel:
                        break;
                    default:
                        Debug.LogError(string.Format("Unexpected ModalDialog.Response: {0}", response));
                        break;
                }
            });
    }

    /// <summary>
    /// Logs the current drawing as submitted, clears the canvas for the next one and lays out every
    /// thumbnail again. An empty canvas yields a null texture and is ignored.
    /// </summary>
    private void SubmitImagePressed()
    {
        Texture2D texture = drawingImageClient.GetCroppedTexture();

        if (texture == null)
            return;

        // Clear our drawing
        drawingImageClient.ClearImage();

        // Create and position the preview element for this drawing
        LogDrawing(texture, true);

        eventLog?.LogSubmit();

        RectTransform canvasRect = previewCanvas.GetComponent<RectTransform>();
        // Leaves a 20 unit margin across the preview canvas width.
        float canvasWidth = canvasRect.sizeDelta.x - 20;

        var instance = Instantiate(previewImagePrefab);
        var instanceRect = instance.GetComponent<RectTransform>();
        instanceRect.localScale = Vector3.one;
        instanceRect.SetParent(canvasRect, false);
        instance.GetComponent<RawImage>().texture = texture;
        instance.SetActive(true);
        previewImages.Add(instance);

        // Thumbnails start 10 units below the title text's height.
        float titleYOffset = previewCanvas.GetComponentInChildren<Text>().GetComponent<RectTransform>().rect.height + 10;

        const int minElements = 4;
        float maxHeight = canvasRect.rect.height - titleYOffset - 10;
        // The stack is divided into at least four slots so a few drawings don't become huge. For
        // example, with a canvas 500 tall and a title 40 tall, titleYOffset is 50 and maxHeight is
        // 440; two drawings still get slots 110 tall.
        int numElements = previewImages.Count > minElements ? previewImages.Count : minElements;
        float elementHeight = maxHeight / numElements;

        for (int i = 0; i < previewImages.Count; i++)
        {
            RectTransform currImageRect = previewImages[i].GetComponent<RectTransform>();
            Texture2D currTex = (Texture2D)previewImages[i].GetComponent<RawImage>().texture;

            // Preserve drawings at their aspect ratio, shrinking if we don't have enough room to fit
            float currWidth = Mathf.Ceil((float)currTex.width / currTex.height * elementHeight);
            float currHeight = elementHeight;
            float currPosOffset = titleYOffset + elementHeight * i;
            if (currWidth > canvasWidth)
            {
                currWidth = canvasWidth;
                currHeight = Mathf.Ceil((float)currTex.height / currTex.width * canvasWidth);
                currPosOffset += (elementHeight - currHeight) / 2;
            }
            // Offsets are negated so each slot sits further down from the top of the canvas.
            currImageRect.anchoredPosition = new Vector2(0, -currPosOffset);
            currImageRect.sizeDelta = new Vector2(currWidth, currHeight);
        }
    }

    /// <summary>
    /// Logs whatever is on the canvas now; it is used by clear and by FinishTask for the last
    /// drawing.
    /// </summary>
    private void LogDrawing(bool submitted)
    {
        Texture2D drawingTexture = drawingImageClient.GetCroppedTexture();
        if(drawingTexture == null) //If the user has not drawn anything, there will be no drawing texture to log
            return;

        LogDrawing(drawingTexture, submitted);
    }

    /// <summary>
    /// Writes the PNG and a log entry for one drawing. Files are numbered by imagesLog.Count, so
    /// cleared and submitted drawings share one sequence across the task. Afterwards the timestamps
    /// and summary are reset so the next drawing starts fresh.
    /// </summary>
    private void LogDrawing(Texture2D drawingTexture, bool submitted)
    {
        string filename = LogManager.LogBinaryFile(drawingTexture.EncodeToPNG(), imagesLog.Count, submitted ? "SubmittedDrawing" : "ClearedDrawing", ".png");

        imagesLog.Add(new JsonObject()
        {
            ["Type"] = submitted ? "Submit" : "Clear",
            ["Time"] = Epoch.Time,
            ["DrawStartTime"] = drawingStartTime,
            ["DrawEndTime"] = drawingEndTime,
            ["Filename"] = System.IO.Path.GetFileName(filename),
            ["Stats"] = drawingSummary.Summary
        });

        drawingStartTime = 0;
        drawingEndTime = 0;
        drawingSummary = new ACT.Drawing.DrawingTaskSummaryData();
    }

    /// <summary>
    /// Hides every stage-specific element and disables drawing; the title and quit button stay as
    /// they are.
    /// </summary>
    private void HideAllUI()
    {
        exampleImage.gameObject.SetActive(false);
        instructionsText.gameObject.SetActive(false);
        shortInstructionsText.gameObject.SetActive(false);
        penButton.gameObject.SetActive(false);
        eraserButton.gameObject.SetActive(false);
        clearButton.gameObject.SetActive(false);
        submitButton.gameObject.SetActive(false);
        continueButton.gameObject.SetActive(false);
        previewCanvas.gameObject.SetActive(false);
        drawingImageClient.AllowDrawing = false;
    }

    /// <summary>
    /// Reached from the continue button, an expired time limit or a confirmed quit. Drawing stages
    /// first log the canvas as a final submitted drawing, then the whole task.
    /// </summary>
    private void FinishTask()
    {
        switch (baseStageInfo)
        {
            case DrawingInstructionsStageInfo instructionsStageInfo:
                LogManager.LogDrawingInstructions(taskStartTime, baseStageInfo.Serialize());
                break;
            case DrawingCopyStageInfo _:
            case DrawingFreehandStageInfo _:
                LogDrawing(true);
                LogManager.LogDrawingTask(taskStartTime, baseStageInfo.Serialize(), imagesLog);
                break;
        }

        eventLog?.LogEnd();
        eventLog?.CloseFile(true);
        eventLog = null;

        // Saved before ResetTask clears the stage and before the battery is advanced or aborted.
        PlayerData.Save();

        ResetTask();
        // Blocks further continue presses until FocusAcquired makes the button usable again.
        continueButton.interactable = false;
        drawingImageClient.AllowDrawing = false;

        HideAllUI();

        // The flag is cleared before aborting so a later task doesn't start out quitting.
        if (quitting)
        {
            quitting = false;
            BatteryManager.AbortBattery();
        }
        else
            BatteryManager.AdvanceBatteryStage();
    }

    //
    // UI Event Handlers
    //
    private void ContinueButtonPressed()
    {
        FinishTask();
    }

    /// <summary>
    /// The quit dialog texts are fixed here rather than taken from ConfigurationOptions.
    /// </summary>
    private void QuitButtonPressed()
    {
        ModalDialog.ShowSimpleModal(ModalDialog.Mode.NoAccept, "Confirm Quit", "Are you sure you want to quit the current battery?", response => {
            switch (response)
            {
                case ModalDialog.Response.ConfirmAccept:
                    ConfirmQuit();
                    break;
                case ModalDialog.Response.Cancel:
                    break;
                default:
                    Debug.LogError(string.Format("Unexpected ModalDialog.Response: {0}", response));
                    break;
            }
        });
    }

    /// <summary>
    /// Stops both audio players, then defers the finish to the next Update through the quitting
    /// flag.
    /// </summary>
    private void ConfirmQuit()
    {
        // Stop the clip manually since we aren't going the normal task-finishing route
        clipPlayer.Stop(false);
        Stimuli.PreBuiltNoise.ContinuousClipPlayer.Stop();
        
        quitting = true;
    }


    private void StartInstructions(DrawingInstructionsStageInfo instructionsStageInfo)
    {
        titleText.text = configurationOptions.InstructionsTitleText;

        // Setup the UI
        continueButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// If the example name isn't in exampleTextureMap, an error is shown in place of the picture
    /// and drawing stays disabled, since HideAllUI turned it off. The continue button still
    /// appears, so the stage can be left.
    /// </summary>
    private void StartCopy(DrawingCopyStageInfo copyStageInfo)
    {
        titleText.text = configurationOptions.CopyTitleText;

        // Load the example texture and attach it to the UI
        Texture2D exampleTexture = null;
        if (exampleTextureMap.TryGetValue(copyStageInfo.ExampleDrawing, out exampleTexture))
        {
            exampleImage.gameObject.SetActive(true);
            exampleImage.texture = exampleTexture;
            drawingImageClient.AllowDrawing = true;
            // Pen and eraser are shown only together and only when erasing is allowed; the clear
            // button is always shown.
            penButton.gameObject.SetActive(copyStageInfo.AllowErase);
            eraserButton.gameObject.SetActive(copyStageInfo.AllowErase);
            clearButton.gameObject.SetActive(true);
        }
        else
        {
            shortInstructionsText.gameObject.SetActive(true);
            shortInstructionsText.text = "ERROR: Image for " + copyStageInfo.ExampleDrawing + " not found!";
        }

        // Setup other UI elements
        continueButton.gameObject.SetActive(true);
    }
    private void UpdateCopy(DrawingCopyStageInfo copyStageInfo)
    {
        EnforceTimeLimit(copyStageInfo.TimeLimit);
    }

    /// <summary>
    /// Uses the recall title. A submit button, preview canvas and new thumbnail list appear only
    /// when multiple submissions are allowed, so previewImages stays null otherwise.
    /// </summary>
    private void StartFreehand(DrawingFreehandStageInfo freehandStageInfo)
    {
        titleText.text = configurationOptions.RecallTitleText;

        // Setup the UI
        drawingImageClient.AllowDrawing = true;
        penButton.gameObject.SetActive(freehandStageInfo.AllowErase);
        eraserButton.gameObject.SetActive(freehandStageInfo.AllowErase);
        clearButton.gameObject.SetActive(true);
        continueButton.gameObject.SetActive(true);
        if (freehandStageInfo.SubmitMultiple)
        {
            submitButton.gameObject.SetActive(true);
            previewCanvas.gameObject.SetActive(true);
            previewImages = new List<GameObject>();
        }
    }
    private void UpdateFreehand(DrawingFreehandStageInfo freehandStageInfo)
    {
        EnforceTimeLimit(freehandStageInfo.TimeLimit);
    }

    /// <summary>
    /// The limit is multiplied by 1000 before it is compared with the elapsed Epoch.Time
    /// difference. A limit of 60 ends the task once more than 60000 has passed. A limit of 0 or
    /// less means no limit, and a taskStartTime of 0 after ResetTask stops the check.
    /// </summary>
    private void EnforceTimeLimit(double timeLimit)
    {
        if (timeLimit > 0 && taskStartTime > 0 && Epoch.Time - taskStartTime > timeLimit * 1000)
            FinishTask();
    }

    /// <summary>
    /// Clearing the stage makes Update skip stage work, and zeroing the start time turns off
    /// EnforceTimeLimit.
    /// </summary>
    public void ResetTask()
    {
        baseStageInfo = null;
        taskStartTime = 0;
    }

    //
    // PortraitModePanel overrides
    //
    private void ApplyConfiguration()
    {
        configurationOptions = BatteryManager.GetConfiguration<ConfigurationOptions>();
        
        continueButton.GetComponent<LocalizedButton>().SetText(configurationOptions.ContinueButtonText);
        clearButton.GetComponent<LocalizedButton>().SetText(configurationOptions.ClearButtonText);
        eraserButton.GetComponent<LocalizedButton>().SetText(configurationOptions.EraseButtonText);
        penButton.GetComponent<LocalizedButton>().SetText(configurationOptions.DrawButtonText);
        submitButton.GetComponent<LocalizedButton>().SetText(configurationOptions.SubmitButtonText);
        submittedDrawingsText.SetText(configurationOptions.SubmittedDrawingsText);
    }

    /// <summary>
    /// Remembers the current target frame rate so FocusLost can restore it, sets the target to the
    /// screen refresh rate, re-enables continue and makes this client the active drawing image.
    /// </summary>
    public override void FocusAcquired()
    {
        base.FocusAcquired();

        // Setup our frame rate
        originalTargetFramerate = Application.targetFrameRate;
        Application.targetFrameRate = Screen.currentResolution.refreshRate;

        continueButton.interactable = true;

        drawingImageClient.SetAsActiveImage();
    }

    /// <summary>
    /// Restores the frame rate and destroys the thumbnails so a later task starts with an empty
    /// preview list.
    /// </summary>
    public override void FocusLost()
    {
        base.FocusLost();

        // Reset the frame rate
        Application.targetFrameRate = originalTargetFramerate;

        if (previewImages != null)
        {
            foreach (GameObject previewImage in previewImages)
            {
                UnityEngine.Object.Destroy(previewImage);
            }
            previewImages.Clear();
        }
    }

    /// <summary>
    /// Each field attribute declares a setting key, its label and default text; the
    /// DisplayInputField attribute on each property below binds to that same key, so the two must
    /// match.
    /// </summary>
    [PropertyChoiceTitle("Drawing Options", "DrawingOptions", ChoiceRenderingModifier.Title)]
    [StringFieldDisplay("ContinueButtonText", "Continue Button Text", "Continue")]
    [StringFieldDisplay("TapArrowText", "Tap Arrow Text", "TAP")]
    [StringFieldDisplay("ClearButtonText", "Clear Button Text", "Clear")]
    [StringFieldDisplay("EraseButtonText", "Erase Button Text", "Erase")]
    [StringFieldDisplay("DrawButtonText", "Draw Button Text", "Draw")]
    [StringFieldDisplay("SubmitButtonText", "Submit Button Text", "Submit")]
    [StringFieldDisplay("SubmittedDrawingsText", "Submitted Drawings Text", "Submitted Drawings")]
    [StringFieldDisplay("ClearDrawingTitleText", "Clear Drawing Title Text", "Confirm Clear")]
    [StringFieldDisplay("ClearDrawingConfirmText", "Clear Drawing Confirm Button Text", "Confirm")]
    [StringFieldDisplay("ClearDrawingCancelText", "Clear Drawing Cancel Button Text", "Cancel")]
    [MultiLineStringFieldDisplay("ClearDrawingBodyText", "Clear Drawing Body Text", "Are you sure you want to clear the drawing?")]
    [StringFieldDisplay("InstructionsTitleText", "Instructions Title Text", "Instructions")]
    [StringFieldDisplay("CopyTitleText", "Copy Title Text", "Copy Drawing")]
    [StringFieldDisplay("RecallTitleText", "Recall Title Text", "Recall Drawings")]
    public class ConfigurationOptions : CommonPropertyGroup, Stimuli.IBatteryStageConfiguration
    {
        /// <summary>
        /// Name under which the battery identifies this stage's configuration.
        /// </summary>
        public string BatteryStageName => "ACT: Drawing";

        [DisplayInputField("ContinueButtonText")]
        public string ContinueButtonText { get; set; }

        [DisplayInputField("TapArrowText")]
        public string TapArrowText { get; set; }

        [DisplayInputField("ClearButtonText")]
        public string ClearButtonText { get; set; }

        [DisplayInputField("EraseButtonText")]
        public string EraseButtonText { get; set; }

        [DisplayInputField("DrawButtonText")]
        public string DrawButtonText { get; set; }

        [DisplayInputField("SubmitButtonText")]
        public string SubmitButtonText { get; set; }

        [DisplayInputField("SubmittedDrawingsText")]
        public string SubmittedDrawingsText { get; set; }

        [DisplayInputField("ClearDrawingTitleText")]
        public string ClearDrawingTitleText { get; set; }

        [DisplayInputField("ClearDrawingBodyText")]
        public string ClearDrawingBodyText { get; set; }

        [DisplayInputField("ClearDrawingConfirmText")]
        public string ClearDrawingConfirmText { get; set; }

        [DisplayInputField("ClearDrawingCancelText")]
        public string ClearDrawingCancelText { get; set; }

        [DisplayInputField("InstructionsTitleText")]
        public string InstructionsTitleText { get; set; }

        [DisplayInputField("CopyTitleText")]
        public string CopyTitleText { get; set; }

        [DisplayInputField("RecallTitleText")]
        public string RecallTitleText { get; set; }
    }
}
