/*
 * Declares the editable settings for the drawing stages: a shared base with instructions and a
 * continue-arrow flag, an instructions-only stage, a copy stage with an example drawing, and a
 * freehand stage. Each class-level display attribute declares a key, label and default. Each
 * property names that same key in DisplayInputField, which pairs the property with its attribute,
 * including attributes declared on the base class.
 */
using RALNOFEN.Parameters;
using ACT.Utility;

namespace ACT.Drawing
{
    [MultiLineStringFieldDisplay("Instructions", "Instructions", "")]
    [BoolDisplay("ShowContinueArrow", "Show Continue Arrow", false)]
    public abstract class DrawingBaseStageInfo : ACTStageInfo
    {
        [DisplayInputField("Instructions")]
        public string Instructions { get; set; }

        [DisplayInputField("ShowContinueArrow")]
        public bool ShowContinueArrow { get; set; }
    }

    [PropertyChoiceTitle("Drawing: Instructions", "DrawingInstructions")]
    public class DrawingInstructionsStageInfo : DrawingBaseStageInfo
    {
    }

    // TimeLimit 0 means none
    [PropertyChoiceTitle("Drawing: Copy", "DrawingCopy")]
    [StringFieldDisplay("ExampleDrawing", "Example Drawing", "Cube")]
    [BoolDisplay("AllowErase", "Allow Erase", true)]
    [DoubleFieldDisplay("TimeLimit", "Time Limit", 0, 0, 3600, "s")]
    public class DrawingCopyStageInfo : DrawingBaseStageInfo
    {
        [DisplayInputField("ExampleDrawing")]
        public string ExampleDrawing { get; set; }

        [DisplayInputField("AllowErase")]
        public bool AllowErase { get; set; }

        /// <summary>
        /// The editor range is 0 to 3600 seconds, with 0 as the default.
        /// </summary>
        [DisplayInputField("TimeLimit")]
        public double TimeLimit { get; set; }

        /// <summary>
        /// With the default setting this ends in " Cube".
        /// </summary>
        public override string DisplayText => base.DisplayText + " " + ExampleDrawing;
    }

    [PropertyChoiceTitle("Drawing: Freehand", "DrawingFreehand")]
    [BoolDisplay("AllowErase", "Allow Erase", true)]
    [BoolDisplay("SubmitMultiple", "Submit Multiple", false)]
    [DoubleFieldDisplay("TimeLimit", "Time Limit", 0, 0, 3600, "s")]
    public class DrawingFreehandStageInfo : DrawingBaseStageInfo
    {
        [DisplayInputField("AllowErase")]
        public bool AllowErase { get; set; }

        /// <summary>
        /// Off by default; the freehand stage shares AllowErase and TimeLimit with the copy stage
        /// but adds this flag.
        /// </summary>
        [DisplayInputField("SubmitMultiple")]
        public bool SubmitMultiple { get; set; }

        [DisplayInputField("TimeLimit")]
        public double TimeLimit { get; set; }
    }
}
