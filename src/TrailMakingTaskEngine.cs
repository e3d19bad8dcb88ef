/*
 * Runs the trail-making stages of a test battery (instructions, an animated demonstration, and a
 * drawing task where the user links labelled circles in order) on a portrait panel. BeginTask
 * stores the stage and loads configuration; PortraitAcquired then turns physical sizes into pixels
 * and calls InitTask, which builds the circles through SetCircleGrid. Drag callbacks from
 * drawingImageClient hit-test each point with CircleCalculator, and EnteredCircle and ExitedCircle
 * either advance lastCorrectCircle or count errors, drawing fading lines and circles as feedback.
 * Each frame, Update replays any loaded reconstruction log, steps the demo drawer, advances fades
 * and checks the stop and soft-continue rules. FinishTask logs the stage and, for task stages,
 * waits for a screenshot before advancing the battery.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using ACT.TrailMaking;
using ACT.Utility;
using Localization;

using RALNOFEN.Audio;
using RALNOFEN.DataStructures.Generic;
using RALNOFEN.Drawing;
using RALNOFEN.Parameters;
using RALNOFEN.Scripting;
using RALNOFEN.Users;
using RALNOFEN.UI.Dialogs;
using RALNOFEN.Utility;

using LightJson;

using Stimuli;
using Stimuli.PreBuiltNoise;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TrailMakingTaskEngine : PortraitModePanel
{
    #region Unity Editor Fields
    [Header("Engine References")]
    [SerializeField] private RALNOFENClipPlayer clipPlayer = default;

    [Header("Sizes")]
    [SerializeField] private SizeUnit penRadiusUnit = SizeUnit.Centimeters;
    /// <summary>
    /// Measured in penRadiusUnit; PortraitAcquired converts it to penPixelRadius using DPI, with no
    /// sheet scaling.
    /// </summary>
    [SerializeField] private float penRadius = 0.1f;
    [SerializeField] private SizeUnit circleRadiusUnit = SizeUnit.Centimeters;
    /// <summary>
    /// PortraitAcquired scales this by how large the image is compared with an 8.5 x 11 inch sheet,
    /// then clamps the pixel result to between 2.5% and 5% of the smaller image side.
    /// </summary>
    [SerializeField] private float circleRadius = 0.67f; // Relative to a standard sheet
    [SerializeField] private SizeUnit maximumContinuePathDistanceUnit = SizeUnit.Centimeters;
    /// <summary>
    /// A new drag that starts within this distance of any point of currentPath is joined to that
    /// point; farther starts are refused by OnDragBegin.
    /// </summary>
    [SerializeField] private float maximumContinuePathDistance = 0.67f;

    [Header("Colors")]
    [SerializeField] private Color drawingColor = new Color(0.0f, 0.0f, 0.0f); // #000000
    [SerializeField] private Color correctColor = new Color(0.36f, 0.36f, 0.36f); // #5C5C5C
    [SerializeField] private Color incorrectColor = new Color(1.0f, 0.0f, 0.0f); // #FF0000
    [SerializeField] private Color incorrectFadedColor = new Color(1.0f, 0.5f, 0.5f); // #FF8080
    [SerializeField] private Color correctCircleColor = new Color(0.0f, 1.0f, 0.0f); // #00FF00
    [SerializeField] private Color incorrectCircleColor = new Color(1.0f, 0.0f, 0.0f); // #FF0000
    /// <summary>
    /// The slow fade is used for wrong lines and wrong circles, the fast fade for correct lines,
    /// correct circles and help lines; Awake raises the slow time to at least the fast one.
    /// </summary>
    [SerializeField] private long slowFadeTimeMS = 5 * 1000; // 5 seconds
    [SerializeField] private long fastFadeTimeMS = 500; // 0.5 second

    [Header("Task Elements")]
    [SerializeField] private Text title = default;
    [SerializeField] private Text instructions = default;
    [SerializeField] private Text shortInstructions = default;
    [SerializeField] private Text completeText = default;
    [SerializeField] private DrawingImageClient drawingImageClient = default;
    [SerializeField] private Button continueButton = default;
    [SerializeField] private Button replayButton = default;
    [SerializeField] private Button quitButton = default;

    [Header("Prefabs")]
    [SerializeField] private GameObject circlePrefab = default;
    [SerializeField] private GameObject arrowPrefab = default;
    [SerializeField] private GameObject startEndPrefab = default;

    [Header("Instructions")]
    [SerializeField] float arrowBounceLength = 75f;
    [SerializeField] float arrowBounceSpeed = 2f;

    #endregion Unity Editor Fields
    #region Fields

    /// <summary>
    /// Saved in FocusAcquired and written back in FocusLost.
    /// </summary>
    int originalTargetFramerate = -1;
    private GlobalRuntimeContext taskScriptContext = null;
    private TrailMakingBaseStageInfo baseStageInfo = null;
    /// <summary>
    /// These three pixel sizes are recomputed in PortraitAcquired before any circle is built or
    /// hit-tested.
    /// </summary>
    private float penPixelRadius = 1;
    private float circlePixelRadius = 1;
    private float maximumContinuePathPixelDistance = 1;
    private ConfigurationOptions configurationOptions = null;
    private CircleGrid circleGrid = null;
    private ConstructingPool<GameObject> circlePool = null;
    private GameObject arrowGameObject = null;
    private LocalizedText arrowGameObjectLocalizedText = null;
    private GameObject beginText = null;
    private GameObject endText = null;

    private readonly List<GameObject> circleGameObjects = new List<GameObject>();
    private double taskStartTime = 0;
    private bool stateAllowsDrawing = false;

    /// <summary>
    /// Counts as true while no configuration has been loaded.
    /// </summary>
    private bool UseDrawingColor => configurationOptions == null
        || configurationOptions.UseDrawingColor;

    /// <summary>
    /// When a reconstruction log supplies its recorded DPI, that value wins so pixel sizes match
    /// the recording device.
    /// </summary>
    private float DPI => reconstructionOverrideDPI > 0 ? reconstructionOverrideDPI : Screen.dpi;

    private TrailMakingTaskSummaryData summaryData = null;

    private SampleDrawer sampleDrawer = null;
    /// <summary>
    /// Non-zero once a demonstration has finished; SetLastCorrectCircle keeps the continue button
    /// visible while it is set, and FinishTask logs it as the demo end time.
    /// </summary>
    private double sampleDrawerEndTime = 0;
    /// <summary>
    /// Non-zero only while a looping demonstration waits between runs; Update restarts the task
    /// when the wait runs out.
    /// </summary>
    private double lastSampleDrawerEndTime = 0;

    private Bouncer arrowBouncer = null;

    // Don't consider points within this percentage from the center of last correct circle to straight line
    private const float safeAreaHalfLength = 0.061f;

    /// <summary>
    /// Set by ConfirmQuit and consumed by the next Update, which aborts the battery there rather
    /// than inside the dialog callback.
    /// </summary>
    private bool quitting = false;

    /// <summary>
    /// Index of the most recent circle reached in order, -1 before the first; the next correct
    /// circle is always this plus one.
    /// </summary>
    private int lastCorrectCircle = -1;
    /// <summary>
    /// Stops the same wrong circle being counted again until a correct circle is reached or help
    /// ends.
    /// </summary>
    private int lastIncorrectCircle = -1;
    /// <summary>
    /// Circle under the pointer at the previous drag point, so staying inside a circle is not
    /// treated as a fresh entry.
    /// </summary>
    private int lastIntersectedCircle = -1;
    private TrailMakingTaskLog eventLog = null;

    /// <summary>
    /// Points drawn since the last line was marked; MarkLastLine swaps in a new list so a list
    /// already handed to a fading path or to currentRedPath is not changed afterwards.
    /// </summary>
    private List<Vector2Int> currentPath = new List<Vector2Int>();
    /// <summary>
    /// Holds the path turned red when help is given, so EndErrorHelp can fade it to the correct
    /// color once the user restarts.
    /// </summary>
    private List<Vector2Int> currentRedPath = new List<Vector2Int>();
    private readonly FadingManager fadingManager = new FadingManager();

    private bool safeAreaEnabled = false;
    private bool safeTimeEnabled = false;

    private double lastCorrectCircleTime = 0;
    private bool softContinueReached = false;
    /// <summary>
    /// Added, with the pen radius, to the circle radius to make the padded hit radius and the safe
    /// corridor.
    /// </summary>
    const float circlePixelTolerance = 5; // Tolerance to avoid precision rounding errors

    /// <summary>
    /// Counts help interventions, not single errors; it is what ShouldStop receives as the error
    /// count.
    /// </summary>
    private int errorCountForExit = 0;
    /// <summary>
    /// Counts wrong circles since the last correct one; reaching HelpOnErrorThreshold triggers help
    /// and resets it.
    /// </summary>
    private int errorCountForHelping = 0;

    /// <summary>
    /// Set when help ends the current drag; drags are refused until the user starts inside the last
    /// correct circle, which calls EndErrorHelp.
    /// </summary>
    private bool forceRestartDrawing = false;

    /// <summary>
    /// haveTooManyErrors blocks drawing unless haveSoftStopped is also set; haveEndedFromErrors
    /// makes the stop handling in Update run once per grid.
    /// </summary>
    private bool haveTooManyErrors = false;
    private bool haveEndedFromErrors = false;
    private bool haveSoftStopped = false;
    /// <summary>
    /// savingScreenshot is true while SaveScreenshot runs; advanceAfterScreenshot asks Update to
    /// advance the battery once it is false again.
    /// </summary>
    private bool savingScreenshot = false;
    private bool advanceAfterScreenshot = false;
    private int screenshotLogIndex = 0;

    /// <summary>
    /// Reconstruction state: the parsed log, its event list, the replay cursor, the time offset
    /// that lines the log up with now, and the last pointer and circle-entry positions.
    /// </summary>
    private JsonObject reconstructionPlayback = null;
    private JsonArray reconstructionEventData = null;
    private Vector2 reconstructionLastPointerLocation = Vector2.zero;
    private Vector2 reconstructionLastEnterCircleLocation = Vector2.zero;
    private int reconstructionNextEventIndex = 0;
    private double reconstructionEpochTimeOffset = 0;
    /// <summary>
    /// While a log is replayed, CircleCalculator.IsInside answers only for the circle with this
    /// label.
    /// </summary>
    private string reconstructInsideCircleLabel = null;
    private float reconstructionOverrideDPI = 0;

    #endregion Fields
    #region Unity Functions

    /// <summary>
    /// Wires buttons and drawing callbacks and builds the objects reused across stages: the circle
    /// pool, the begin and end labels, and the bouncing arrow.
    /// </summary>
    private void Awake()
    {
        // Keeps the slow fade from being shorter than the fast one.
        if (slowFadeTimeMS < fastFadeTimeMS)
            slowFadeTimeMS = fastFadeTimeMS;

        quitButton.onClick.AddListener(QuitButtonPressed);
        continueButton.onClick.AddListener(ContinueButtonPressed);
        replayButton.onClick.AddListener(ReplayButtonPressed);

        drawingImageClient.DrawMode = DrawingImageClient.DrawModeEnum.Draw;
        drawingImageClient.OnDragBegin = OnDragBegin;
        drawingImageClient.OnDrag = OnDrag;
        drawingImageClient.OnDragEnd = OnDragEnd;
        drawingImageClient.OnRawDragEvent = OnRawDragEvent;

        // Circles are built on demand by BuildCircleObject; checking one in hides it and checking
        // one out shows it again.
        circlePool = new ConstructingPool<GameObject>(BuildCircleObject)
        {
            onCheckIn = CheckIn,
            onCheckOut = CheckOut
        };

        // Built once and reparented onto the first and last circle by SetCircleGrid when a stage
        // shows them.
        beginText = Instantiate(startEndPrefab);
        beginText.transform.localScale = Vector3.one;
        beginText.SetActive(false);

        endText = Instantiate(startEndPrefab);
        endText.transform.localScale = Vector3.one;
        endText.SetActive(false);

        arrowGameObject = Instantiate(arrowPrefab);
        arrowGameObject.transform.localScale = Vector3.one;
        arrowGameObject.SetActive(false);
        arrowGameObjectLocalizedText = arrowGameObject.GetComponentInChildren<LocalizedText>();

        // The arrow's bounce is driven every frame by Update.
        arrowBouncer = new Bouncer(arrowGameObject, arrowBounceLength, arrowBounceSpeed);
    }

    private void Update()
    {
        // Advancing waits until SaveScreenshot has cleared savingScreenshot, so the screenshot is
        // taken before the stage is left; the early return skips the rest of this frame.
        if (advanceAfterScreenshot && !savingScreenshot)
        {
            advanceAfterScreenshot = false;

            BatteryManager.AdvanceBatteryStage();
            return;
        }

        // Quitting is handled before any other per-frame work, and nothing else runs in that
        // frame.
        if (quitting)
        {
            quitting = false;

            BatteryManager.AbortBattery();
            return;
        }

        // Feeds logged pointer events that are due into the drawing client before the demo and
        // stop checks run.
        UpdateReconstruction();

        // Demonstration playback: while the drawer returns true nothing changes; when it finishes
        // the continue button appears, and a looping demo waits twice TimeBetweenNodes (in
        // Epoch.Time units) before resetting and restarting.
        if (sampleDrawer != null
            && baseStageInfo is TrailMakingDemonstrationStageInfo demoBaseStageInfo)
        {
            if (lastSampleDrawerEndTime != 0)
            {
                if (Epoch.Time - lastSampleDrawerEndTime > demoBaseStageInfo.TimeBetweenNodes * 2)
                {
                    // Reset before RestartTask, which rebuilds the grid through SetCircleGrid.
                    sampleDrawer.Reset();
                    lastSampleDrawerEndTime = 0;

                    RestartTask();
                }
            }
            else if (!sampleDrawer.Update())
            {
                // A demo can always be left once it has run through once.
                continueButton.gameObject.SetActive(true);
                sampleDrawerEndTime = Epoch.Time;
                if (demoBaseStageInfo.Loop)
                    lastSampleDrawerEndTime = Epoch.Time;
                else
                    sampleDrawer = null;
            }
            else
            {
                // Clears any stored wait time while the drawer is still moving.
                lastSampleDrawerEndTime = 0;
            }
        }

        // Fades advance before the stop checks so colors keep changing even after the task has
        // ended.
        fadingManager.Update();

        arrowBouncer.Update();

        // Force quit?
        if (baseStageInfo is TrailMakingTaskStageInfo taskBaseStage
            && summaryData != null
            && circleGrid != null
            && !haveTooManyErrors
            && lastCorrectCircle < circleGrid.Circles.Length - 1)
        {
            // Both times are converted from milliseconds; the second stays 0 until a first correct
            // circle sets lastCorrectCircleTime.
            double timeSinceFirstCorrectCircle = summaryData.TimeSinceFirstCorrectCircle / 1000; // To seconds
            double timeSincePreviouslyCorrectCircle = (lastCorrectCircleTime > 0) ? (Epoch.Time - lastCorrectCircleTime) / 1000 : 0; // To seconds

            // ShouldStop decides from elapsed seconds and the help count whether time is up or
            // errors are too many, and reports whether the decision was error based.
            TrailMakingStopType stopType = taskBaseStage.TrailMakingErrorBehavior.ShouldStop(
                timeSinceFirstCorrectCircle, errorCountForExit, out bool wasErrorBased);
            if (stopType != TrailMakingStopType.None)
            {
                // Runs once per grid; SetCircleGrid clears haveEndedFromErrors.
                if (!haveEndedFromErrors)
                {
                    // Time up only shows the message and the continue button; drawing stays open
                    // because haveTooManyErrors is not set.
                    if (stopType == TrailMakingStopType.TimesUp)
                    {
                        completeText.GetComponent<LocalizedText>().SetText(configurationOptions.TimesUpText);

                        eventLog?.LogTimeUp();
                    }
                    else
                    {
                        // Too many errors closes drawing unless the stop turns out to be error
                        // based and haveSoftStopped is set below.
                        completeText.GetComponent<LocalizedText>().SetText(configurationOptions.TooManyErrorsText);

                        eventLog?.LogTooManyErrors();

                        haveTooManyErrors = true;
                    }

                    continueButton.gameObject.SetActive(true);
                    haveEndedFromErrors = true;

                    // An error-based stop saves an intermediate summary and a screenshot now and
                    // lets drawing continue; FinishTask then skips the final summary log because
                    // haveSoftStopped is set.
                    if (wasErrorBased)
                    {
                        summaryData?.SaveIntermediateSummary();

                        string screenshotPath = LogManager.GetBinaryFileWritePath(screenshotLogIndex++, "Screenshot", ".png");
                        _ = StartCoroutine(SaveScreenshot(screenshotPath));

                        haveSoftStopped = true;
                    }

                    // Leaves Update so the soft-continue check below does not also run in this
                    // frame.
                    return; // Skip next soft check
                }
            }
            else if (!softContinueReached
                && taskBaseStage.SoftContinueTime > 0
                && timeSincePreviouslyCorrectCircle >= taskBaseStage.SoftContinueTime)
            {
                continueButton.gameObject.SetActive(true);
                softContinueReached = true;
            }
        }
    }

    #endregion Unity Functions
    #region StimuliEngine Functions

    /// <summary>
    /// First call for a stage: stores the stage and its script context, initializes parameters,
    /// loads configuration texts and hides every UI element; the layout-dependent setup is left to
    /// PortraitAcquired, which AllowPortraitAcquired enables.
    /// </summary>
    public void BeginTask(TrailMakingBaseStageInfo baseStageInfo, GlobalRuntimeContext scriptContext)
    {
        this.taskScriptContext = scriptContext;
        this.baseStageInfo = baseStageInfo;

        // Parameters are set up before ApplyConfiguration and before anything reads stage
        // settings.
        baseStageInfo.InitializeParameters(this.taskScriptContext);
        advanceAfterScreenshot = false;

        ApplyConfiguration();

        title.gameObject.SetActive(false);
        instructions.gameObject.SetActive(false);
        shortInstructions.gameObject.SetActive(false);
        continueButton.gameObject.SetActive(false);
        replayButton.gameObject.SetActive(false);
        completeText.gameObject.SetActive(false);

        stateAllowsDrawing = false;
        sampleDrawerEndTime = 0;
        lastSampleDrawerEndTime = 0;

        AllowPortraitAcquired = true;
    }

    #endregion StimuliEngine Functions
    #region PortraitModePanel Functions

    /// <summary>
    /// Sets up the stage once the panel is in portrait: recomputes pixel sizes from DPI and the
    /// current image size, then calls InitTask, which needs those sizes to place and hit-test
    /// circles.
    /// </summary>
    protected override void PortraitAcquired()
    {
        // Clears playback state, including the DPI override, so DPI below reads Screen.dpi unless
        // a log is loaded later.
        ResetReconstruction();

        summaryData = new TrailMakingTaskSummaryData();

        penPixelRadius = DrawingMath.ConvertToPixels(penRadiusUnit, penRadius, DPI);

        // Not worrying about odd diameter
        drawingImageClient.SetDrawRadius(SizeUnit.Pixels, penPixelRadius);

        // Example: a 1600 x 2000 px image at 200 DPI is 8 x 10 inches, giving scales 0.941 and
        // 0.909; the smaller, 0.909, shrinks a 0.67 cm radius to about 0.61 cm.
        float imageWidthInInches = drawingImageClient.ImageWidth / DPI;
        float imageHeightInInches = drawingImageClient.ImageHeight / DPI;
        float standardWidthInInches = imageWidthInInches / 8.5f;
        float standardHeightInInches = imageHeightInInches / 11f;
        float widthHeightScale = Mathf.Min(standardWidthInInches, standardHeightInInches);

        circlePixelRadius = DrawingMath.ConvertToPixels(circleRadiusUnit, circleRadius * widthHeightScale, DPI);
        maximumContinuePathPixelDistance = DrawingMath.ConvertToPixels(maximumContinuePathDistanceUnit, maximumContinuePathDistance, DPI);

        // Example: with a 1600 px smaller side the radius is kept between 40 px (2.5%) and 80 px
        // (5%).
        float minDimension = Mathf.Min(drawingImageClient.ImageWidth, drawingImageClient.ImageHeight);
        if (circlePixelRadius / minDimension > 0.05f)
            circlePixelRadius = minDimension * 0.05f;
        else if (circlePixelRadius / minDimension < 0.025f)
            circlePixelRadius = minDimension * 0.025f;

        // When a log is being replayed, the recorded pen and circle radii replace the computed
        // ones, and the continue distance is scaled by the same ratio; a recorded 60 px circle
        // against a computed 50 px gives a 1.2 scale.
        if (reconstructionEventData != null)
        {
            var circlePlaybackInfo = (JsonObject)((JsonObject)reconstructionEventData[0])["CircleInfo"];

            penPixelRadius = (int)circlePlaybackInfo["PenPixelRadius"];
            int pixelMinUnit = (int)circlePlaybackInfo["CirclePixelRadius"];

            float pixelUnitScale = pixelMinUnit / circlePixelRadius;

            circlePixelRadius = pixelMinUnit;
            maximumContinuePathPixelDistance *= pixelUnitScale;
        }

        // Called last because InitTask builds circles with the pixel sizes worked out above.
        InitTask();
    }

    #endregion PortraitModePanel Functions
    #region DrawingImageClient Event Handlers

    /// <returns>true to continue drawing and <see langword="false"/> to prevent drawing starts</returns>
    private bool OnDragBegin(int x, int y)
    {
        // Drags start only when a grid with circles is loaded, the stage allows drawing, summary
        // data exists and errors have not closed drawing.
        if (quitting
            || circleGrid == null
            || circleGrid.Circles.Length == 0
            || !stateAllowsDrawing
            || summaryData == null
            || (haveTooManyErrors && !haveSoftStopped))
        {
            return false;
        }

        int imageWidth = drawingImageClient.ImageWidth;
        int imageHeight = drawingImageClient.ImageHeight;

        if (imageWidth < 1 || imageHeight < 1)
            return false;

        // Touch and pause statistics are recorded before the start is accepted, so refused starts
        // are counted as touches too.
        summaryData.InitPause(x, y);

        summaryData.RecordTouch();

        var circleCalculator = new CircleCalculator(this, x, y, imageWidth, imageHeight);

        // Have not begun task, check if this is the first dot
        if (lastCorrectCircle < 0)
            return circleCalculator.IsInside(circleGrid.Circles[0], padded: true);

        // We've begun task: if they were inside the last correct circle, do a restart
        if (lastCorrectCircle < circleGrid.Circles.Length
            && circleCalculator.IsInside(circleGrid.Circles[lastCorrectCircle], padded: true))
        {
            EndErrorHelp();
            return true;
        }

        // While help is active, starting anywhere else is refused.
        if (forceRestartDrawing)
            return false;

        // Drag for a new line: Check that circles are near the last drawn point
        if (currentPath != null && currentPath.Count > 0)
        {
            Vector2Int lastPoint = new Vector2Int(0, 0);
            float minSqrDistance = float.MaxValue;
            foreach (var point in currentPath)
            {
                float dx = point.x - x;
                float dy = point.y - y;
                float sqrDistance = dx * dx + dy * dy;
                if (minSqrDistance > sqrDistance)
                {
                    lastPoint = point;
                    minSqrDistance = sqrDistance;
                }
            }

            if (minSqrDistance <= maximumContinuePathPixelDistance * maximumContinuePathPixelDistance)
            {
                // Draws the gap between that nearest point and the new start so the trail stays
                // continuous.
                BezierCurves.PlotLine(lastPoint.x, lastPoint.y, x, y, drawingImageClient.DrawOnImage);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Handles each accepted drag point: records timing and distance, appends to currentPath and
    /// decides whether the point enters a circle or lies outside all circles.
    /// </summary>
    private void OnDrag(int x, int y)
    {
        // Same gates as OnDragBegin, plus forceRestartDrawing, which stops further drawing once
        // help has cut the drag.
        if (quitting
            || circleGrid == null
            || circleGrid.Circles.Length == 0
            || !stateAllowsDrawing
            || summaryData == null
            || forceRestartDrawing
            || haveTooManyErrors && !haveSoftStopped)
        {
            return;
        }

        int imageWidth = drawingImageClient.ImageWidth;
        int imageHeight = drawingImageClient.ImageHeight;

        if (imageWidth < 1 || imageHeight < 1)
            return;

        summaryData.RecordPause(x, y);

        // Adds the step from the previous path point to the total distance travelled between
        // circles.
        if (currentPath.Count > 0)
        {
            summaryData.AppendBetweenCirclesDistanceTraveled(
                Vector2Int.Distance(currentPath.Last(), new Vector2Int(x, y)));
        }

        currentPath.Add(new Vector2Int(x, y));

        int currentOverCircleIndex = GetOverCircleIndex(x, y);
        if (currentOverCircleIndex >= 0)
        {
            // EnteredCircle returns false only inside the safe corridor, so that entry is not
            // stored and the same circle is judged again on the next point.
            if (EnteredCircle(currentOverCircleIndex, x, y))
                lastIntersectedCircle = currentOverCircleIndex;
        }
        else
        {
            // Runs for every point outside all circles, not only on the first point after leaving
            // one.
            ExitedCircle(x, y);
            lastIntersectedCircle = -1;
        }
    }

    /// <summary>
    /// Records the lift; once the final circle has been reached, drawing is switched off when the
    /// finger is lifted.
    /// </summary>
    private void OnDragEnd(int x, int y)
    {
        if (summaryData != null)
        {
            summaryData.RecordPause(x, y);
            summaryData.RecordLift();
        }

        if (circleGrid != null && lastCorrectCircle == circleGrid.Circles.Length - 1)
            drawingImageClient.AllowDrawing = false;

        // Forgets the circle under the pointer so the next stroke starts fresh.
        lastIntersectedCircle = -1;
    }

    /// <summary>
    /// Receives raw pointer events for logging and raw statistics, separate from the filtered
    /// drawing callbacks; it does not check stateAllowsDrawing.
    /// </summary>
    private void OnRawDragEvent(DrawingImageClient.RawDragEventType type, PointerEventData eventData, int x, int y)
    {
        if (circleGrid == null || forceRestartDrawing || (haveTooManyErrors && !haveSoftStopped))
            return;

        int imageWidth = drawingImageClient.ImageWidth;
        int imageHeight = drawingImageClient.ImageHeight;

        if (imageWidth < 1 || imageHeight < 1)
            return;

        // Pressure is read from Input.touches at the pointer id when that index exists and stays 0
        // otherwise, as for a mouse pointer with a negative id.
        double pressure = 0;
        if (eventData != null && eventData.pointerId >= 0 && eventData.pointerId < Input.touches.Length)
        {
            Touch touch = Input.touches[eventData.pointerId];
            pressure = touch.pressure;
        }

        switch (type)
        {
            case DrawingImageClient.RawDragEventType.Down:
                summaryData?.InitRawStats(x, y);

                eventLog?.LogDown(x, y);
                break;

            case DrawingImageClient.RawDragEventType.Drag:
                bool isInsideACircle = false;
                var circleCalculator = new CircleCalculator(this, x, y, imageWidth, imageHeight);
                // Checks every circle, padding only the last correct circle and the next one, to
                // mark whether this raw sample lies inside any circle.
                for (int i = 0; !isInsideACircle && i < circleGrid.Circles.Length; i++)
                {
                    bool isPadded = i == lastCorrectCircle || i == lastCorrectCircle + 1;
                    if (circleCalculator.IsInside(circleGrid.Circles[i], isPadded))
                        isInsideACircle = true;
                }
                summaryData?.RecordRawStats(x, y, pressure, isInsideACircle);

                eventLog?.LogDrag(x, y, pressure);
                break;

            case DrawingImageClient.RawDragEventType.Up:
                summaryData?.ResetRawStats();

                eventLog?.LogUp(x, y);
                break;
        }
    }

    #endregion DrawingImageClient Event Handlers

    #region Core Logic

    #region Marking Functions

    /// <summary>
    /// Ends the current line segment as correct or wrong and starts a new path.
    /// </summary>
    private void MarkLastLine(bool isCorrect)
    {
        // With no separate drawing color, strokes are already drawn in correctColor (see
        // FocusAcquired), so a correct line only speeds up running fades and no fading path is
        // added.
        if (isCorrect && !UseDrawingColor)
        {
            fadingManager.ApplyFasterFadeTime(fastFadeTimeMS);
            currentPath = new List<Vector2Int>(currentPath.Count);
        }
        else
        {
            // Correct lines fade quickly from drawingColor to correctColor; wrong lines fade
            // slowly from incorrectColor to incorrectFadedColor.
            MarkLastLine(isCorrect ? drawingColor : incorrectColor,
                         isCorrect ? correctColor : incorrectFadedColor,
                         applyFasterFadeTime: isCorrect);
        }
    }

    /// <summary>
    /// Speeds up running fades first when asked, then hands the current path to a fading path using
    /// the fast or slow time.
    /// </summary>
    private void MarkLastLine(Color startColor, Color endColor, bool applyFasterFadeTime)
    {
        if (applyFasterFadeTime)
            fadingManager.ApplyFasterFadeTime(fastFadeTimeMS);

        if (currentPath.Count > 0)
        {
            var fadingLine = new FadingPath(drawingImageClient, currentPath, startColor, endColor,
                applyFasterFadeTime ? fastFadeTimeMS : slowFadeTimeMS);
            fadingManager.Add(fadingLine);

            // A new list is made rather than clearing the old one, because the fading path, and
            // possibly currentRedPath, still refer to the old list.
            currentPath = new List<Vector2Int>(currentPath.Count);
        }
    }

    #endregion Marking Functions
    #region Circle Underlying Functions

    /// <summary>
    /// Returns the lowest index of a circle containing the point, or -1 when the point is outside
    /// the image or outside every circle.
    /// </summary>
    private int GetOverCircleIndex(int x, int y)
    {
        int overCircleIndex = -1;
        var circleCalculator = new CircleCalculator(this, x, y, drawingImageClient.ImageWidth, drawingImageClient.ImageHeight);

        if (circleCalculator.isValid)
        {
            var circles = circleGrid.Circles;

            for (int i = 0; overCircleIndex < 0 && i < circles.Length; i++)
            {
                // Only the last correct circle and the next one get the padded radius, making the
                // expected move easier to register than a hit on any other circle.
                bool isPadded = i == lastCorrectCircle || i == lastCorrectCircle + 1;

                if (circleCalculator.IsInside(circles[i], isPadded))
                    overCircleIndex = i;
            }
        }

        return overCircleIndex;
    }

    /// <returns>Always <see langword="true"/> unless true error; <see langword="false"/> when in a safe zone away from a circle</returns>
    private bool EnteredCircle(int overCircleIndex, int x, int y)
    {
        // Still in the same circle as the previous point, so nothing new happens.
        if (lastIntersectedCircle == overCircleIndex)
            return true;

        // Sounds play only for grid stages with PlaySound enabled.
        bool playSound = (baseStageInfo is TrailMakingGridStageInfo gridBaseStage) && gridBaseStage.PlaySound;

        eventLog?.LogEnterCircle(circleGrid.Circles[overCircleIndex].label, x, y, isCorrect: lastCorrectCircle + 1 == overCircleIndex);

        // The next circle in order: records it, fades the previous correct circle, colors this one
        // with correctCircleColor and marks the line so far as correct.
        if (lastCorrectCircle + 1 == overCircleIndex) // Correct Circle: Mark & remove
        {
            // The flag says whether the label starts with a letter, such as an A in a mixed number
            // and letter trail.
            summaryData?.RecordEnteredCorrectCircle(x, y, char.IsLetter(circleGrid.Circles[overCircleIndex].label[0]));
            summaryData?.IncrementCorrect();

            // Fade circle
            if (lastCorrectCircle >= 0 && lastCorrectCircle < circleGameObjects.Count)
                FadeCircleImage(circleGameObjects[lastCorrectCircle], fastFade: true);

            SetCircleColor(circleGameObjects[overCircleIndex], correctCircleColor);

            MarkLastLine(isCorrect: true);
            errorCountForHelping = 0;

            // Each ordinary circle plays a tone picked by its index; the final circle plays a
            // fanfare instead.
            if (overCircleIndex < circleGrid.Circles.Length - 1)
            {
                if (playSound)
                {
                    var audioClip = new HarmonicComplex(overCircleIndex, NoteProgression.Scale, 1, 3, 0.2).stream;
                    clipPlayer.PlayStream(audioClip, false);
                }
            }
            else
            {
                if (playSound)
                {
                    var fanfare = Fanfare.LevelCompleteFanfare().stream;
                    clipPlayer.PlayStream(fanfare, false);
                }

                // Fade last circle manually since last index doesn't get observed by next circle's logic
                FadeCircleImage(circleGameObjects[overCircleIndex], fastFade: true); // Fade last circle
            }

            // Done last because SetLastCorrectCircle clears lastIncorrectCircle, may show the
            // continue button, and draws the next guide line from the new index.
            SetLastCorrectCircle(overCircleIndex);
        }
        else if (lastCorrectCircle != overCircleIndex && lastIncorrectCircle != overCircleIndex)
        {
            // If we're within the safe range, don't consider it an error
            if (safeAreaEnabled && IsInSafeArea(new Vector2Int(x, y)))
                return false;

            // Incorrect Circle
            IncrementErrorCount();

            // The line drawn so far is marked wrong before the circle turns red and slowly fades
            // to black.
            MarkLastLine(isCorrect: false);

            SetCircleColor(circleGameObjects[overCircleIndex], incorrectCircleColor);
            FadeCircleImage(circleGameObjects[overCircleIndex], fastFade: false);

            if (playSound)
            {
                var audioClip = new FeedbackChords(false, overCircleIndex, NoteProgression.Scale, 1, 3).stream;
                clipPlayer.PlayStream(audioClip, false);
            }

            lastIncorrectCircle = overCircleIndex;
        }

        return true;
    }

    /// <summary>
    /// Handles a point outside all circles: logs leaving a circle once, marks the line as correct
    /// when the pointer leaves the last correct circle, and stops drawing after the final circle.
    /// </summary>
    private void ExitedCircle(int x, int y)
    {
        // Logged only on the first outside point, because OnDrag sets lastIntersectedCircle to -1
        // right after this call.
        if (lastIntersectedCircle >= 0)
            eventLog?.LogExitCircle(circleGrid.Circles[lastIntersectedCircle].label, x, y);

        if (lastIntersectedCircle == lastCorrectCircle)
        {
            MarkLastLine(isCorrect: true);
        }

        summaryData?.RecordExitedCorrectCircle(x, y);

        // Now remove line across on drag end
        if (lastCorrectCircle == circleGrid.Circles.Length - 1)
            drawingImageClient.AllowDrawing = false;
    }

    #endregion Circle Underlying Functions
    #region Task Complexity

    /// <summary>
    /// Counts an error, and after the first correct circle decides whether the user gets help.
    /// </summary>
    private void IncrementErrorCount()
    {
        summaryData?.IncrementError();

        // Errors made before the first correct circle add to the summary but never trigger help.
        if (lastCorrectCircle >= 0)
        {
            errorCountForHelping++;

            if (baseStageInfo is TrailMakingTaskStageInfo taskBaseStage)
            {
                // Help needs HelpOnErrorThreshold errors since the last correct circle and, with
                // the safe timer on, time since that circle of at least 1.5 times the average gap;
                // with a 2000 average that means 3000.
                if (taskBaseStage.HelpOnErrorThreshold > 0
                    && errorCountForHelping >= taskBaseStage.HelpOnErrorThreshold
                    && (!safeTimeEnabled || summaryData.TimeSinceLatestCorrectCircle >= summaryData.AverageTimeBetweenCorrectCircles * 1.5))
                {
                    // The wrong path is kept in currentRedPath before MarkLastLine replaces
                    // currentPath, so EndErrorHelp can fade it later.
                    currentRedPath = currentPath;
                    MarkLastLine(incorrectColor, incorrectFadedColor, applyFasterFadeTime: true);
                    summaryData?.IncrementHelp();

                    eventLog?.LogErrorHelp();

                    // Cuts the drag and requires a restart from the last correct circle; each such
                    // help counts towards errorCountForExit.
                    drawingImageClient.EndCurrentDrag();
                    forceRestartDrawing = true;
                    errorCountForHelping = 0;
                    errorCountForExit++;

                    // Time is given as zero, so only the help count can cause a stop here; the
                    // restart arrow is shown unless ShouldStop reports TooManyErrors that is not
                    // error based.
                    const double dummyTimeVariable = 0;
                    var stopType = taskBaseStage.TrailMakingErrorBehavior.ShouldStop(dummyTimeVariable, errorCountForExit, out bool wasErrorBased);
                    if (stopType != TrailMakingStopType.TooManyErrors || wasErrorBased)
                    {
                        // The arrow is parented to the last correct circle to show where to
                        // restart.
                        var helpLocationTransform = circleGameObjects[lastCorrectCircle].GetComponent<RectTransform>();
                        arrowGameObject.transform.SetParent(helpLocationTransform, false);
                        arrowGameObject.SetActive(true);

                        arrowGameObjectLocalizedText.SetText(configurationOptions.RestartArrowText);
                    }
                }
            }
            else if (baseStageInfo is TrailMakingDemonstrationStageInfo)
            {
                currentRedPath = currentPath;
                MarkLastLine(incorrectColor, incorrectFadedColor, applyFasterFadeTime: true);

                var helpLocationTransform = circleGameObjects[lastCorrectCircle].GetComponent<RectTransform>();
                arrowGameObject.transform.SetParent(helpLocationTransform, false);
                arrowGameObject.SetActive(true);

                arrowGameObjectLocalizedText.SetText(configurationOptions.RestartArrowText);
            }
        }
        else
        {
            // Errors before the first correct circle reset the help counter.
            errorCountForHelping = 0;
        }
    }

    /// <summary>
    /// Leaves help mode: reopens drawing, resets the help counters, returns the arrow to its normal
    /// place and fades the red path to correctColor.
    /// </summary>
    private void EndErrorHelp()
    {
        forceRestartDrawing = false;
        errorCountForHelping = 0;
        lastIncorrectCircle = -1;

        AttachArrowGameObject();

        // Fade red line
        if (currentRedPath != null && currentRedPath.Count > 0)
        {
            fadingManager.Add(new FadingPath(drawingImageClient, currentRedPath,
                incorrectFadedColor, correctColor, fastFadeTimeMS));
            currentRedPath = null;
        }
    }

    #endregion Task Complexity
    #region Set Circle Colors

    /// <summary>
    /// Does nothing when the object or its child Image is missing.
    /// </summary>
    private void SetCircleColor(GameObject circleObject, Color color)
    {
        Image image = circleObject != null ? circleObject.GetComponentInChildren<Image>() : null;
        if (image != null)
            image.color = color;
    }

    #endregion Set Circle Colors
    #region Fade Functions

    /// <summary>
    /// Fades a circle's image from its current color to black, quickly or slowly; missing objects
    /// or images are ignored.
    /// </summary>
    private void FadeCircleImage(GameObject circleObject, bool fastFade)
    {
        Image image = circleObject != null ? circleObject.GetComponentInChildren<Image>() : null;
        if (image == null)
            return;

        Color startColor = image.color;
        Color endColor = Color.black;
        long overrideFadeTime = fastFade ? fastFadeTimeMS : slowFadeTimeMS;
        var fadingImage = new FadingImage(image, startColor, endColor, overrideFadeTime);
        fadingManager.Add(fadingImage);
    }

    #endregion Fade Functions
    #region Save Screenshot

    /// <summary>
    /// Waits for the end of the frame so the rendered screen can be read, captures it as RGB,
    /// encodes PNG and writes it through LogManager; savingScreenshot holds back Update's battery
    /// advance until the file is written.
    /// </summary>
    private IEnumerator SaveScreenshot(string filePath)
    {
        savingScreenshot = true;

        yield return new WaitForEndOfFrame();

        var screenshot2D = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        screenshot2D.ReadPixels(new Rect(0, 0, screenshot2D.width, screenshot2D.height), 0, 0);
        screenshot2D.Apply();

        // Serialize and save
        byte[] screenshotBytes = screenshot2D.EncodeToPNG();
        // The texture is freed right after encoding since only the bytes are needed.
        Destroy(screenshot2D);

        LogManager.LogBinaryFile(screenshotBytes, filePath);
        savingScreenshot = false;
    }

    #endregion Save Screenshot

    #endregion Core Logic
    #region UI

    /// <summary>
    /// Asks for confirmation; only OK quits, Cancel does nothing and any other response is logged
    /// as an error.
    /// </summary>
    private void QuitButtonPressed()
    {
        ModalDialog.ShowSimpleModal(ModalDialog.Mode.OKCancel, "Confirm Quit",
            "Are you sure you want to quit the current battery?",
            response =>
            {
                switch (response)
                {
                    case ModalDialog.Response.OK: ConfirmQuit(); break;
                    case ModalDialog.Response.Cancel: break;
                    default: Debug.LogError($"Unexpected ModalDialog.Response: {response}"); break;
                }
            });
    }

    private void ContinueButtonPressed()
    {
        FinishTask();
    }

    public void ReplayButtonPressed()
    {
        RestartTask();
    }

    #endregion UI
    #region Finish Logic

    /// <summary>
    /// Stops both audio players and leaves the battery abort to the next Update.
    /// </summary>
    private void ConfirmQuit()
    {
        clipPlayer.Stop();
        ContinuousClipPlayer.Stop();

        quitting = true;
    }

    #endregion Finish Logic
    #region Circle Handling

    /// <summary>
    /// Loads a grid, or clears the board when the grid is null: resets all per-grid progress, error
    /// and help state, places circle objects from the pool and sets up demo playback or user
    /// drawing for the stage.
    /// </summary>
    public void SetCircleGrid(CircleGrid circleGrid)
    {
        // Orientation is fixed before anything reads circle positions.
        circleGrid = CircleGrid.FixCircleGridOrientation(circleGrid);

        if (circleGrid != null)
        {
            continueButton.gameObject.SetActive(false);
        }

        // Every pooled circle is hidden before only the needed ones are checked out again below.
        circlePool.CheckInAll();

        beginText.SetActive(false);
        endText.SetActive(false);

        this.circleGrid = circleGrid;
        // Called after the new grid is stored, so its last-circle check uses the new circle count.
        SetLastCorrectCircle(-1);
        lastIncorrectCircle = -1;

        sampleDrawer = null;

        currentPath = new List<Vector2Int>();

        circleGameObjects.Clear();
        fadingManager.Clear();
        drawingImageClient.ClearImage();

        // Restart warning
        errorCountForExit = 0;
        errorCountForHelping = 0;
        forceRestartDrawing = false;

        haveTooManyErrors = false;
        haveEndedFromErrors = false;
        haveSoftStopped = false;

        title.gameObject.SetActive(true);
        if (circleGrid != null)
        {
            title.text = circleGrid.Label;

            // Build circles
            float doubleCirclePixelRadius = circlePixelRadius * 2;
            Vector2 circleSize = new Vector2(doubleCirclePixelRadius, doubleCirclePixelRadius);
            var containerTransform = drawingImageClient.GetComponent<RectTransform>();
            Vector2 containerSize = new Vector2(containerTransform.rect.width, containerTransform.rect.height);

            // Non-sample grids are fitted to their bounding box in normalized coordinates, widened
            // by the circle radius on each axis; for example a 50 px radius in a 1000 px wide
            // image widens the x range by 0.05 on each side.
            if (!circleGrid.IsSample)
            {
                float circleSizeX = circlePixelRadius / drawingImageClient.ImageWidth;
                float circleSizeY = circlePixelRadius / drawingImageClient.ImageHeight;

                float minX = circleGrid.Circles.Select(circle => circle.position.x - circleSizeX).Min();
                float maxX = circleGrid.Circles.Select(circle => circle.position.x + circleSizeX).Max();
                float minY = circleGrid.Circles.Select(circle => circle.position.y - circleSizeY).Min();
                float maxY = circleGrid.Circles.Select(circle => circle.position.y + circleSizeY).Max();

                circleGrid.ModifyCircles(circle => // Clamp and rescale to ensure in bounds
                    circle.Rescaled(minX, maxX - minX, minY, maxY - minY));
            }

            foreach (var circle in circleGrid.Circles)
            {
                // A single-letter label is replaced by the character at the same position in the
                // configured alphabet, so c or C uses Alphabet[2]; longer labels and letters past
                // the alphabet's end are kept.
                var circleAppliedText = circle.label;
                if (circleAppliedText.Length == 1)
                {
                    char letter = char.ToUpperInvariant(circleAppliedText[0]);
                    if (letter >= 'A' && letter <= 'Z')
                    {
                        int index = letter - 'A';
                        if (index < configurationOptions.Alphabet.Length)
                            circleAppliedText = configurationOptions.Alphabet[index].ToString();
                    }
                }

                var circleGameObject = circlePool.CheckOut();

                var rectTransform = circleGameObject.GetComponent<RectTransform>();
                rectTransform.sizeDelta = circleSize;
                // Normalized positions map onto the container with 0.5 at its center; x = 0.75 in
                // a 1000 px wide container lands 250 px right of center.
                rectTransform.localPosition = new Vector3((circle.position.x - 0.5f) * containerSize.x, (circle.position.y - 0.5f) * containerSize.y);

                circleGameObject.GetComponentInChildren<Text>().text = circleAppliedText;
                circleGameObject.GetComponentInChildren<Image>().color = Color.black;

                circleGameObjects.Add(circleGameObject);
            }

            // Begin and end labels need at least two circles and a grid stage with ShowStartEnd.
            if (baseStageInfo is TrailMakingGridStageInfo gridBaseStage
                && gridBaseStage.ShowStartEnd
                && circleGameObjects.Count > 1)
            {
                beginText.transform.SetParent(circleGameObjects.First().GetComponent<RectTransform>(), false);
                beginText.GetComponent<LocalizedText>().SetText(configurationOptions.BeginText);

                endText.transform.SetParent(circleGameObjects.Last().GetComponent<RectTransform>(), false);
                endText.GetComponent<LocalizedText>().SetText(configurationOptions.EndText);
            }

            // A demonstration stage draws with SampleDrawer, and OnPointChanged repeats the hit
            // testing OnDrag would do, while user drawing is turned off.
            if (baseStageInfo is TrailMakingDemonstrationStageInfo sampleStageInfo)
            {
                sampleDrawer = new SampleDrawer(drawingImageClient, circleGrid, sampleStageInfo.TimeBetweenNodes, sampleStageInfo.DemoNodeCount, sampleStageInfo.DemonstrateError)
                {
                    OnPointChanged = (x, y) =>
                    {
                        currentPath.Add(new Vector2Int(x, y));

                        int currentOverCircleIndex = GetOverCircleIndex(x, y);
                        if (currentOverCircleIndex >= 0)
                        {
                            if (lastIntersectedCircle != currentOverCircleIndex)
                            {
                                EnteredCircle(currentOverCircleIndex, x, y);

                                // Coming back into the last correct circle ends demonstrated error
                                // help, as starting a new drag there would for a user.
                                if (lastCorrectCircle == currentOverCircleIndex)
                                    EndErrorHelp();
                            }
                        }
                        else
                            ExitedCircle(x, y);

                        lastIntersectedCircle = currentOverCircleIndex;
                    }
                };

                drawingImageClient.AllowDrawing = false;
            }
            else
            {
                sampleDrawer = null;
                drawingImageClient.AllowDrawing = true;
            }
        }
        else
        {
            // With no grid, the title shows the instructions title and drawing is off.
            title.GetComponent<LocalizedText>().SetText(configurationOptions.InstructionsTitleText);
            drawingImageClient.AllowDrawing = false;
        }

        // Draws the first dotted guide line, or none when the stage does not ask for it.
        DrawDemoLine();
    }

    /// <summary>
    /// Circle objects are parented to the drawing image so their local positions are relative to
    /// it.
    /// </summary>
    private GameObject BuildCircleObject()
    {
        var circleObject = Instantiate(circlePrefab);
        circleObject.transform.SetParent(drawingImageClient.GetComponent<RectTransform>());
        circleObject.transform.localScale = Vector3.one;
        return circleObject;
    }

    private void CheckIn(GameObject circleObject)
    {
        circleObject.SetActive(false);
    }

    private void CheckOut(GameObject circleObject)
    {
        circleObject.SetActive(true);
    }

    #endregion Circle Handling

    /// <summary>
    /// Clears stage references and per-stage flags after FinishTask; the next BeginTask supplies
    /// new ones.
    /// </summary>
    private void ResetTask()
    {
        taskScriptContext = null;
        baseStageInfo = null;

        fadingManager.Clear();

        taskStartTime = 0;
        stateAllowsDrawing = false;

        safeAreaEnabled = false;
        safeTimeEnabled = false;

        softContinueReached = false;
        lastCorrectCircleTime = 0;
    }

    /// <summary>
    /// Sets up the UI and logging for the stage type and loads its grid; it is also the restart
    /// path called through RestartTask.
    /// </summary>
    private void InitTask()
    {
        // On a restart the existing event log is kept and a Restart entry is written; only a new
        // log gets LogStart below.
        bool hasEventLogFile = eventLog != null;

        string gridType = null;

        switch (baseStageInfo)
        {
            case TrailMakingInstructionsStageInfo instructionsBaseStage:
                {
                    instructions.text = instructionsBaseStage.Instructions;
                    instructions.gameObject.SetActive(true);
                    continueButton.gameObject.SetActive(true);
                } break;

            case TrailMakingDemonstrationStageInfo _:
                {
                } break;

            case TrailMakingTaskStageInfo taskBaseStage:
                {
                    replayButton.gameObject.SetActive(taskBaseStage.PracticeMode);
                    stateAllowsDrawing = true;

                    if (hasEventLogFile)
                    {
                        eventLog.LogRestart();
                    }
                    else
                    {
                        eventLog = new TrailMakingTaskLog();
                    }

                    // Safe area and safe timer come only from the Stop error behaviour;
                    // ErrorVariable is cleared at each start or restart.
                    if (taskBaseStage.TrailMakingErrorBehavior is TrailMakingErrorBehaviorStop tmErrorBehaviorStop)
                    {
                        safeAreaEnabled = tmErrorBehaviorStop.SafeArea;
                        safeTimeEnabled = tmErrorBehaviorStop.SafeTimer;
                        tmErrorBehaviorStop.ErrorVariable = false;
                    }
                    else
                    {
                        safeAreaEnabled = false;
                        safeTimeEnabled = false;
                    }

                } break;

            default:
                {
                    // Unknown stage types are logged and then set up with whatever grid settings
                    // follow.
                    Debug.LogError($"Missing case statement for enum value {baseStageInfo.GetType().Name}");
                } break;
        }

        // Any grid stage supplies the grid label and optional short instructions.
        if (baseStageInfo is TrailMakingGridStageInfo gridBaseStage)
        {
            gridType = gridBaseStage.GridType;
            if (!string.IsNullOrWhiteSpace(gridBaseStage.Instructions))
            {
                shortInstructions.gameObject.SetActive(true);
                shortInstructions.text = gridBaseStage.Instructions;
            }
        }

        SetCircleGrid(CircleGrid.GetCircleGridByLabel(gridType));

        if (!hasEventLogFile)
        {
            eventLog?.LogStart(baseStageInfo.Serialize(), GetCircleInfo());
        }

        AttachArrowGameObject();

        // Logged as the stage start time by FinishTask.
        taskStartTime = Epoch.Time;
    }

    /// <summary>
    /// Puts the arrow on the continue button when the stage asks for it, otherwise hides it; either
    /// way the text goes back to the tap text.
    /// </summary>
    private void AttachArrowGameObject()
    {
        if (baseStageInfo != null && baseStageInfo.ShowContinueArrow)
        {
            var continueButtonTransform = continueButton.GetComponent<RectTransform>();
            arrowGameObject.transform.SetParent(continueButtonTransform, false);
            arrowGameObject.SetActive(true);
        }
        else
        {
            arrowGameObject.SetActive(false);
        }

        arrowGameObjectLocalizedText.SetText(configurationOptions.TapArrowText);
    }

    /// <summary>
    /// Counts a reset in the summary and re-runs InitTask, which rebuilds the grid; summaryData
    /// must exist at this point.
    /// </summary>
    private void RestartTask()
    {
        summaryData.IncrementReset();
        InitTask();
    }

    /// <summary>
    /// Logs the stage by type, writes script outputs, saves player data and resets; task stages
    /// wait for their screenshot before the battery advances.
    /// </summary>
    private void FinishTask()
    {
        switch (baseStageInfo)
        {
            case TrailMakingInstructionsStageInfo _:
                LogManager.LogTrailMakingInstructions(taskStartTime, baseStageInfo.Serialize());
                break;

            case TrailMakingDemonstrationStageInfo _:
                LogManager.LogTrailMakingDemonstration(taskStartTime, sampleDrawerEndTime,
                    baseStageInfo.Serialize(), GetCircleInfo());
                break;

            case TrailMakingTaskStageInfo _:
                // A soft-stopped task already saved an intermediate summary, so the final summary
                // is not logged.
                if (!haveSoftStopped)
                    summaryData.Log(baseStageInfo.Serialize());

                eventLog?.LogEnd();
                eventLog?.CloseFile(true);
                eventLog = null;
                // Update advances the battery once the screenshot coroutine below has finished.
                advanceAfterScreenshot = true;

                string screenshotPath = LogManager.GetBinaryFileWritePath(screenshotLogIndex++, "Screenshot", ".png");
                _ = StartCoroutine(SaveScreenshot(screenshotPath));
                break;

            default:
                Debug.LogError("Missing state enum for logging task.");
                break;
        }

        // Outputs are written before ResetTask clears the stage and its script context.
        baseStageInfo.PopulateScriptContextOutputs(taskScriptContext);

        summaryData = null;

        PlayerData.Save();

        ResetTask();

        // Blocks a second press until FocusAcquired makes the button usable again.
        continueButton.interactable = false;

        if (!advanceAfterScreenshot)
            BatteryManager.AdvanceBatteryStage();
    }

    /// <summary>
    /// Stores the new last correct circle and, only when it changed, records first and final circle
    /// times, shows completion, restarts the soft-continue timer and draws the next guide line.
    /// </summary>
    private void SetLastCorrectCircle(int newLastCorrectCircle)
    {
        bool hasChanged = lastCorrectCircle != newLastCorrectCircle;
        lastCorrectCircle = newLastCorrectCircle;
        lastIncorrectCircle = -1;

        bool isLastCircle = circleGrid != null && lastCorrectCircle == circleGrid.Circles.Length - 1;

        if (hasChanged)
        {
            if (lastCorrectCircle == 0)
                summaryData.FirstCorrectCircle();

            // On the final circle the complete text is shown for task stages unless the time's up
            // text is already showing, and the continue button appears.
            if (isLastCircle)
            {
                summaryData.FinalCorrectCircle();

                LocalizedText text = completeText.GetComponent<LocalizedText>();
                if (baseStageInfo is TrailMakingTaskStageInfo
                    && text.CurrentText != configurationOptions.TimesUpText)
                {
                    completeText.GetComponent<LocalizedText>().SetText(configurationOptions.CompleteText);
                }

                continueButton.gameObject.SetActive(true);
            }
            softContinueReached = false;
            lastCorrectCircleTime = Epoch.Time;

            // The guide line from the first circle is drawn by SetCircleGrid, so here it starts
            // from index 1.
            if (lastCorrectCircle > 0)
                DrawDemoLine();
        }

        if (circleGrid != null)
        {
            // The continue button is visible when any one reason for it holds: soft stop, soft
            // continue, finished grid or finished demo.
            continueButton.gameObject.SetActive(
                haveSoftStopped || softContinueReached || isLastCircle || sampleDrawerEndTime != 0);
        }
    }

    /// <summary>
    /// Draws gray dotted guide lines between consecutive circles for task stages, limited by
    /// DemonstrateCount; with DemonstrateAllAtStart every line is drawn on the first call and none
    /// later.
    /// </summary>
    private void DrawDemoLine()
    {
        if (circleGrid == null)
            return;

        var taskBaseStage = baseStageInfo as TrailMakingTaskStageInfo;
        bool useTask = taskBaseStage != null;
        int firstCircleIndex = lastCorrectCircle < 0 ? 0 : lastCorrectCircle;
        int secondCircleIndex = firstCircleIndex + 1;
        if (!useTask || firstCircleIndex >= taskBaseStage.DemonstrateCount || secondCircleIndex >= circleGrid.Circles.Length
            || (firstCircleIndex > 0 && taskBaseStage.DemonstrateAllAtStart))
        {
            return;
        }

        do
        {
            Vector2 imageSize = new Vector2(drawingImageClient.ImageWidth, drawingImageClient.ImageHeight);

            var firstCircle = circleGrid.Circles[firstCircleIndex];
            var secondCircle = circleGrid.Circles[secondCircleIndex];

            Vector2 p1 = firstCircle.position * imageSize;
            Vector2 p2 = secondCircle.position * imageSize;

            Vector2Int firstPixel = new Vector2Int(Mathf.RoundToInt(p1.x), Mathf.RoundToInt(p1.y));
            Vector2Int secondPixel = new Vector2Int(Mathf.RoundToInt(p2.x), Mathf.RoundToInt(p2.y));

            // Dash length is one fiftieth of the image width and the gap a third of that: 20 px
            // and about 6.7 px in a 1000 px image.
            float dashSize = imageSize.x / 50;
            float gapSize = dashSize / 3;

            drawingImageClient.DrawDottedLine(firstPixel, secondPixel, Color.gray, dashSize, gapSize);

            firstCircleIndex++;
            secondCircleIndex++;
        } while (taskBaseStage.DemonstrateAllAtStart && firstCircleIndex + 1 < taskBaseStage.DemonstrateCount
            && secondCircleIndex < circleGrid.Circles.Length);
    }

    /// <returns><see langword="true"/> if in bounds, <see langword="false"/> if not</returns>
    private bool IsInSafeArea(Vector2Int pt)
    {
        // Without a next circle, or before the first correct circle, there is no corridor.
        if (circleGrid == null
            || circleGrid.Circles.Length <= 1
            ||drawingImageClient == null
            || drawingImageClient.ImageWidth == 0
            || lastCorrectCircle < 0
            || lastCorrectCircle >= circleGrid.Circles.Length - 1)
        {
            return false;
        }

        Vector2 imageSize = new Vector2(drawingImageClient.ImageWidth, drawingImageClient.ImageHeight);

        // Corridor half-width is 6.1% of the image width, 61 px in a 1000 px image.
        float safeAreaRadius = imageSize.x * safeAreaHalfLength;

        var circle = circleGrid.Circles[lastCorrectCircle];
        var nextCircle = circleGrid.Circles[lastCorrectCircle + 1];
        Vector2 circleToNextCircle = nextCircle.position * imageSize - circle.position * imageSize;
        Vector2 direction = circleToNextCircle.normalized;
        float penTotalPixelRadiusWithOffset = circlePixelRadius + circlePixelTolerance + penPixelRadius;
        // The center line is extended past both centers by the padded circle radius, so the ends
        // of both circles are inside the corridor's length.
        Vector2 triStart = circle.position * imageSize - penTotalPixelRadiusWithOffset * direction;
        Vector2 triEnd = nextCircle.position * imageSize + penTotalPixelRadiusWithOffset * direction;
        float triLength = (triEnd - triStart).magnitude;

        // Project onto middle line and make sure we're in range
        Vector2 normalPointFromTriStart = (Vector2)pt - triStart;
        // Points whose projection falls before the start or past the end of the extended line are
        // outside.
        float normalProjectionLength = Vector2.Dot(direction, normalPointFromTriStart);
        if (normalProjectionLength < 0 || normalProjectionLength > triLength)
            return false;

        // Now see if we're in the circle at the projection point
        Vector2 projectedPoint = normalProjectionLength * direction;
        // The distance from the point to its projection on the center line must be within the
        // half-width.
        Vector2 difference = normalPointFromTriStart - projectedPoint;
        return difference.magnitude <= safeAreaRadius;
    }

    #region Circle Calculator

    /// <summary>
    /// Pre-computes the pointer's normalized position and inverse squared radii per axis, so one
    /// pointer can be tested against many circles in normalized coordinates; the per-axis scaling
    /// makes a round pixel circle an ellipse in normalized space.
    /// </summary>
    private readonly struct CircleCalculator
    {
        private readonly TrailMakingTaskEngine engine;
        private readonly float normalizedX;
        private readonly float normalizedY;
        private readonly float paddedCircleWidthInvSq;
        private readonly float paddedCircleHeightInvSq;
        private readonly float strictCircleWidthInvSq;
        private readonly float strictCircleHeightInvSq;
        public readonly bool isValid;

        public CircleCalculator(TrailMakingTaskEngine engine, int x, int y, int imageWidth, int imageHeight)
        {
            // Starts from default so all fields are zero when the point is outside the image.
            this = default;
            this.engine = engine;

            // Points outside the image are invalid and are never inside a circle in live use.
            isValid = x >= 0 && x < imageWidth && y >= 0 && y < imageHeight;
            if (isValid)
            {
                normalizedX = x / (float)imageWidth;
                normalizedY = y / (float)imageHeight;

                // Example: a 40 px radius in an 800 x 1000 image is 0.05 of the width and 0.04 of
                // the height.
                float strictWidth = engine.circlePixelRadius / imageWidth;
                float strictHeight = engine.circlePixelRadius / imageHeight;
                strictCircleWidthInvSq = 1f / (strictWidth * strictWidth);
                strictCircleHeightInvSq = 1f / (strictHeight * strictHeight);

                // The padded radius adds the tolerance and the pen radius, so a stroke whose edge
                // touches the circle counts.
                float paddedPixelRadius = engine.circlePixelRadius + circlePixelTolerance + engine.penPixelRadius;
                float paddedWidth = paddedPixelRadius / imageWidth;
                float paddedHeight = paddedPixelRadius / imageHeight;
                paddedCircleWidthInvSq = 1f / (paddedWidth * paddedWidth);
                paddedCircleHeightInvSq = 1f / (paddedHeight * paddedHeight);
            }
        }

        public bool IsInside(Circle circle, bool padded)
        {
            // During reconstruction, the logged circle decides
            if (engine.reconstructionEventData != null)
                return engine.reconstructInsideCircleLabel == circle.label;

            if (!isValid)
                return false;

            float dx = circle.position.x - normalizedX;
            float dy = circle.position.y - normalizedY;
            float widthInvSq = padded ? paddedCircleWidthInvSq : strictCircleWidthInvSq;
            float heightInvSq = padded ? paddedCircleHeightInvSq : strictCircleHeightInvSq;
            // Ellipse test: a point exactly on the edge of the scaled circle gives 1 and counts as
            // inside.
            return dx * dx * widthInvSq + dy * dy * heightInvSq <= 1f;
        }
    }

    #endregion Circle Calculator
    #region Configuration Setup

    /// <summary>
    /// Each display attribute pairs a field key with a label and a default text; the keys match the
    /// DisplayInputField names on the properties below.
    /// </summary>
    [PropertyChoiceTitle("Trail Making Options", "TrailMakingOptions")]
    [StringFieldDisplay("ContinueButtonText", "Continue Button Text", "Continue")]
    [StringFieldDisplay("RestartButtonText", "Restart Button Text", "Restart")]
    [StringFieldDisplay("BeginText", "Begin Text", "Begin")]
    [StringFieldDisplay("EndText", "End Text", "End")]

    [StringFieldDisplay("TimesUpText", "Time's Up Text", "Time's up")]
    [StringFieldDisplay("TooManyErrorsText", "Too Many Errors Text", "That's fine")]
    [StringFieldDisplay("CompleteText", "Complete Text", "Complete")]

    [StringFieldDisplay("TapArrowText", "Tap Arrow Text", "TAP")]
    [StringFieldDisplay("RestartArrowText", "Restart Arrow Text", "Restart")]
    [StringFieldDisplay("InstructionsTitleText", "Instructions Title Text", "Instructions")]
    [StringFieldDisplay("Alphabet", "Alphabet", "ABCDEFGHIJKLMNOPQRSTUVWXYZ")]
    [BoolDisplay("UseDrawingColor", "Separate Drawing Color", true)]
    public class ConfigurationOptions : CommonPropertyGroup, IBatteryStageConfiguration
    {
        public string BatteryStageName => "ACT: Trail Making";

        [DisplayInputField("ContinueButtonText")]
        public string ContinueButtonText { get; set; }

        [DisplayInputField("RestartButtonText")]
        public string RestartButtonText { get; set; }

        [DisplayInputField("BeginText")]
        public string BeginText { get; set; }

        [DisplayInputField("EndText")]
        public string EndText { get; set; }

        [DisplayInputField("TooManyErrorsText")]
        public string TooManyErrorsText { get; set; }

        [DisplayInputField("TimesUpText")]
        public string TimesUpText { get; set; }

        [DisplayInputField("CompleteText")]
        public string CompleteText { get; set; }

        [DisplayInputField("RestartArrowText")]
        public string RestartArrowText { get; set; }

        [DisplayInputField("TapArrowText")]
        public string TapArrowText { get; set; }

        [DisplayInputField("InstructionsTitleText")]
        public string InstructionsTitleText { get; set; }

        [DisplayInputField("Alphabet")]
        public string Alphabet { get; set; }

        [DisplayInputField("UseDrawingColor")]
        public bool UseDrawingColor { get; set; }
    }

    /// <summary>
    /// Loaded in BeginTask before InitTask and SetCircleGrid read these texts; the begin label text
    /// is set here as well as in SetCircleGrid.
    /// </summary>
    private void ApplyConfiguration()
    {
        configurationOptions = BatteryManager.GetConfiguration<ConfigurationOptions>();

        continueButton.GetComponent<LocalizedButton>().SetText(configurationOptions.ContinueButtonText);
        replayButton.GetComponent<LocalizedButton>().SetText(configurationOptions.RestartButtonText);
        beginText.GetComponent<LocalizedText>().SetText(configurationOptions.BeginText);
    }

    #endregion Configuration Setup
    #region Logging

    /// <summary>
    /// Builds the circle layout written to the logs: grid label, resolution, DPI, pixel radii and
    /// each circle's pixel position; the first log event's CircleInfo is read back by
    /// reconstruction. An empty object is returned when no grid is loaded.
    /// </summary>
    private JsonObject GetCircleInfo()
    {
        var result = new JsonObject();

        if (circleGrid == null)
            return result;

        int resolutionWidth = drawingImageClient.ImageWidth;
        int resolutionHeight = drawingImageClient.ImageHeight;

        result["Label"] = circleGrid.Label;
        result["ResolutionWidth"] = resolutionWidth;
        result["ResolutionHeight"] = resolutionHeight;
        result["ScreenDPI"] = DPI;
        result["CircleCount"] = circleGrid.Circles.Length;
        result["CirclePixelRadius"] = circlePixelRadius;
        result["PenPixelRadius"] = penPixelRadius;
        result["CirclePixelTolerance"] = circlePixelTolerance;

        var circleList = new JsonArray();
        foreach (var circle in circleGrid.Circles)
        {
            var circleObject = new JsonObject();

            circleObject["label"] = circle.label;
            // Normalized positions are scaled by the image resolution and rounded to whole pixels.
            circleObject["x"] = Mathf.RoundToInt(circle.position.x * resolutionWidth);
            circleObject["y"] = Mathf.RoundToInt(circle.position.y * resolutionHeight);

            circleList.Add(circleObject);
        }
        result["Circles"] = circleList;

        return result;
    }

    #endregion Logging

    #region Lifecycle Overrides

    /// <summary>
    /// Raises the target frame rate to the display refresh rate while the panel has focus and sets
    /// up the drawing client's radius, mode and stroke color.
    /// </summary>
    public override void FocusAcquired()
    {
        base.FocusAcquired();

        originalTargetFramerate = Application.targetFrameRate;
        Application.targetFrameRate = Screen.currentResolution.refreshRate;

        drawingImageClient.SetAsActiveImage();
        drawingImageClient.SetDrawRadius(SizeUnit.Pixels, penPixelRadius);
        drawingImageClient.DrawMode = DrawingImageClient.DrawModeEnum.Draw;
        // Strokes use drawingColor when a separate drawing color is on, otherwise correctColor,
        // which MarkLastLine relies on.
        drawingImageClient.OverrideColor = UseDrawingColor ? drawingColor : correctColor;

        continueButton.interactable = true;
    }

    /// <summary>
    /// Restores the previous frame rate and closes any open event log.
    /// </summary>
    public override void FocusLost()
    {
        base.FocusLost();

        Application.targetFrameRate = originalTargetFramerate;

        eventLog?.CloseFile(true);
        eventLog = null;
    }

    #endregion Lifecycle Overrides
    #region Data Reconstruction

    /// <summary>
    /// Loads a logged session for replay: takes timing, DPI and resolution from the first event,
    /// sizes the drawing texture to the recorded resolution and anchors the image to keep the
    /// recorded aspect ratio.
    /// </summary>
    private void LoadReconstructionFile(string filePath)
    {
        try
        {
            string jsonString = System.IO.File.ReadAllText(filePath);
            reconstructionPlayback = (JsonObject)JsonValue.Parse(jsonString);

            reconstructionEventData = (JsonArray)reconstructionPlayback["data"];
            var firstEvent = (JsonObject)reconstructionEventData[0];
            // The offset maps now onto the first event's time, so replay starts immediately and
            // keeps the recorded gaps.
            reconstructionEpochTimeOffset = firstEvent["t"].AsNumber - Epoch.Time;
            var circlePlaybackInfo = (JsonObject)firstEvent["CircleInfo"];

            reconstructionOverrideDPI = (int)circlePlaybackInfo["ScreenDPI"];
            int reconstructionResolutionWidth = (int)circlePlaybackInfo["ResolutionWidth"];
            int reconstructionResolutionHeight = (int)circlePlaybackInfo["ResolutionHeight"];

            int drawingImageWidth = drawingImageClient.ImageWidth;
            int drawingImageHeight = drawingImageClient.ImageHeight;

            drawingImageClient.OverrideDrawingTextureSize = new Vector2Int(reconstructionResolutionWidth, reconstructionResolutionHeight);
            // Replay starts at the second event because the first holds only the circle layout.
            reconstructionNextEventIndex = 1; // Skip first event (circle info)

            double heightToWidthClientRatio = drawingImageWidth / (double)drawingImageHeight;
            double heightToWidthOriginalRatio = reconstructionResolutionWidth / (double)reconstructionResolutionHeight;

            var drawingImageRectTransform = drawingImageClient.GetComponent<RectTransform>();

            // Example letterbox: a 1000 x 1000 recording in an 800 x 1000 image gives a scale of
            // 0.8, so anchors run from 0.1 to 0.9 vertically and the image is 800 x 800.
            if (heightToWidthOriginalRatio > heightToWidthClientRatio) // Letterbox
            {
                // Percent scale for width
                double normalizedWidthScale = (1 / heightToWidthOriginalRatio) * drawingImageWidth / drawingImageHeight;

                double leftOver = 1 - normalizedWidthScale;

                drawingImageRectTransform.anchorMin = new Vector2(0, (float)(0.5 * leftOver));
                drawingImageRectTransform.anchorMax = new Vector2(1, (float)(1 - 0.5 * leftOver));
            }
            else if (heightToWidthOriginalRatio < heightToWidthClientRatio) // Pillarbox
            {
                // Percent scale for height
                double normalizedHeightScale = drawingImageHeight * heightToWidthOriginalRatio / drawingImageWidth;

                double leftOver = 1 - normalizedHeightScale;

                drawingImageRectTransform.anchorMin = new Vector2((float)(0.5 * leftOver), 0);
                drawingImageRectTransform.anchorMax = new Vector2((float)(1 - 0.5 * leftOver), 1);
            }
        }
        catch (Exception e)
        {
            // A failure is only logged; fields set before it keep their values.
            Debug.LogError($"Failed reconstructing file from path {filePath}: {e}");
        }
    }

    /// <summary>
    /// Replays every logged event whose time is due by now, so several events can run in one frame
    /// and stay in step with the recording.
    /// </summary>
    private void UpdateReconstruction()
    {
        if (reconstructionEventData == null || reconstructionNextEventIndex >= reconstructionEventData.Count)
            return;

        double offsetTime = Epoch.Time + reconstructionEpochTimeOffset;
        while (reconstructionNextEventIndex < reconstructionEventData.Count
            && (double)reconstructionEventData[reconstructionNextEventIndex]["t"] <= offsetTime)
        {
            // Need to do this so we don't get frame Input lag with the event timeline
            var logEvent = (JsonObject)reconstructionEventData[reconstructionNextEventIndex];

            reconstructionNextEventIndex++;

            string eventType = logEvent["Event"].AsString;
            switch (eventType)
            {
                case "Down":
                    {
                        // Logging point will be slightly behind if we're on the first dot, may cause (benign?) error
                        if (reconstructionNextEventIndex < reconstructionEventData.Count)
                        {
                            var nextLogEvent = (JsonObject)reconstructionEventData[reconstructionNextEventIndex];
                            if (nextLogEvent["Event"].AsString == "EnterCircle")
                                reconstructInsideCircleLabel = (string)nextLogEvent["label"];
                        }

                        float x = (int)logEvent["x"];
                        float y = (int)logEvent["y"];

                        var p = new Vector2(x, y);
                        drawingImageClient.FakePointerDown(p);
                        reconstructionLastPointerLocation = p;
                        break;
                    }
                case "Drag":
                    {
                        float nx = (int)logEvent["x"];
                        float ny = (int)logEvent["y"];

                        var np = new Vector2(nx, ny);
                        // Each fake drag runs from the previous replayed point to the new one,
                        // feeding the same drag callbacks as live input.
                        drawingImageClient.FakePointerDrag(reconstructionLastPointerLocation, np);
                        reconstructionLastPointerLocation = np;

                        break;
                    }
                case "Up":
                    {
                        float upX = (int)logEvent["x"];
                        float upY = (int)logEvent["y"];

                        var upP = new Vector2(upX, upY);
                        drawingImageClient.FakePointerUp(upP);
                        reconstructionLastPointerLocation = upP;
                        // A lift ends any circle the replay was inside.
                        reconstructInsideCircleLabel = null;

                        break;
                    }
                case "EnterCircle":
                    {
                        float ecX = (int)logEvent["x"];
                        float ecY = (int)logEvent["y"];
                        // The entry point is kept for the ErrorHelp replay below.
                        reconstructionLastEnterCircleLocation = new Vector2(ecX, ecY);

                        reconstructInsideCircleLabel = (string)logEvent["label"];

                        break;
                    }
                case "ExitCircle":
                    {
                        reconstructInsideCircleLabel = null;
                        break;
                    }
                // Replays a help event only while inside a circle: drags to the last circle entry
                // with no circle active, then with the label restored makes a zero-length drag and
                // a lift there, and finally clears the label.
                case "ErrorHelp":
                    {
                        if (reconstructInsideCircleLabel == null)
                            break;

                        string oldReconstructInsideCircleLabel = reconstructInsideCircleLabel;
                        reconstructInsideCircleLabel = null;

                        drawingImageClient.FakePointerDrag(reconstructionLastPointerLocation, reconstructionLastEnterCircleLocation);
                        reconstructionLastPointerLocation = reconstructionLastEnterCircleLocation;

                        reconstructInsideCircleLabel = oldReconstructInsideCircleLabel;
                        drawingImageClient.FakePointerDrag(reconstructionLastPointerLocation, reconstructionLastPointerLocation);
                        drawingImageClient.FakePointerUp(reconstructionLastPointerLocation);
                        reconstructInsideCircleLabel = null;
                        break;
                    }
                case "Restart":
                    {
                        // Replays a restart through the same path as the replay button.
                        ReplayButtonPressed();
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Clears all playback state and gives the drawing image back its default texture size and full
    /// anchors.
    /// </summary>
    private void ResetReconstruction()
    {
        reconstructionPlayback = null;
        reconstructionEventData = null;
        reconstructionLastPointerLocation = Vector2.zero;
        reconstructionLastEnterCircleLocation = Vector2.zero;
        reconstructionNextEventIndex = 0;
        reconstructionEpochTimeOffset = 0;
        reconstructInsideCircleLabel = null;
        reconstructionOverrideDPI = 0;

        drawingImageClient.OverrideDrawingTextureSize = Vector2Int.zero;

        var drawingImageRectTransform = drawingImageClient.GetComponent<RectTransform>();
        drawingImageRectTransform.anchorMin = Vector2.zero;
        drawingImageRectTransform.anchorMax = Vector2.one;
    }

    #endregion Data Reconstruction
}
