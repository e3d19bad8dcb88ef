/*
 * Runs a trial task in which two different sentences are heard, one per ear, and the listener
 * picks both. Target and response are both written as a pair of sentence names sorted by Pair.
 */
using RALNOFEN.Parameters.Algorithms;
using Stimuli;

public class DichoticSentencesTaskEngine : TrialTaskEngine
{
    public const int SentenceCount = 6;

    private string firstPick;

    protected override IBinaryOutcomeAlgorithm ReadConfiguration(ITaskConfiguration configuration) =>
        (configuration as DichoticSentencesTask)?.Algorithm;

    protected override (string target, bool[] targets) NextTrial()
    {
        firstPick = null;
        return (NextPair(random), singleTarget);
    }

    public static string NextPair(System.Random random)
    {
        int left = random.Next(SentenceCount) + 1;
        // Adding 0 to 4 and wrapping never lands back on left, so right is always another
        // sentence. For example, left 6 with 0 gives Sentence1, and left 3 with 4 gives Sentence2.
        int right = (left + random.Next(SentenceCount - 1)) % SentenceCount + 1;
        return Pair($"Sentence{left}", $"Sentence{right}");
    }

    protected override string CollectResponse(string clicked)
    {
        // The first click, or a repeat of it, is only remembered. The next different click
        // completes the pair, and because Pair sorts, picking Sentence4 then Sentence2 gives
        // "Sentence2+Sentence4", the same as the reverse order.
        if (firstPick == null || firstPick == clicked)
        {
            firstPick = clicked;
            return null;
        }

        return Pair(firstPick, clicked);
    }

    private static string Pair(string a, string b) => string.CompareOrdinal(a, b) < 0 ? $"{a}+{b}" : $"{b}+{a}";

    protected override string Instructions => "Choose the two sentences you heard, one in each ear.";
    protected override bool SpeaksTarget => true;
}
