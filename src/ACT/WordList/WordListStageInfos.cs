using System;
using System.Linq;
using LightJson;
using RALNOFEN.Parameters;
using Stimuli;

namespace ACT.WordList
{
    // Words is a comma-separated list
    [StringFieldDisplay("Words", "Words", "")]
    public abstract class WordListBaseStageInfo : BatteryStageInfo
    {
        [DisplayInputField("Words")]
        public string Words { get; set; }

        public string[] GetWords() => SplitWords(Words);

        protected static string[] SplitWords(string words)
        {
            return (words ?? "").Split(',').Select(word => word.Trim()).Where(word => word.Length > 0).ToArray();
        }

        public JsonObject Serialize() => PropertyGroups.Serialize(this);
    }

    // The words shown one by one
    [PropertyChoiceTitle("Word List: Learning", "WordListLearning")]
    [DoubleFieldDisplay("TimePerWord", "Time Per Word", 2, 0.1, 60, "s")]
    public class WordListLearningStageInfo : WordListBaseStageInfo
    {
        [DisplayInputField("TimePerWord")]
        public double TimePerWord { get; set; }

        public override string DisplayText => "Word List: Learning";
    }

    // The words remembered, within TimeLimit
    [PropertyChoiceTitle("Word List: Recall", "WordListRecall")]
    [DoubleFieldDisplay("TimeLimit", "Time Limit", 60, 1, 3600, "s")]
    public class WordListRecallStageInfo : WordListBaseStageInfo
    {
        [DisplayInputField("TimeLimit")]
        public double TimeLimit { get; set; }

        public override string DisplayText => "Word List: Recall";
    }

    // Yes or no for each of the words and the distractor words
    [PropertyChoiceTitle("Word List: Recognition", "WordListRecognition")]
    [StringFieldDisplay("DistractorWords", "Distractor Words", "")]
    public class WordListRecognitionStageInfo : WordListBaseStageInfo
    {
        [DisplayInputField("DistractorWords")]
        public string DistractorWords { get; set; }

        public string[] GetDistractorWords() => SplitWords(DistractorWords);

        public override string DisplayText => "Word List: Recognition";
    }
}
