/*
 * Runs a survey stage one question at a time. Each question's answers label the answer buttons,
 * and a press records the answer and moves on. After the last question the stage finishes with
 * every answer logged under "Answers".
 */
using LightJson;
using RALNOFEN.Scripting;
using Stimuli;
using UnityEngine;
using UnityEngine.UI;

public class SurveyPanelUI : StageEnginePanel
{
    [SerializeField] private Text titleText;
    [SerializeField] private Text questionText;
    [SerializeField] private Button[] answerButtons;

    private SurveyStageInfo survey;
    private int questionIndex;
    private JsonArray answers;

    protected override void Awake()
    {
        base.Awake();
        ListenAll(answerButtons, AnswerPressed);
    }

    public void StartSurvey(SurveyStageInfo surveyStageInfo, GlobalRuntimeContext scriptContext)
    {
        BeginStage(surveyStageInfo, scriptContext);
        survey = surveyStageInfo;
        titleText.text = survey.Title;
        questionIndex = 0;
        answers = new JsonArray();
        ShowQuestion();
    }

    private void ShowQuestion()
    {
        // A survey with no questions finishes as soon as it starts.
        if (questionIndex >= survey.Questions.Count)
        {
            FinishStage(new JsonObject { ["Answers"] = answers });
            return;
        }

        questionText.text = survey.Questions[questionIndex].QuestionText;
        ShowButtons(answerButtons, survey.Questions[questionIndex].GetAnswers());
    }

    private void AnswerPressed(int answerIndex)
    {
        // Presses after the stage has finished are ignored, even though the last question's
        // buttons stay visible.
        if (!Running)
        {
            return;
        }

        SurveyQuestion question = survey.Questions[questionIndex];
        // ShowButtons hides buttons past the answer count, so a press always indexes a shown
        // answer. Pressing the second of Yes and No records AnswerIndex 1 and AnswerText No.
        string answer = question.GetAnswers()[answerIndex];
        answers.Add(new JsonObject
        {
            ["QuestionIndex"] = questionIndex,
            ["QuestionText"] = question.QuestionText,
            ["AnswerIndex"] = answerIndex,
            ["AnswerText"] = answer
        });
        // The script variable gets the answer text, not its index.
        SetOutput(question.VariableName, answer);

        questionIndex++;
        ShowQuestion();
    }
}
