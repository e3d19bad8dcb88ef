using RALNOFEN.Parameters.Algorithms;
using Stimuli;

public class QAAQTaskEngine : TrialTaskEngine
{
    private IIntervalTaskParameters task;

    protected override IBinaryOutcomeAlgorithm ReadConfiguration(ITaskConfiguration configuration)
    {
        task = configuration as IIntervalTaskParameters;
        return task?.GetAlgorithm();
    }

    protected override (string target, bool[] targets) NextTrial()
    {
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
