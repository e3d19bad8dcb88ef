/*
 * Runs one stage of a word-list memory test on a UI panel: a learning stage shows each word for a
 * fixed time, a recall stage times free typing and scores the typed words, and a recognition stage
 * mixes the list with distractors and scores yes/no answers. BeginTask must come first; it resets
 * the per-stage state and shows only that stage's controls. Update drives the timer, while
 * NextWord, Recognize and FinishRecall advance or end the stage, each returning at once unless
 * Running. Results leave through FinishStage as one JSON object.
 */
using System;
using System.Linq;
using ACT.WordList;
using LightJson;
using RALNOFEN.Parameters;
using RALNOFEN.Utility;
using UnityEngine;
using UnityEngine.UI;

public class WordListTaskEngine : StageEnginePanel
{
    [SerializeField] private Text titleText;
    [SerializeField] private Text wordText;
    [SerializeField] private Text timerText;
    [SerializeField] private InputField recallField;
    [SerializeField] private Button nextWordButton;
    [SerializeField] private Button yesButton;
    [SerializeField] private Button noButton;
    [SerializeField] private Button continueButton;

    private WordListBaseStageInfo stage;
    private string[] words;
    private int wordIndex;
    private float endTime;
    private bool timing;
    private int score;
    private double wordStartTime;
    private JsonArray responses;

    /// <summary>
    /// Listeners are added once per panel; the three labels are the declared defaults found by
    /// Option, not the current configuration values.
    /// </summary>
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
        // -1 means no word shown yet, so the first NextWord moves to words[0], and Recognize
        // ignores clicks until then.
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
        // Unlike the labels set in Awake, this one reads the current configuration, so it is
        // refreshed on every stage.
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
                // Sorting on a random key per word shuffles targets and distractors together;
                // OrderBy takes each key once. The merged array replaces words, so NextWord and
                // the stored Words run over it, while Recognize still tests membership against
                // stage.GetWords().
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
            // Ceiling keeps showing a whole second until it has fully passed, e.g. 4.2 s left
            // shows "5 s"; Max stops the display from going below 0.
            timerText.text = $"{Math.Max(0, Math.Ceiling(endTime - Time.time))} s";
        }

        if (Time.time < endTime)
        {
            return;
        }

        // Cleared first so the expiry is handled once; in learning NextWord restarts it for the
        // next word, while in recall the field is locked but the stage stays open until Continue
        // is pressed.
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

    private void NextWord()
    {
        if (!Running)
        {
            return;
        }

        wordIndex++;
        // Past the last word the stage ends with the shown list; only recognition adds Score and
        // Responses.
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
        // Epoch.Time stamps the display for ResponseTime in Recognize; the word timer runs on
        // Unity's Time.time instead.
        wordStartTime = Epoch.Time;
        if (stage is WordListLearningStageInfo learning)
        {
            StartTimer(learning.TimePerWord);
        }
    }

    private void Recognize(bool yes)
    {
        if (!Running || wordIndex < 0 || wordIndex >= words.Length)
        {
            return;
        }

        // Seen means the word is in the stage's own list, compared exactly; answering yes to a
        // seen word or no to an unseen one scores a point.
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

    private void FinishRecall()
    {
        if (!Running)
        {
            return;
        }

        timing = false;
        // Typed text is split on spaces, commas, semicolons, newlines and tabs, and each list word
        // counts once, in list order, case-insensitively: with the list cat, dog and typed "Dog
        // dog bird", Recalled is "dog" and Score is 1.
        string[] typed = recallField.text.Split(new[] { ' ', ',', ';', '\n', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        string[] recalled = words.Where(x => typed.Contains(x, StringComparer.OrdinalIgnoreCase)).ToArray();
        FinishStage(new JsonObject
        {
            ["Typed"] = recallField.text,
            ["Recalled"] = string.Join(", ", recalled),
            ["Score"] = recalled.Length
        });
    }

    /// <summary>
    /// Reads the Initial value of the StringFieldDisplay attribute whose FieldName equals key on
    /// QuestionTaskEngine.ConfigurationOptions; First throws InvalidOperationException when no
    /// attribute has that key.
    /// </summary>
    private static string Option(string key)
    {
        return typeof(QuestionTaskEngine.ConfigurationOptions)
            .GetCustomAttributes(typeof(StringFieldDisplayAttribute), false)
            .Cast<StringFieldDisplayAttribute>()
            .First(x => x.FieldName == key).Initial;
    }
}
