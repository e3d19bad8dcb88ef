/*
 * Runs a trial task where the target is a random string of digits, as long as the assessment's
 * Digit Sequence stimulus asks for, which the listener types back.
 */
using System.Linq;
using RALNOFEN.Parameters.Algorithms;
using Stimuli;
using Stimuli.DigitSequence;

public class DigitSequenceEngine : TrialTaskEngine
{
    protected override IBinaryOutcomeAlgorithm ReadConfiguration(ITaskConfiguration configuration) =>
        (configuration as DigitSequenceTask)?.Algorithm;

    // As many digits as the Digit Sequence stimulus's Digit Count.
    protected override (string target, bool[] targets) NextTrial() =>
        (NextDigits(Assessment.StimulusCollection.Stimuli.OfType<DigitSequenceStimulus>().Select(x => x.Digits).FirstOrDefault(), random), singleTarget);

    public static string NextDigits(int count, System.Random random) =>
        string.Concat(Enumerable.Range(0, count).Select(_ => random.Next(1, 10)));

    /// <summary>
    /// Spaces are ignored, so "5 8 1 3" scores against "5813".
    /// </summary>
    protected override bool Score(string response, string target) => response.Replace(" ", "") == target;

    protected override string Instructions => "Type the digits you heard, then Submit.";
    protected override bool SpeaksTarget => true;
}
