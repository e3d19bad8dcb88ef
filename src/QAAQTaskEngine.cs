/*
 * Runs a four-interval trial task where the odd interval is always the second or the third. The
 * buttons take a colour from IntervalStyle, and the timings come from an IIntervalTaskParameters
 * configuration.
 */
using RALNOFEN.Parameters.Algorithms;
using Stimuli;
using UnityEngine;
using UnityEngine.UI;

public class QAAQTaskEngine : TrialTaskEngine
{
    // The interval lights' colour for each IntervalStyle.
    private static readonly Color[] styleColors = { Color.white, new Color(1f, 0.8f, 0f), new Color(0.5f, 0f, 0.5f) };

    private IIntervalTaskParameters task;

    protected override IBinaryOutcomeAlgorithm ReadConfiguration(ITaskConfiguration configuration)
    {
        task = configuration as IIntervalTaskParameters;
        foreach (Button button in ResponseButtons)
        {
            // A missing configuration falls back to the Sterile colour. The style's integer value
            // indexes styleColors, so the enum and array orders must match.
            button.GetComponent<Image>().color = styleColors[(int)(task?.IntervalStyle ?? IntervalStyle.Sterile)];
        }
        return task?.GetAlgorithm();
    }

    protected override (string target, bool[] targets) NextTrial()
    {
        // Next(1, 3) gives 1 or 2. A result of 2 sets targets to false, false, true, false and
        // names the target Interval3.
        int interval = random.Next(1, 3);
        bool[] targets = new bool[4];
        targets[interval] = true;
        return ($"Interval{interval + 1}", targets);
    }

    protected override string Instructions => "Which interval was different: 2 or 3?";
    protected override int IntervalCount => 4;
    protected override double InterStimulusInterval => task.InterStimulusInterval;
    protected override double MinimumStimulusInterval => task.MinimumStimulusInterval;
    protected override double FeedbackDuration => task.FeedbackDuration;
    protected override double InterTrialInterval => task.InterTrialInterval;
}
