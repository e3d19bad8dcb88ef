/*
 * Runs the pipes trial task, drawing each target call sign with the same helper as
 * SpatialReleaseEngine and taking its algorithm from an ICRMPipesTask configuration.
 */
using RALNOFEN.Parameters.Algorithms;
using Stimuli;

public class PipesTaskEngine : TrialTaskEngine
{
    protected override IBinaryOutcomeAlgorithm ReadConfiguration(ITaskConfiguration configuration) =>
        (configuration as ICRMPipesTask)?.GetAlgorithm();

    protected override (string target, bool[] targets) NextTrial() => (SpatialReleaseEngine.NextCallSignTarget(), singleTarget);

    protected override string Instructions => "Choose the pipe of the colour and number you heard.";
    protected override bool SpeaksTarget => true;
}
