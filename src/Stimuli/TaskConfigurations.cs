/*
 * Declares the response tasks a stimulus can be paired with. BinaryTaskConfiguration holds the
 * chosen binary-outcome algorithm and hands it out through ITaskConfiguration.GetAlgorithm; each
 * subclass only adds its own input fields and names its TaskType. Each DisplayInputField key
 * matches the first argument of a field-display attribute on the same class, which ties the
 * property to its label, default and limits.
 */
using System.Collections.Generic;
using RALNOFEN.Parameters;
using RALNOFEN.Parameters.Algorithms;
using RALNOFEN.Parameters.Algorithms.AdaptiveScan;
using RALNOFEN.Parameters.Algorithms.ConstantStimulus;
using RALNOFEN.Parameters.Algorithms.FixedPresentation;
using RALNOFEN.Parameters.Algorithms.Progressive;
using RALNOFEN.Parameters.Algorithms.Scripted;
using RALNOFEN.Parameters.Algorithms.SimpleStaircase;
using RALNOFEN.Parameters.Algorithms.StagedStaircase;

namespace Stimuli
{
    public abstract class BinaryTaskConfiguration : StimulusPropertyGroup, ITaskConfiguration
    {
        /// <summary>
        /// Whatever is chosen from this list is stored as IBinaryOutcomeAlgorithm, so any type
        /// added here has to implement that interface.
        /// </summary>
        [AppendSelection(
            typeof(SimpleStaircaseAlgorithm),
            typeof(StagedStaircaseAlgorithm),
            typeof(FixedPresentationAlgorithm),
            typeof(ProgressiveAlgorithm),
            typeof(ConstantStimulusAlgorithm),
            typeof(AdaptiveScanAlgorithm),
            typeof(ScriptedAlgorithm)
        )]
        public IBinaryOutcomeAlgorithm Algorithm { get; set; }

        public abstract TaskType GetTaskType();

        /// <summary>
        /// Explicit implementation: code holding only an ITaskConfiguration gets the same algorithm
        /// object typed as the wider IAlgorithm, while this class and its subclasses keep the typed
        /// Algorithm property.
        /// </summary>
        IAlgorithm ITaskConfiguration.GetAlgorithm() => Algorithm;
    }

    // The target sound is answered by a swipe in the target direction, the standard by one the other way.
    [PropertyChoiceTitle("REABX Swipe", "")]
    [EnumDropdownDisplay("Orientation", "Orientation", (int)SwipeOrientation.LeftRight, "OrientationChoices")]
    public class SwipeTask : BinaryTaskConfiguration
    {
        /// <summary>
        /// FixedSwipeDirection is the only type offered, so every stored target direction is of
        /// that type.
        /// </summary>
        [AppendSelection(typeof(FixedSwipeDirection))]
        public ISwipeTargetDirection TargetDirection { get; set; }

        [DisplayInputField("Orientation")]
        public SwipeOrientation Orientation { get; set; }

        public override TaskType GetTaskType() => TaskType.REABX;

        /// <summary>
        /// Supplies the dropdown entries for the "OrientationChoices" name given in the
        /// EnumDropdownDisplay attribute; only LeftRight and UpDown are listed, each as its enum
        /// value and display name.
        /// </summary>
        public static List<ValueNamePair> OrientationChoices() => new List<ValueNamePair>
        {
            new ValueNamePair((int)SwipeOrientation.LeftRight, SwipeOrientation.LeftRight.ToDisplayName()),
            new ValueNamePair((int)SwipeOrientation.UpDown, SwipeOrientation.UpDown.ToDisplayName())
        };
    }

    [PropertyChoiceTitle("Dichotic Sentence Identification", "")]
    public class DichoticSentencesTask : BinaryTaskConfiguration
    {
        public override TaskType GetTaskType() => TaskType.DSI;
    }

    [PropertyChoiceTitle("Digit Sequence", "")]
    public class DigitSequenceTask : BinaryTaskConfiguration
    {
        public override TaskType GetTaskType() => TaskType.DigitSequence;
    }

    [PropertyChoiceTitle("Dial", "")]
    [IntFieldDisplay("Minimum", "Minimum Value", 1, -1000, 1000)]
    [IntFieldDisplay("Maximum", "Maximum Value", 10, -1000, 1000)]
    public class DialTask : BinaryTaskConfiguration
    {
        /// <summary>
        /// The Minimum and Maximum attributes give defaults of 1 and 10, each within -1000 to 1000.
        /// </summary>
        [DisplayInputField("Minimum")]
        public int Minimum { get; set; }

        [DisplayInputField("Maximum")]
        public int Maximum { get; set; }

        public override TaskType GetTaskType() => TaskType.DialTask;
    }

    [PropertyChoiceTitle("Yes/No", "")]
    public class YesNoTask : BinaryTaskConfiguration
    {
        public override TaskType GetTaskType() => TaskType.YesNo;
    }

    // One of the options (comma-separated), each the name of a WAV file beside the Custom Import
    // stimulus's file, is the answer of each trial.
    [PropertyChoiceTitle("Custom Selection", "")]
    [StringFieldDisplay("Options", "Options", "A,B,C")]
    public class CustomSelectionTask : BinaryTaskConfiguration
    {
        [DisplayInputField("Options")]
        public string Options { get; set; }

        public override TaskType GetTaskType() => TaskType.CustomSelection;
    }
}
