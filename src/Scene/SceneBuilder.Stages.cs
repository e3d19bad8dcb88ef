/*
 * Builds the panels that derive from StageEnginePanel. CreateStagePanel makes each one inactive
 * through CreatePanel and always adds a Quit button first. The individual builders then add texts,
 * input fields and numbered button rows made by CreateButtons.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Cognitive.CorsiBlocks;
using Cognitive.DogsAndMonkeys;
using Cognitive.MatrixReasoning;
using Pod;

namespace Scene
{
    public static partial class SceneBuilder
    {
        /// <summary>
        /// The survey panel gets eight answer buttons, Answer1 to Answer8, labelled "1" to "8";
        /// answerButtons[0] is Answer1.
        /// </summary>
        public static SurveyPanelUI BuildSurveyPanelUI(Transform canvas) =>
            CreateStagePanel<SurveyPanelUI>(canvas, out Transform root)
                .SetField("titleText", CreateText("TitleText", root))
                .SetField("questionText", CreateText("QuestionText", root))
                .SetField("answerButtons", CreateButtons("Answer", 8, root));

        public static InputPanelUI BuildInputPanelUI(Transform canvas)
        {
            InputPanelUI panel = CreateStagePanel<InputPanelUI>(canvas, out Transform root);
            panel.SetField("titleText", CreateText("TitleText", root));
            Text[] labels = new Text[8];
            InputField[] fields = new InputField[8];
            // Labels and fields are created in alternation, so the sibling order is Label1,
            // Field1, Label2 and so on. Index i holds number i + 1, so labels[0] is Label1.
            for (int i = 0; i < 8; i++)
            {
                labels[i] = CreateText($"Label{i + 1}", root);
                fields[i] = CreateInputField($"Field{i + 1}", root);
            }

            return panel.SetField("labelTexts", labels)
                .SetField("inputFields", fields)
                .SetField("continueButton", CreateButton("ContinueButton", root, "Continue"));
        }

        public static ReportPanelUI BuildReportPanelUI(Transform canvas) =>
            CreateStagePanel<ReportPanelUI>(canvas, out Transform root)
                .SetField("titleText", CreateText("TitleText", root))
                .SetField("reportText", CreateText("ReportText", root))
                .SetField("continueButton", CreateButton("ContinueButton", root, "Continue"));

        /// <summary>
        /// The keys match PodInitializationPanelUI's serialized fields. Its Awake adds click
        /// listeners to retryButton and continueButton, which works because the panel stays
        /// inactive, with Awake deferred, until these are set.
        /// </summary>
        public static PodInitializationPanelUI BuildPodInitializationPanelUI(Transform canvas) =>
            CreateStagePanel<PodInitializationPanelUI>(canvas, out Transform root)
                .SetField("statusText", CreateText("StatusText", root))
                .SetField("retryButton", CreateButton("RetryButton", root, "Retry"))
                .SetField("continueButton", CreateButton("ContinueButton", root, "Continue"));

        public static MatrixReasoningEngine BuildMatrixReasoningEngine(Transform canvas)
        {
            MatrixReasoningEngine panel = CreateStagePanel<MatrixReasoningEngine>(canvas, out Transform root);
            panel.SetField("itemText", CreateText("ItemText", root));
            Create<RawImage>("ItemImage", root).texture = new Texture2D(256, 256);
            return panel.SetField("choiceButtons", CreateButtons("Choice", 8, root));
        }

        public static DogsAndMonkeysEngine BuildDogsAndMonkeysEngine(Transform canvas) =>
            CreateStagePanel<DogsAndMonkeysEngine>(canvas, out Transform root)
                .SetField("instructionsText", CreateText("InstructionsText", root))
                .SetField("stimulusText", CreateText("StimulusText", root))
                .SetField("tapButton", CreateButton("TapButton", root, "Tap"));

        /// <summary>
        /// The block row has nine buttons, Block1 to Block9, at indices 0 to 8.
        /// </summary>
        public static NeoCorsiBlocksEngine BuildNeoCorsiBlocksEngine(Transform canvas) =>
            CreateStagePanel<NeoCorsiBlocksEngine>(canvas, out Transform root)
                .SetField("statusText", CreateText("StatusText", root))
                .SetField("blockButtons", CreateButtons("Block", 9, root));

        public static WordListTaskEngine BuildWordListTaskEngine(Transform canvas) =>
            CreateStagePanel<WordListTaskEngine>(canvas, out Transform root)
                .SetField("titleText", CreateText("TitleText", root))
                .SetField("wordText", CreateText("WordText", root))
                .SetField("timerText", CreateText("TimerText", root))
                .SetField("recallField", CreateInputField("RecallField", root))
                .SetField("nextWordButton", CreateButton("NextWordButton", root))
                .SetField("yesButton", CreateButton("YesButton", root))
                .SetField("noButton", CreateButton("NoButton", root))
                .SetField("continueButton", CreateButton("ContinueButton", root));

        /// <summary>
        /// Every stage panel gets its Quit button here. It is created before the caller adds other
        /// children, so it comes first in sibling order. The StageEnginePanel constraint limits
        /// this helper to those panels.
        /// </summary>
        private static T CreateStagePanel<T>(Transform canvas, out Transform root) where T : StageEnginePanel =>
            CreatePanel<T>(canvas, out root).SetField("quitButton", CreateButton("QuitButton", root, "Quit"));

        /// <summary>
        /// Numbers run from 1 to count. For example, CreateButtons("Choice", 8, root) gives Choice1
        /// to Choice8 labelled "1" to "8", and a count of 0 gives an empty array.
        /// </summary>
        private static Button[] CreateButtons(string prefix, int count, Transform parent) =>
            Enumerable.Range(1, count).Select(x => CreateButton(prefix + x, parent, x.ToString())).ToArray();
    }
}
