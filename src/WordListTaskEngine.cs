using System;
using System.Linq;
using ACT.WordList;
using LightJson;
using RALNOFEN.Parameters;
using RALNOFEN.Utility;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The word list stages: learning shows the words one by one (Next Word, or the word's time
/// running out); recall gives the time limit to type the words remembered; recognition asks yes or
/// no for each word seen and each distractor, in random order. Recall and recognition are scored.
/// </summary>
public class WordListTaskEngine : StageEnginePanel
{
    [SerializeField] private Text titleText = null;
    [SerializeField] private Text wordText = null;
    [SerializeField] private Text timerText = null;
    [SerializeField] private InputField recallField = null;
    [SerializeField] private Button nextWordButton = null;
    [SerializeField] private Button yesButton = null;
    [SerializeField] private Button noButton = null;
    [SerializeField] private Button continueButton = null;

    private static readonly System.Random random = new System.Random();

    private WordListBaseStageInfo stage;
    private string[] words;
    private int wordIndex;
    private float endTime;
    private bool timing;
    private int score;
    private double wordStartTime;
    private JsonArray responses;

    protected override void Awake()
    {
        base.Awake();
        nextWordButton.onClick.AddListener(NextWord);
        yesButton.onClick.AddListener(() => Recognize(true));
        noButton.onClick.AddListener(() => Recognize(false));
        continueButton.onClick.AddListener(FinishRecall);
        SetLabel(nextWordButton, Option("NextWordButtonText"));
        SetLabel(yesButton, Option("YesButtonText"));
        SetLabel(noButton, Option("NoButtonText"));
    }

    public void BeginTask(WordListBaseStageInfo stageInfo)
    {
        // The battery hands this engine no script context, so its scores go to the log only.
        BeginStage(stageInfo, null);
        stage = stageInfo;
        words = stage.GetWords();
        wordIndex = -1;
        timing = false;
        score = 0;
        responses = new JsonArray();

        wordText.text = "";
        timerText.text = "";
        recallField.text = "";
        recallField.interactable = true;
        recallField.gameObject.SetActive(stage is WordListRecallStageInfo);
        continueButton.gameObject.SetActive(stage is WordListRecallStageInfo);
        nextWordButton.gameObject.SetActive(stage is WordListLearningStageInfo);
        yesButton.gameObject.SetActive(stage is WordListRecognitionStageInfo);
        noButton.gameObject.SetActive(stage is WordListRecognitionStageInfo);
        SetLabel(continueButton, BatteryManager.GetConfiguration<QuestionTaskEngine.ConfigurationOptions>().ContinueButtonText);

        switch (stage)
        {
            case WordListLearningStageInfo _:
                titleText.text = Option("ShowWordsTitleText");
                NextWord();
                break;
            case WordListRecallStageInfo recall:
                titleText.text = Option("SayTheWordsText");
                StartTimer(recall.TimeLimit);
                break;
            case WordListRecognitionStageInfo recognition:
                titleText.text = Option("RecognitionTitleText");
                words = words.Concat(recognition.GetDistractorWords()).OrderBy(x => random.Next()).ToArray();
                NextWord();
                break;
        }
    }

    private void Update()
    {
        if (!Running || !timing)
        {
            return;
        }

        if (stage is WordListRecallStageInfo)
        {
            timerText.text = $"{Math.Max(0, Math.Ceiling(endTime - Time.time))} s";
        }

        if (Time.time < endTime)
        {
            return;
        }

        timing = false;
        if (stage is WordListLearningStageInfo)
        {
            NextWord();
        }
        else
        {
            titleText.text = Option("TimesUpText");
            recallField.interactable = false;
        }
    }

    private void StartTimer(double seconds)
    {
        endTime = Time.time + (float)seconds;
        timing = true;
    }

    // The next word, or the end of the stage after the last one
    private void NextWord()
    {
        if (!Running)
        {
            return;
        }

        wordIndex++;
        if (wordIndex >= words.Length)
        {
            timing = false;
            JsonObject data = new JsonObject { ["Words"] = string.Join(", ", words) };
            if (stage is WordListRecognitionStageInfo)
            {
                data["Score"] = score;
                data["Responses"] = responses;
            }

            FinishStage(data);
            return;
        }

        wordText.text = words[wordIndex];
        wordStartTime = Epoch.Time;
        if (stage is WordListLearningStageInfo learning)
        {
            StartTimer(learning.TimePerWord);
        }
    }

    // Right when "yes" is said to a word of the list or "no" to a distractor
    private void Recognize(bool yes)
    {
        if (!Running || wordIndex < 0 || wordIndex >= words.Length)
        {
            return;
        }

        bool seen = stage.GetWords().Contains(words[wordIndex]);
        bool correct = yes == seen;
        if (correct)
        {
            score++;
        }

        responses.Add(new JsonObject
        {
            ["Word"] = words[wordIndex],
            ["Seen"] = seen,
            ["Yes"] = yes,
            ["Correct"] = correct,
            ["ResponseTime"] = Epoch.Time - wordStartTime
        });
        NextWord();
    }

    // One point for each word of the list found among the typed words, in any case
    private void FinishRecall()
    {
        if (!Running)
        {
            return;
        }

        timing = false;
        string[] typed = recallField.text.Split(new[] { ' ', ',', ';', '\n', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        string[] recalled = words.Where(x => typed.Contains(x, StringComparer.OrdinalIgnoreCase)).ToArray();
        FinishStage(new JsonObject
        {
            ["Typed"] = recallField.text,
            ["Recalled"] = string.Join(", ", recalled),
            ["Score"] = recalled.Length
        });
    }

    // A word list text as QuestionTaskEngine's options name it
    private static string Option(string key)
    {
        return typeof(QuestionTaskEngine.ConfigurationOptions)
            .GetCustomAttributes(typeof(StringFieldDisplayAttribute), false)
            .Cast<StringFieldDisplayAttribute>()
            .First(x => x.FieldName == key).Initial;
    }
}
