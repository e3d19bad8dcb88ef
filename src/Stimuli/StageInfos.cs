using System.Collections.Generic;
using System.Linq;
using RALNOFEN.Parameters;

namespace Stimuli
{
    // Questions answered one after another with buttons; each answer goes to its question's variable
    [PropertyChoiceTitle("Survey", "Survey")]
    [StringFieldDisplay("Title", "Title", "Survey")]
    public class SurveyStageInfo : BatteryStageInfo
    {
        [DisplayInputField("Title")]
        public string Title { get; set; }

        [PropertyGroupList("Questions", true)]
        [AppendAddition(typeof(SurveyQuestion))]
        public List<SurveyQuestion> Questions { get; set; }

        public override string DisplayText => "Survey: " + Title;
    }

    // Answers is a comma-separated list (at most 8)
    [PropertyChoiceTitle("Question", "Question")]
    [MultiLineStringFieldDisplay("QuestionText", "Question", "")]
    [StringFieldDisplay("Answers", "Answers", "Yes, No")]
    [StringFieldDisplay("VariableName", "Variable", "")]
    public class SurveyQuestion : CommonPropertyGroup
    {
        [DisplayInputField("QuestionText")]
        public string QuestionText { get; set; }

        [DisplayInputField("Answers")]
        public string Answers { get; set; }

        [DisplayInputField("VariableName")]
        public string VariableName { get; set; }

        public string[] GetAnswers() => SplitList(Answers);

        public static string[] SplitList(string list) =>
            (list ?? "").Split(',').Select(x => x.Trim()).Where(x => x.Length > 0).ToArray();
    }

    // One typed value per entry (at most 8), stored in its variable: a number when it reads as one
    [PropertyChoiceTitle("Input", "Input")]
    [StringFieldDisplay("Title", "Title", "Input")]
    public class InputStageInfo : BatteryStageInfo
    {
        [DisplayInputField("Title")]
        public string Title { get; set; }

        [PropertyGroupList("Values", true)]
        [AppendAddition(typeof(InputValue))]
        public List<InputValue> Values { get; set; }

        public override string DisplayText => "Input: " + Title;
    }

    [PropertyChoiceTitle("Value", "Value")]
    [StringFieldDisplay("Label", "Label", "")]
    [StringFieldDisplay("VariableName", "Variable", "")]
    public class InputValue : CommonPropertyGroup
    {
        [DisplayInputField("Label")]
        public string Label { get; set; }

        [DisplayInputField("VariableName")]
        public string VariableName { get; set; }
    }

    // Variables is a comma-separated list; empty reports every value of the script context
    [PropertyChoiceTitle("Report", "Report")]
    [StringFieldDisplay("Title", "Title", "Report")]
    [StringFieldDisplay("Variables", "Variables", "")]
    public class ReportStageInfo : BatteryStageInfo
    {
        [DisplayInputField("Title")]
        public string Title { get; set; }

        [DisplayInputField("Variables")]
        public string Variables { get; set; }

        public override string DisplayText => "Report: " + Title;
    }

    // The number of items answered as the key says goes to OutputVariable
    [PropertyChoiceTitle("Matrix Reasoning", "MatrixReasoning")]
    [StringFieldDisplay("OutputVariable", "Output Variable", "MatrixReasoningScore")]
    public class MatrixReasoningStageInfo : BatteryStageInfo
    {
        [PropertyGroupList("Items", true)]
        [AppendAddition(typeof(MatrixReasoningItem))]
        public List<MatrixReasoningItem> Items { get; set; }

        [DisplayInputField("OutputVariable")]
        public string OutputVariable { get; set; }
    }

    [PropertyChoiceTitle("Item", "Item")]
    [IntFieldDisplay("ChoiceCount", "Choices", 6, 2, 8)]
    [IntFieldDisplay("CorrectChoice", "Correct Choice", 1, 1, 8)]
    public class MatrixReasoningItem : CommonPropertyGroup
    {
        [DisplayInputField("ChoiceCount")]
        public int ChoiceCount { get; set; }

        [DisplayInputField("CorrectChoice")]
        public int CorrectChoice { get; set; }
    }

    // Go/no-go: tap for a dog, withhold for a monkey; the number of correct rounds goes to OutputVariable
    [PropertyChoiceTitle("Dogs and Monkeys", "DogsAndMonkeys")]
    [IntFieldDisplay("Trials", "Rounds", 20, 1, 200)]
    [IntFieldDisplay("MonkeyTrials", "Monkey Rounds", 5, 0, 200)]
    [DoubleFieldDisplay("ResponseWindow", "Response Window", 1.5, 0.2, 10.0, "s")]
    [StringFieldDisplay("OutputVariable", "Output Variable", "DogsAndMonkeysScore")]
    public class DogsAndMonkeysStageInfo : BatteryStageInfo
    {
        [DisplayInputField("Trials")]
        public int Trials { get; set; }

        [DisplayInputField("MonkeyTrials")]
        public int MonkeyTrials { get; set; }

        [DisplayInputField("ResponseWindow")]
        public double ResponseWindow { get; set; }

        [DisplayInputField("OutputVariable")]
        public string OutputVariable { get; set; }
    }

    // The span grows by one after each sequence repeated right and the task stops after
    // FailuresToStop wrong sequences in a row; the longest span repeated goes to OutputVariable
    [PropertyChoiceTitle("Corsi Blocks", "CorsiBlocks")]
    [IntFieldDisplay("StartSpan", "Start Span", 2, 1, 9)]
    [IntFieldDisplay("MaxSpan", "Max Span", 9, 1, 9)]
    [IntFieldDisplay("FailuresToStop", "Failures To Stop", 2, 1, 10)]
    [DoubleFieldDisplay("BlockTime", "Block Time", 1.0, 0.1, 5.0, "s")]
    [StringFieldDisplay("OutputVariable", "Output Variable", "CorsiSpan")]
    public class CorsiBlocksStageInfo : BatteryStageInfo
    {
        [DisplayInputField("StartSpan")]
        public int StartSpan { get; set; }

        [DisplayInputField("MaxSpan")]
        public int MaxSpan { get; set; }

        [DisplayInputField("FailuresToStop")]
        public int FailuresToStop { get; set; }

        [DisplayInputField("BlockTime")]
        public double BlockTime { get; set; }

        [DisplayInputField("OutputVariable")]
        public string OutputVariable { get; set; }
    }
}
