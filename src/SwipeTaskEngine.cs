/*
 * Runs a swipe-direction task: it reads a SwipeTask, shows only the response buttons on the
 * configured axis, and picks each trial's expected answer. That answer is the target direction or
 * its opposite, with equal odds, and it decides which interval carries the target sound.
 */
using UnityEngine.UI;
using RALNOFEN.Parameters.Algorithms;
using Stimuli;

public class SwipeTaskEngine : TrialTaskEngine
{
    private SwipeTask task;
    private SwipeTargetDirection direction;

    protected override IBinaryOutcomeAlgorithm ReadConfiguration(ITaskConfiguration configuration)
    {
        task = configuration as SwipeTask;
        if (task == null)
        {
            return null;
        }

        direction = task.TargetDirection.GetTargetSwipeDirection();
        bool upDown = task.Orientation == SwipeOrientation.UpDown;
        foreach (Button button in ResponseButtons)
        {
            // Buttons are sorted by name prefix, so with UpDown orientation only Up/Down buttons
            // stay visible, and with any other orientation only the rest do.
            bool vertical = button.name.StartsWith("Up") || button.name.StartsWith("Down");
            button.gameObject.SetActive(vertical == upDown);
        }

        return task.Algorithm;
    }

    protected override (string target, bool[] targets) NextTrial()
    {
        bool isTarget = random.Next(2) == 0;
        // Scoring compares this display name with the clicked button's name minus "Button", so the
        // two must spell the same.
        return ((isTarget ? direction : direction.Invert()).ToDisplayName(), new[] { isTarget });
    }

    protected override string Instructions =>
        $"Swipe {direction.ToDisplayName()} for the target sound, {direction.Invert().ToDisplayName()} for the other.";
}
