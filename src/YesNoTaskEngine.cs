/*
 * Runs a yes/no detection task in which half of the trials carry the target. The expected answer
 * is "Yes" on target trials and "No" on the others; any other configuration type returns null,
 * which fails the start.
 */
using RALNOFEN.Parameters.Algorithms;
using Stimuli;

public class YesNoTaskEngine : TrialTaskEngine
{
    protected override IBinaryOutcomeAlgorithm ReadConfiguration(ITaskConfiguration configuration) =>
        (configuration as YesNoTask)?.Algorithm;

    protected override (string target, bool[] targets) NextTrial()
    {
        bool isTarget = random.Next(2) == 0;
        return (isTarget ? "Yes" : "No", new[] { isTarget });
    }

    protected override string Instructions => "Did you hear the target sound?";
}
