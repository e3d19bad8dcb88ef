/*
 * Holds the settings of an open-interval task, where the listener presses as soon as the sound
 * comes. The class keeps its times in milliseconds, as they are edited. Its explicit
 * implementation of IOpenIntervalTask hands those times to the task in seconds. It also takes each
 * pre-stimulus wait from the chosen intertrial interval and passes on the inherited algorithm.
 */
using RALNOFEN.Parameters;
using RALNOFEN.Parameters.Algorithms;
using UnityEngine;

namespace Stimuli
{
    // Times in seconds.
    public interface IOpenIntervalTask
    {
        double GetPreStimulusInterval();
        double ResponseTimeInterval { get; }
        double FeedbackDuration { get; }
        double ErrorTextDuration { get; }
        string ErrorText { get; }
        string InstructionsText { get; }
        int GetFalseAlarmsForgiven();
        void NotifyStats(int trials, double averageResponseTimeMs, int falseAlarms);
        IBinaryOutcomeAlgorithm GetAlgorithm();
    }

    // Times are entered in ms.
    [PropertyChoiceTitle("Open Interval", "")]
    [DoubleFieldDisplay("ResponseTime", "Response Time", 2000.0, 0.0, 60000.0, "ms")]
    [DoubleFieldDisplay("FeedbackDuration", "Feedback Duration", 250.0, 0.0, 10000.0, "ms")]
    [DoubleFieldDisplay("ErrorTextDuration", "Error Text Duration", 2000.0, 0.0, 10000.0, "ms")]
    [StringFieldDisplay("ErrorText", "Error Text", "Too early: wait for the sound.")]
    [StringFieldDisplay("Instructions", "Instructions", "Press the button as soon as you hear the sound.")]
    [IntFieldDisplay("FalseAlarmsForgiven", "False Alarms Forgiven", 2, 0, 1000)]
    public class OpenIntervalTask : BinaryTaskConfiguration, IOpenIntervalTask
    {
        [DisplayInputField("ResponseTime")]
        public double ResponseTime { get; set; }

        [DisplayInputField("FeedbackDuration")]
        public double FeedbackDuration { get; set; }

        [DisplayInputField("ErrorTextDuration")]
        public double ErrorTextDuration { get; set; }

        [DisplayInputField("ErrorText")]
        public string ErrorText { get; set; }

        [DisplayInputField("Instructions")]
        public string InstructionsText { get; set; }

        [DisplayInputField("FalseAlarmsForgiven")]
        public int FalseAlarmsForgiven { get; set; }

        [AppendSelection(typeof(RovingIntertrialInterval), typeof(FixedIntertrialInterval))]
        public IIntertrialInterval PreStimulusInterval { get; set; }

        public override TaskType GetTaskType() => TaskType.OpenInterval;

        /// <summary>
        /// Exposes the Algorithm property inherited from BinaryTaskConfiguration under the
        /// interface.
        /// </summary>
        IBinaryOutcomeAlgorithm IOpenIntervalTask.GetAlgorithm() => Algorithm;

        /// <summary>
        /// Delegates to whichever intertrial interval type is selected, fixed or roving.
        /// </summary>
        double IOpenIntervalTask.GetPreStimulusInterval() => PreStimulusInterval.GetDuration();

        /// <summary>
        /// FeedbackDuration and ErrorTextDuration share their names with interface members, but
        /// read through the class they give milliseconds and read through IOpenIntervalTask they
        /// give seconds: 2000 ms becomes 2.0 s.
        /// </summary>
        double IOpenIntervalTask.ResponseTimeInterval => 0.001 * ResponseTime;

        double IOpenIntervalTask.FeedbackDuration => 0.001 * FeedbackDuration;

        double IOpenIntervalTask.ErrorTextDuration => 0.001 * ErrorTextDuration;

        int IOpenIntervalTask.GetFalseAlarmsForgiven() => FalseAlarmsForgiven;

        /// <summary>
        /// The statistics are only written to the Unity log and are not stored.
        /// </summary>
        void IOpenIntervalTask.NotifyStats(int trials, double averageResponseTimeMs, int falseAlarms) =>
            Debug.Log($"Open interval: {trials} trials, average response time {averageResponseTimeMs:0} ms, {falseAlarms} false alarms");
    }
}
