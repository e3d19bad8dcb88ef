/*
 * Settings for the three word list stages. All three share a Words text field, which
 * SurveyQuestion.SplitList splits into a list. Learning adds a time per word, recall adds a time
 * limit, and recognition adds a second list of distractor words. The attributes register each
 * stage's menu title and edit fields.
 */
using RALNOFEN.Parameters;
using ACT.Utility;
using Stimuli;

namespace ACT.WordList
{
    [StringFieldDisplay("Words", "Words", "")]
    public abstract class WordListBaseStageInfo : ACTStageInfo
    {
        [DisplayInputField("Words")]
        public string Words { get; set; }

        /// <summary>
        /// Splits the raw text at each call, so edits to Words show up on the next call.
        /// </summary>
        public string[] GetWords() => SurveyQuestion.SplitList(Words);
    }

    [PropertyChoiceTitle("Word List: Learning", "WordListLearning")]
    [DoubleFieldDisplay("TimePerWord", "Time Per Word", 2, 0.1, 60, "s")]
    public class WordListLearningStageInfo : WordListBaseStageInfo
    {
        [DisplayInputField("TimePerWord")]
        public double TimePerWord { get; set; }
    }

    [PropertyChoiceTitle("Word List: Recall", "WordListRecall")]
    [DoubleFieldDisplay("TimeLimit", "Time Limit", 60, 1, 3600, "s")]
    public class WordListRecallStageInfo : WordListBaseStageInfo
    {
        [DisplayInputField("TimeLimit")]
        public double TimeLimit { get; set; }
    }

    [PropertyChoiceTitle("Word List: Recognition", "WordListRecognition")]
    [StringFieldDisplay("DistractorWords", "Distractor Words", "")]
    public class WordListRecognitionStageInfo : WordListBaseStageInfo
    {
        [DisplayInputField("DistractorWords")]
        public string DistractorWords { get; set; }

        public string[] GetDistractorWords() => SurveyQuestion.SplitList(DistractorWords);
    }
}
