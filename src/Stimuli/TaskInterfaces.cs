/*
 * Declares the contracts that stage configurations offer to the task engines. Each engine casts
 * its configuration to the interface it needs and reads its algorithm and timings from it:
 * ICRMGridTask for SpatialReleaseEngine, ICRMPipesTask for PipesTaskEngine and
 * IIntervalTaskParameters for QAAQTaskEngine.
 */
using RALNOFEN.Parameters;
using RALNOFEN.Parameters.Algorithms;

namespace Stimuli
{
    /// <summary>
    /// An abstract base with no members beyond CommonPropertyGroup.
    /// </summary>
    public abstract class StimulusPropertyGroup : CommonPropertyGroup
    {
    }

    public interface ITestingFeatures
    {
        bool GetDisplayParameters();
        bool GetDisplayFeedback();
        bool GetHideIncomingTransition();
    }

    /// <summary>
    /// Its GetAlgorithm returns a general IAlgorithm, unlike the task interfaces below, which
    /// return an IBinaryOutcomeAlgorithm.
    /// </summary>
    public interface ITaskConfiguration
    {
        TaskType GetTaskType();
        IAlgorithm GetAlgorithm();
    }

    public interface ICRMGridTask
    {
        bool Interruptible { get; }
        bool AutoAdvance { get; }
        double InterTrialInterval { get; }
        IBinaryOutcomeAlgorithm GetAlgorithm();
    }

    public interface ICRMPipesTask
    {
        IBinaryOutcomeAlgorithm GetAlgorithm();
    }

    // Times in seconds.
    public interface IIntervalTaskParameters
    {
        /// <summary>
        /// QAAQTaskEngine casts this value to an integer to index its colour array.
        /// </summary>
        IntervalStyle IntervalStyle { get; }
        double InterStimulusInterval { get; }
        double MinimumStimulusInterval { get; }
        double FeedbackDuration { get; }
        double InterTrialInterval { get; }
        IBinaryOutcomeAlgorithm GetAlgorithm();
    }

    // Stored as integers: keep the values.
    public enum IntervalStyle
    {
        Sterile = 0,
        Cartoon = 1,
        Stylish = 2
    }

    public interface IIntertrialInterval
    {
        double GetDuration(); // seconds
    }

    public interface ISwipeTargetDirection
    {
        SwipeTargetDirection GetTargetSwipeDirection();
    }

    // Stored as integers: keep the values.
    public enum SwipeTargetDirection
    {
        Right = 0,
        Left = 1,
        Up = 2,
        Down = 3
    }

    public enum SwipeOrientation
    {
        UpDown = 0,
        LeftRight = 1
    }

    public interface IStimulusDuration
    {
        double GetStimulusDuration(bool target); // seconds
    }
}
