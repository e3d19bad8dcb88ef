/*
 * Presents the stage's matrix items one by one as numbered choice buttons. Each choice is scored
 * against the item's correct answer, and the next item follows at once, with no time limit. After
 * the last item the score is set as the output and the stage finishes with every response logged.
 */
using System.Linq;
using LightJson;
using RALNOFEN.Scripting;
using RALNOFEN.Utility;
using Stimuli;
using UnityEngine;
using UnityEngine.UI;

namespace Cognitive.MatrixReasoning
{
    public class MatrixReasoningEngine : StageEnginePanel
    {
        [SerializeField] private Text itemText;
        [SerializeField] private Button[] choiceButtons;

        private MatrixReasoningStageInfo stage;
        private int itemIndex;
        private int score;
        /// <summary>
        /// Set when an item is shown; each response time is measured from it.
        /// </summary>
        private double itemStartTime;
        private JsonArray responses;

        protected override void Awake()
        {
            base.Awake();
            ListenAll(choiceButtons, ChoicePressed);
        }

        public void PrepareMRAssessment(MatrixReasoningStageInfo matrixReasoningStageInfo, GlobalRuntimeContext scriptContext)
        {
            BeginStage(matrixReasoningStageInfo, scriptContext);
            stage = matrixReasoningStageInfo;
            itemIndex = 0;
            score = 0;
            responses = new JsonArray();
            ShowItem();
        }

        private void ShowItem()
        {
            // An empty item list finishes the stage at once with a score of 0.
            if (itemIndex >= stage.Items.Count)
            {
                SetOutput(stage.OutputVariable, score);
                FinishStage(new JsonObject { ["Score"] = score, ["Responses"] = responses });
                return;
            }

            itemText.text = $"Item {itemIndex + 1} of {stage.Items.Count}";
            // Labels run from 1 to ChoiceCount, one label for each of the item's choices.
            ShowButtons(choiceButtons, Enumerable.Range(1, stage.Items[itemIndex].ChoiceCount).Select(x => x.ToString()).ToArray());
            itemStartTime = Epoch.Time;
        }

        private void ChoicePressed(int choiceIndex)
        {
            if (!Running)
            {
                return;
            }

            // Button indices start at 0, while CorrectChoice is 1-based; the second button is
            // choice 2.
            bool correct = choiceIndex + 1 == stage.Items[itemIndex].CorrectChoice;
            if (correct)
            {
                score++;
            }

            responses.Add(new JsonObject
            {
                ["Item"] = itemIndex + 1,
                ["Choice"] = choiceIndex + 1,
                ["Correct"] = correct,
                ["ResponseTime"] = Epoch.Time - itemStartTime
            });

            itemIndex++;
            ShowItem();
        }
    }
}
