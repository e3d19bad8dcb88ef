using RALNOFEN.Parameters.Algorithms;
using Stimuli;

public class SpatialReleaseEngine : TrialTaskEngine
{
    public static readonly string[] Colors = { "Blue", "Red", "White", "Green" };
    public const int NumberCount = 8;

    private ICRMGridTask task;

    protected override IBinaryOutcomeAlgorithm ReadConfiguration(ITaskConfiguration configuration)
    {
        task = configuration as ICRMGridTask;
        return task?.GetAlgorithm();
    }

    protected override (string target, bool[] targets) NextTrial() => (NextCallSignTarget(), singleTarget);

    public static string NextCallSignTarget() => Colors[random.Next(Colors.Length)] + (random.Next(NumberCount) + 1);

    protected override string Instructions => "Choose the colour and number you heard after \"Baron\".";
    protected override bool RespondDuringPlayback => task.Interruptible;
    protected override bool AutoAdvance => task.AutoAdvance;
    protected override double InterTrialInterval => task.InterTrialInterval;
}
