/*
 * Runs a trial task where the target is a whole number drawn from the task's Minimum to Maximum
 * inclusive, and the response is the value set on a dial.
 */
using RALNOFEN.Parameters.Algorithms;
using Stimuli;

public class DialTaskEngine : TrialTaskEngine
{
    private DialTask task;

    protected override IBinaryOutcomeAlgorithm ReadConfiguration(ITaskConfiguration configuration)
    {
        task = configuration as DialTask;
        return task?.Algorithm;
    }

    protected override (string target, bool[] targets) NextTrial() =>
        (random.Next(task.Minimum, task.Maximum + 1).ToString(), singleTarget);

    /// <summary>
    /// Parsing normalises the reply, so "07" scores against a target of "7"; text that is not an
    /// integer never scores.
    /// </summary>
    protected override bool Score(string response, string target) =>
        int.TryParse(response, out int value) && value.ToString() == target;

    protected override string Instructions => $"Set the dial ({task.Minimum} to {task.Maximum}) to the value you heard, then Submit.";
    protected override bool SpeaksTarget => true;
}
