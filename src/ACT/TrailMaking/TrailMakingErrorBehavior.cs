/*
 * Decides when a trail-making task must end. The base check tests the error count before elapsed
 * time, and a limit of 0 turns either check off. The Stop variant also records in ErrorVariable
 * that the error limit was hit. The Continue variant reports through wasErrorBased whether the
 * stop came from errors.
 */
using RALNOFEN.Parameters;

namespace ACT.TrailMaking
{
    public enum TrailMakingStopType
    {
        None = 0,
        TimesUp,
        TooManyErrors
    }

    [DoubleFieldDisplay("TimeLimit", "Time Limit", 0, 0, 3600, "s")]
    [IntFieldDisplay("ErrorLimit", "Help Limit", 0, 0, 100)]
    public abstract class TrailMakingErrorBehavior : CommonPropertyGroup
    {
        [DisplayInputField("TimeLimit")]
        public double TimeLimit { get; set; }

        [DisplayInputField("ErrorLimit")]
        public int ErrorLimit { get; set; }

        /// <summary>
        /// The error limit is checked first, so reaching both limits at once gives TooManyErrors.
        /// For example, ErrorLimit 3 with 3 errors stops, and TimeLimit 60 at 59.9 s does not. The
        /// base always leaves wasErrorBased false.
        /// </summary>
        public virtual TrailMakingStopType ShouldStop(double secondsSinceFirstCorrectCircle, int errorCount, out bool wasErrorBased)
        {
            wasErrorBased = false;
            if (ErrorLimit > 0 && errorCount >= ErrorLimit)
            {
                return TrailMakingStopType.TooManyErrors;
            }
            if (TimeLimit > 0 && secondsSinceFirstCorrectCircle >= TimeLimit)
            {
                return TrailMakingStopType.TimesUp;
            }
            return TrailMakingStopType.None;
        }
    }

    [PropertyChoiceTitle("Stop", "Stop")]
    [BoolDisplay("SafeArea", "Safe Area", false)]
    [BoolDisplay("SafeTimer", "Safe Timer", false)]
    [StringFieldDisplay("ErrorVariableName", "Error Variable", "TrailMakingErrors")]
    public class TrailMakingErrorBehaviorStop : TrailMakingErrorBehavior
    {
        [DisplayInputField("SafeArea")]
        public bool SafeArea { get; set; }

        [DisplayInputField("SafeTimer")]
        public bool SafeTimer { get; set; }

        [DisplayInputField("ErrorVariableName")]
        public string ErrorVariableName { get; set; }

        /// <summary>
        /// Has no editor field; it is set to true when the error limit triggers and is never
        /// cleared here. The task stage writes it to its script variable.
        /// </summary>
        public bool ErrorVariable { get; set; }

        public override TrailMakingStopType ShouldStop(double secondsSinceFirstCorrectCircle, int errorCount, out bool wasErrorBased)
        {
            TrailMakingStopType stopType = base.ShouldStop(secondsSinceFirstCorrectCircle, errorCount, out wasErrorBased);
            if (stopType == TrailMakingStopType.TooManyErrors)
            {
                ErrorVariable = true;
            }
            return stopType;
        }
    }

    [PropertyChoiceTitle("Continue After Errors", "Continue")]
    public class TrailMakingErrorBehaviorContinue : TrailMakingErrorBehavior
    {
        public override TrailMakingStopType ShouldStop(double secondsSinceFirstCorrectCircle, int errorCount, out bool wasErrorBased)
        {
            TrailMakingStopType stopType = base.ShouldStop(secondsSinceFirstCorrectCircle, errorCount, out wasErrorBased);
            // Unlike the base and the Stop variant, this sets the out flag whenever the stop was
            // caused by errors.
            wasErrorBased = stopType == TrailMakingStopType.TooManyErrors;
            return stopType;
        }
    }
}
