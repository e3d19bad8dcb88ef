/*
 * Declares the editable settings for question stages. Both kinds share a title and a
 * continue-arrow flag and are listed as "Question: " plus the title. The single-question stage
 * holds a list of answers and, after a run, writes AnswerVariable into the script variable named
 * by AnswerVariableName. The multiple-question stage holds one mixed list of question and answer
 * elements and has an optional grid layout with its own instructions.
 */
using System.Collections.Generic;
using RALNOFEN.Parameters;
using RALNOFEN.Scripting;
using ACT.Utility;

namespace ACT.Question
{
    [StringFieldDisplay("TitleText", "Title", "Question")]
    [BoolDisplay("ShowContinueArrow", "Show Continue Arrow", false)]
    public abstract class QuestionBaseStageInfo : ACTStageInfo
    {
        [DisplayInputField("TitleText")]
        public string TitleText { get; set; }

        [DisplayInputField("ShowContinueArrow")]
        public bool ShowContinueArrow { get; set; }

        public override string DisplayText => "Question: " + TitleText;
    }

    [PropertyChoiceTitle("Question: Single", "QuestionSingle")]
    [MultiLineStringFieldDisplay("QuestionText", "Question", "")]
    [StringFieldDisplay("AnswerVariableName", "Answer Variable", "Answer")]
    public class QuestionSingleStageInfo : QuestionBaseStageInfo
    {
        [DisplayInputField("QuestionText")]
        public string QuestionText { get; set; }

        /// <summary>
        /// AppendAddition names MultiAnswerStageElement as the element type that can be appended to
        /// this list.
        /// </summary>
        [PropertyGroupList("Answers", true)]
        [AppendAddition(typeof(MultiAnswerStageElement))]
        public List<MultiAnswerStageElement> Answers { get; set; }

        [DisplayInputField("AnswerVariableName")]
        public string AnswerVariableName { get; set; }

        /// <summary>
        /// Has no editor field; InitializeParameters clears it, so a value left over from an
        /// earlier run is never written out.
        /// </summary>
        public string AnswerVariable { get; set; }

        public override void InitializeParameters(GlobalRuntimeContext scriptContext) => AnswerVariable = null;

        /// <summary>
        /// Writes nothing when no answer was set or the variable name is empty, so any existing
        /// script value stays as it is.
        /// </summary>
        public override void PopulateScriptContextOutputs(GlobalRuntimeContext scriptContext)
        {
            if (AnswerVariable != null && !string.IsNullOrEmpty(AnswerVariableName))
            {
                scriptContext.SetValue(AnswerVariableName, AnswerVariable);
            }
        }
    }

    [PropertyChoiceTitle("Question: Multiple", "QuestionMulti")]
    [BoolDisplay("GridLayout", "Grid Layout", false)]
    [MultiLineStringFieldDisplay("GridInstructions", "Grid Instructions", "")]
    public class QuestionMultiStageInfo : QuestionBaseStageInfo
    {
        [DisplayInputField("GridLayout")]
        public bool GridLayout { get; set; }

        [DisplayInputField("GridInstructions")]
        public string GridInstructions { get; set; }

        /// <summary>
        /// Typed as the common base so that questions and answers can be mixed in one list in any
        /// order; both element types can be appended.
        /// </summary>
        [PropertyGroupList("QuestionsAndAnswers", true)]
        [AppendAddition(typeof(MultiQuestionStageElement), typeof(MultiAnswerStageElement))]
        public List<CommonPropertyGroup> QuestionsAndAnswers { get; set; }
    }

    [PropertyChoiceTitle("Question", "Question")]
    [StringFieldDisplay("QuestionTitle", "Id", "")]
    [MultiLineStringFieldDisplay("QuestionText", "Text", "")]
    public class MultiQuestionStageElement : CommonPropertyGroup
    {
        /// <summary>
        /// Shown in the editor as "Id", not "Title".
        /// </summary>
        [DisplayInputField("QuestionTitle")]
        public string QuestionTitle { get; set; }

        [DisplayInputField("QuestionText")]
        public string QuestionText { get; set; }
    }

    [PropertyChoiceTitle("Answer", "Answer")]
    [StringFieldDisplay("AnswerTitle", "Id", "")]
    [StringFieldDisplay("AnswerText", "Text", "")]
    public class MultiAnswerStageElement : CommonPropertyGroup
    {
        /// <summary>
        /// Shown in the editor as "Id", with AnswerText as the displayed text.
        /// </summary>
        [DisplayInputField("AnswerTitle")]
        public string AnswerTitle { get; set; }

        [DisplayInputField("AnswerText")]
        public string AnswerText { get; set; }
    }
}
