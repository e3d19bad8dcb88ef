using System.Linq;
using UnityEngine.UI;
using RALNOFEN.Parameters.Algorithms;
using Stimuli;

/// <summary>
/// Custom selection task: the participant picks the option heard among the configured ones,
/// shown on the buttons "Option1Button".. in order; buttons beyond the options are hidden.
/// </summary>
public class CustomSelectionTaskEngine : TrialTaskEngine
{
    private string[] options;

    protected override IBinaryOutcomeAlgorithm ReadConfiguration(ITaskConfiguration configuration)
    {
        if (!(configuration is CustomSelectionTask task))
        {
            return null;
        }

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

    protected override (string target, bool[] targets) NextTrial() =>
        ($"Option{random.Next(options.Length) + 1}", singleTarget);

    protected override string Instructions => "Choose what you heard.";
}
