using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Cognitive.CorsiBlocks;
using Cognitive.DogsAndMonkeys;
using Cognitive.MatrixReasoning;
using Pod;

namespace Scene
{
    // The stage panels; each has a "QuitButton", and numbered buttons are named "Answer1", "Choice1", "Block1", ...
    public static partial class SceneBuilder
    {
        #region Stage Panels

        public static SurveyPanelUI BuildSurveyPanelUI(Transform canvas)
        {
            SurveyPanelUI panel = CreateStagePanel<SurveyPanelUI>(canvas, out Transform root);
            return panel.SetField("titleText", CreateText("TitleText", root))
                .SetField("questionText", CreateText("QuestionText", root))
                .SetField("answerButtons", CreateButtons("Answer", 8, root));
        }

        // "Label1"/"Field1" .. "Label8"/"Field8"
        public static InputPanelUI BuildInputPanelUI(Transform canvas)
        {
            InputPanelUI panel = CreateStagePanel<InputPanelUI>(canvas, out Transform root);
            panel.SetField("titleText", CreateText("TitleText", root));
            Text[] labels = new Text[8];
            InputField[] fields = new InputField[8];
            for (int i = 0; i < 8; i++)
            {
                labels[i] = CreateText($"Label{i + 1}", root);
                fields[i] = CreateInputField($"Field{i + 1}", root);
            }

            return panel.SetField("labelTexts", labels)
                .SetField("inputFields", fields)
                .SetField("continueButton", CreateButton("ContinueButton", root, "Continue"));
        }

        public static ReportPanelUI BuildReportPanelUI(Transform canvas)
        {
            ReportPanelUI panel = CreateStagePanel<ReportPanelUI>(canvas, out Transform root);
            return panel.SetField("titleText", CreateText("TitleText", root))
                .SetField("reportText", CreateText("ReportText", root))
                .SetField("continueButton", CreateButton("ContinueButton", root, "Continue"));
        }

        public static PodInitializationPanelUI BuildPodInitializationPanelUI(Transform canvas)
        {
            PodInitializationPanelUI panel = CreateStagePanel<PodInitializationPanelUI>(canvas, out Transform root);
            return panel.SetField("statusText", CreateText("StatusText", root))
                .SetField("retryButton", CreateButton("RetryButton", root, "Retry"))
                .SetField("continueButton", CreateButton("ContinueButton", root, "Continue"));
        }

        // The item picture "ItemImage" is a blank placeholder.
        public static MatrixReasoningEngine BuildMatrixReasoningEngine(Transform canvas)
        {
            MatrixReasoningEngine panel = CreateStagePanel<MatrixReasoningEngine>(canvas, out Transform root);
            panel.SetField("itemText", CreateText("ItemText", root));
            Create<RawImage>("ItemImage", root).texture = new Texture2D(256, 256);
            return panel.SetField("choiceButtons", CreateButtons("Choice", 8, root));
        }

        public static DogsAndMonkeysEngine BuildDogsAndMonkeysEngine(Transform canvas)
        {
            DogsAndMonkeysEngine panel = CreateStagePanel<DogsAndMonkeysEngine>(canvas, out Transform root);
            return panel.SetField("instructionsText", CreateText("InstructionsText", root))
                .SetField("stimulusText", CreateText("StimulusText", root))
                .SetField("tapButton", CreateButton("TapButton", root, "Tap"));
        }

        // Lit blocks are yellow, the others grey.
        public static NeoCorsiBlocksEngine BuildNeoCorsiBlocksEngine(Transform canvas)
        {
            NeoCorsiBlocksEngine panel = CreateStagePanel<NeoCorsiBlocksEngine>(canvas, out Transform root);
            return panel.SetField("statusText", CreateText("StatusText", root))
                .SetField("blockButtons", CreateButtons("Block", 9, root));
        }

        public static WordListTaskEngine BuildWordListTaskEngine(Transform canvas)
        {
            WordListTaskEngine panel = CreateStagePanel<WordListTaskEngine>(canvas, out Transform root);
            return panel.SetField("titleText", CreateText("TitleText", root))
                .SetField("wordText", CreateText("WordText", root))
                .SetField("timerText", CreateText("TimerText", root))
                .SetField("recallField", CreateInputField("RecallField", root))
                .SetField("nextWordButton", CreateButton("NextWordButton", root))
                .SetField("yesButton", CreateButton("YesButton", root))
                .SetField("noButton", CreateButton("NoButton", root))
                .SetField("continueButton", CreateButton("ContinueButton", root));
        }

        private static T CreateStagePanel<T>(Transform canvas, out Transform root) where T : StageEnginePanel
        {
            T panel = CreatePanel<T>(canvas);
            root = panel.transform;
            return panel.SetField("quitButton", CreateButton("QuitButton", root, "Quit"));
        }

        private static Button[] CreateButtons(string prefix, int count, Transform parent) =>
            Enumerable.Range(1, count).Select(x => CreateButton(prefix + x, parent, x.ToString())).ToArray();

        #endregion Stage Panels
    }
}
