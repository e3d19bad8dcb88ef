/*
 * Runs a trial task whose answers come from a comma-separated list of options. Each option labels
 * one response button, extra buttons are hidden, and each trial's target is an option chosen at
 * random.
 */
using System.Linq;
using UnityEngine.UI;
using RALNOFEN.Parameters.Algorithms;
using Stimuli;

public class CustomSelectionTaskEngine : TrialTaskEngine
{
    private string[] options;

    protected override IBinaryOutcomeAlgorithm ReadConfiguration(ITaskConfiguration configuration)
    {
        if (!(configuration is CustomSelectionTask task))
        {
            return null;
        }

        // Entries are trimmed, so "cat, dog ,bird" gives cat, dog and bird.
        options = task.Options.Split(',').Select(x => x.Trim()).ToArray();
        int index = 0;
        foreach (Button button in ResponseButtons)
        {
            button.gameObject.SetActive(index < options.Length);
            button.GetComponentInChildren<Text>().text = index < options.Length ? options[index] : "";
            index++;
        }

        return task.Algorithm;
    }

    /// <summary>
    /// The target is the option's text, and a click on Option3 is answered as options[2], so
    /// responses and targets are both option text.
    /// </summary>
    protected override (string target, bool[] targets) NextTrial() =>
        (options[random.Next(options.Length)], singleTarget);

    // Button Option<n> answers the n-th option.
    protected override string CollectResponse(string clicked) => options[int.Parse(clicked.Substring("Option".Length)) - 1];

    protected override string Instructions => "Choose what you heard.";
    protected override bool SpeaksTarget => true;
}
