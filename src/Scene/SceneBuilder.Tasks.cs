/*
 * Builds the trial task engines through one shared recipe, BuildTrialTask. Per engine it varies
 * only the panel name, whether a typed response is added, and the list of response labels. Each
 * engine gets its own clip player on its panel instead of the canvas-wide one.
 */
using System.Linq;
using UnityEngine;
using RALNOFEN.Audio;

namespace Scene
{
    public static partial class SceneBuilder
    {
        public static QAAQTaskEngine BuildQAAQTaskEngine(Transform canvas) =>
            BuildTrialTask<QAAQTaskEngine>(canvas, "QAAQTaskPanel", false, "Interval2", "Interval3");

        public static SpatialReleaseEngine BuildSpatialReleaseEngine(Transform canvas) =>
            BuildTrialTask<SpatialReleaseEngine>(canvas, "SpatialReleasePanel", false, SpatialReleaseEngine.CallSigns);

        /// <summary>
        /// Reuses SpatialReleaseEngine.CallSigns, so the pipes engine gets the same response
        /// buttons as the spatial release engine.
        /// </summary>
        public static PipesTaskEngine BuildPipesTaskEngine(Transform canvas) =>
            BuildTrialTask<PipesTaskEngine>(canvas, "PipesTaskPanel", false, SpatialReleaseEngine.CallSigns);

        public static SwipeTaskEngine BuildSwipeTaskEngine(Transform canvas) =>
            BuildTrialTask<SwipeTaskEngine>(canvas, "SwipeTaskPanel", false, "Up", "Down", "Left", "Right");

        public static DichoticSentencesTaskEngine BuildDichoticSentencesTaskEngine(Transform canvas) =>
            BuildTrialTask<DichoticSentencesTaskEngine>(canvas, "DichoticSentencesPanel", false,
                Numbered("Sentence", DichoticSentencesTaskEngine.SentenceCount));

        public static DigitSequenceEngine BuildDigitSequenceEngine(Transform canvas) =>
            BuildTrialTask<DigitSequenceEngine>(canvas, "DigitSequencePanel", true);

        public static DialTaskEngine BuildDialTaskEngine(Transform canvas) =>
            BuildTrialTask<DialTaskEngine>(canvas, "DialTaskPanel", true);

        public static YesNoTaskEngine BuildYesNoTaskEngine(Transform canvas) =>
            BuildTrialTask<YesNoTaskEngine>(canvas, "YesNoTaskPanel", false, "Yes", "No");

        public static CustomSelectionTaskEngine BuildCustomSelectionTaskEngine(Transform canvas) =>
            BuildTrialTask<CustomSelectionTaskEngine>(canvas, "CustomSelectionPanel", false, Numbered("Option", 8));

        /// <summary>
        /// For example, Numbered("Option", 8) gives Option1 to Option8, and a count of 0 gives an
        /// empty array.
        /// </summary>
        private static string[] Numbered(string prefix, int count) =>
            Enumerable.Range(1, count).Select(x => prefix + x).ToArray();

        /// <summary>
        /// Each response becomes a button named after it plus "Button" and labelled with it, in the
        /// given order: "Yes", "No" yields YesButton and NoButton as responseButtons[0] and [1].
        /// With no responses, as for the digit and dial engines, responseButtons is an empty array.
        /// </summary>
        private static T BuildTrialTask<T>(Transform canvas, string name, bool typed, params string[] responses)
            where T : TrialTaskEngine
        {
            T engine = CreatePanel<T>(canvas, out Transform root, name);
            engine.SetField("clipPlayer", root.gameObject.AddComponent<RALNOFENClipPlayer>())
                .SetField("instructionsText", CreateText("InstructionsText", root))
                .SetField("feedbackText", CreateText("FeedbackText", root))
                .SetField("parameterDisplay", CreateText("ParameterDisplay", root))
                .SetField("responseButtons", responses.Select(x => CreateButton(x + "Button", root, x)).ToArray());

            // The typed input field and Submit button come after the response buttons. Next and
            // Quit are created last for every engine, so they end up after everything else in
            // sibling order.
            if (typed)
            {
                engine.SetField("responseField", CreateInputField("ResponseField", root))
                    .SetField("submitButton", CreateButton("SubmitButton", root, "Submit"));
            }

            return engine.SetField("nextButton", CreateButton("NextButton", root, "Next"))
                .SetField("quitButton", CreateButton("QuitButton", root, "Quit"));
        }
    }
}
