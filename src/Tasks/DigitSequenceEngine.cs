using RALNOFEN.Parameters.Algorithms;
using Stimuli;

public class DigitSequenceEngine : TrialTaskEngine
{
    public const int DigitCount = 3;

    protected override IBinaryOutcomeAlgorithm ReadConfiguration(ITaskConfiguration configuration) =>
        (configuration as DigitSequenceTask)?.Algorithm;

    protected override (string target, bool[] targets) NextTrial()
    {
        string digits = "";
        for (int i = 0; i < DigitCount; i++)
        {
            digits += random.Next(1, 10);
        }

        return (digits, singleTarget);
    }

    protected override bool Score(string response, string target) => response.Replace(" ", "") == target;

    protected override string Instructions => "Type the digits you heard, then Submit.";
}
