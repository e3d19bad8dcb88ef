/*
 * Runs the spatial release trial task, where the listener picks the colour and number that follow
 * "Baron". Its inter-trial timing, and whether to respond during playback or advance
 * automatically, come from an ICRMGridTask configuration.
 */
using System.Linq;
using RALNOFEN.Parameters.Algorithms;
using Stimuli;

public class SpatialReleaseEngine : TrialTaskEngine
{
    public static readonly string[] Colors = { "Blue", "Red", "White", "Green" };
    public const int NumberCount = 8;
    /// <summary>
    /// Every colour with the numbers 1 to 8, colour first: 32 names from Blue1 through Green8.
    /// </summary>
    public static readonly string[] CallSigns =
        Colors.SelectMany(color => Enumerable.Range(1, NumberCount).Select(number => color + number)).ToArray();

    private ICRMGridTask task;

    protected override IBinaryOutcomeAlgorithm ReadConfiguration(ITaskConfiguration configuration)
    {
        task = configuration as ICRMGridTask;
        return task?.GetAlgorithm();
    }

    protected override (string target, bool[] targets) NextTrial() => (NextCallSignTarget(), singleTarget);

    /// <summary>
    /// Static so that PipesTaskEngine can draw targets the same way; it uses the shared static
    /// random.
    /// </summary>
    public static string NextCallSignTarget() => Stimuli.SpatialRelease.SpatialReleaseLibrary.GetCallSign(random);

    protected override string Instructions => "Choose the colour and number you heard after \"Baron\".";
    protected override bool SpeaksTarget => true;
    protected override bool RespondDuringPlayback => task.Interruptible;
    protected override bool AutoAdvance => task.AutoAdvance;
    protected override double InterTrialInterval => task.InterTrialInterval;
}
