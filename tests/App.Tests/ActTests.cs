/*
 * Runs ACT drawing, questionnaire and trail-making stages end to end. Each test calls
 * Harness.Fresh, builds a battery from concatenated JSON stage objects, and passes it to
 * TaskTests.RunBattery with a script of show, click, drag and wait commands. The assertions split
 * the printed output on "Panel:" to inspect single panels, and use TaskTests.Last for the final
 * one. The written logs are read through Kinds, Files and Log.
 */
using System.Linq;
using LightJson;
using Xunit;

namespace App.Tests
{
    public class ActTests
    {
        /// <summary>
        /// Emits one stage object plus a trailing comma so that stages concatenate; fields must
        /// start with its own comma, and the battery's last stage has its comma trimmed. For
        /// example, Stage("Drawing.DrawingCopy", ",\"TimeLimit\":1") gives
        /// {"Type":"ACT.Drawing.DrawingCopyStageInfo","TimeLimit":1},.
        /// </summary>
        private static string Stage(string type, string fields = "") => $"{{\"Type\":\"ACT.{type}StageInfo\"{fields}}},";

        /// <summary>
        /// Kind sets both the element type and the key prefix: Element("Answer", "a", "Ay") gives a
        /// MultiAnswerStageElement with AnswerTitle a and AnswerText Ay. Outside grids the scripts
        /// click the text, while the logs hold the title.
        /// </summary>
        private static string Element(string kind, string id, string text) =>
            $"{{\"Type\":\"ACT.Question.Multi{kind}StageElement\",\"{kind}Title\":\"{id}\",\"{kind}Text\":\"{text}\"}},";

        /// <summary>
        /// Only the comma after b is trimmed, so callers add "," before further elements or close
        /// the list with "]".
        /// </summary>
        private static readonly string answers = Element("Answer", "a", "Ay") + Element("Answer", "b", "Bee").TrimEnd(',');

        /// <summary>
        /// Questions q1 and q2 share answers a and b; GridInstructions "Grid!" is what a grid panel
        /// shows as QuestionText in J16.
        /// </summary>
        private static string Multi(bool grid) => Stage("Question.QuestionMulti",
            $",\"GridLayout\":{(grid ? "true" : "false")},\"GridInstructions\":\"Grid!\",\"QuestionsAndAnswers\":[" +
            Element("Question", "q1", "First?") + Element("Question", "q2", "Second?") + answers + "]");

        private static readonly string[] trail = { "drag 205,1138 206,1138 486,994 108,389", "wait 2", "show", "drag 281,619 282,619",
            "drag 486,994 487,994 281,619 108,389 302,389 346,144 670,346 940,619", "wait 1", "click Continue", "wait 1" };

        [Fact]
        public void J14_DrawingStagesWritePicturesAndLogs()
        {
            Harness.Fresh();
            // The stages are instructions, a freehand stage allowing several submits, a copy stage
            // naming an example image that does not exist, and a copy stage with a one-second
            // limit that the closing wait 2 outlasts.
            string output = TaskTests.RunBattery(Stage("Drawing.DrawingInstructions", ",\"Instructions\":\"Draw it\"") +
                Stage("Drawing.DrawingFreehand", ",\"SubmitMultiple\":true") + Stage("Drawing.DrawingCopy", ",\"ExampleDrawing\":\"Nope\"") +
                Stage("Drawing.DrawingCopy", ",\"TimeLimit\":1").TrimEnd(','),
                "show", "click Continue", "drag 10,10 50,50", "click Submit", "drag 10,10 80,50", "click Submit", "click Erase", "show",
                "click Draw", "drag 10,10 50,50", "click Clear", "show", "click Confirm", "click Continue", "show", "click Continue",
                "show", "drag 5,5 9,9", "wait 2");
            // shown[0] is the text before the first marker; the asserts read shown[1] to shown[5]
            // as the panels after the five show commands.
            string[] shown = output.Split("Panel:");
            Assert.Contains("Instructions: Draw it", shown[1]);
            Assert.Equal(2, shown[2].Split("PreviewImage").Length - 1);
            Assert.Contains("EraserButton \"Erase\"\n  [image] Icon rgb(0,0.75,0)", shown[2]);
            Assert.Contains("Title: Confirm Clear", shown[3]);
            Assert.Contains("ShortInstructions: ERROR: Image for Nope not found!", shown[4]);
            Assert.Contains("ExampleImage 256x256", shown[5]);
            Assert.StartsWith("Panel: BatteryCustomizationUI", TaskTests.Last(output));
            Assert.Equal("ClearedDrawing1 DrawingEvents3 DrawingInstructions1 DrawingTask3 SubmittedDrawing3", TaskTests.Kinds());
            // Distances are rounded drag lengths. From 10,10 to 50,50 is sqrt(40²+40²) ≈ 56.57 →
            // 57, and from 10,10 to 80,50 is sqrt(6500) ≈ 80.62 → 81. The Clear entry repeats the
            // first drag, so the first DrawingTask file must list all three.
            Assert.Equal("Submit57 Submit81 Clear57", string.Join(" ", JsonValue.Parse(TaskTests.Log(TaskTests.Files().First(x => x.StartsWith("DrawingTask"))))["Images"]
                .AsJsonArray.Select(x => x["Type"].AsString + System.Math.Round(x["Stats"]["Distance"].AsNumber))));
        }

        [Fact]
        public void J16_QuestionAnswersLoggedAndInContext()
        {
            Harness.Fresh();
            // Sea, Ay and Bee are clicked by text and logged as titles c, a and b; the report
            // stage shows the single question's answer as "Answer: c".
            string output = TaskTests.RunBattery(Stage("Question.QuestionSingle", ",\"QuestionText\":\"Q?\",\"Answers\":[" + answers + "," + Element("Answer", "c", "Sea").TrimEnd(',') + "]") +
                Multi(false) + Stage("Question.QuestionMulti") + "{\"Type\":\"Stimuli.ReportStageInfo\"}," + Multi(true) +
                Stage("Question.QuestionSingle", ",\"Answers\":[" + answers + "]").TrimEnd(','),
                "show", "click Sea", "click Continue", "wait 1", "click Ay", "click Continue", "wait 1", "show", "click Bee", "click Continue",
                "wait 1", "show", "click Continue", "wait 1", "show", "click a", "click b#2", "click Continue", "wait 1", "click Quit", "click Yes", "wait 1");
            string[] shown = output.Split("Panel:");
            Assert.Contains("QuestionText: Q?", shown[1]);
            Assert.Contains("QuestionText: Second?", shown[2]);
            Assert.Contains("ReportText: Answer: c", shown[3]);
            Assert.Contains("QuestionText: Grid!", shown[4]);
            Assert.StartsWith("Panel: BatteryCustomizationUI", TaskTests.Last(output));
            string[] logs = TaskTests.Files().Where(x => x.StartsWith("Questionnaire")).ToArray();
            Assert.Equal(5, logs.Length);
            // Titles from the five logs are joined in Files() order; the leading c, a, b match the
            // clicks on Sea, Ay and Bee.
            Assert.Equal("cababa", string.Concat(logs.SelectMany(x => JsonValue.Parse(TaskTests.Log(x))["Answers"]
                .AsJsonArray.Select(a => a["AnswerTitle"].AsString))));
        }

        [Fact]
        public void GridShowsOnlyItsOwnQuestionsAndAnswers()
        {
            Harness.Fresh();
            // The first grid adds q3 and answer c (Sea). After it is answered, the panel shown
            // belongs to the second grid, which must contain neither.
            string output = TaskTests.RunBattery(Stage("Question.QuestionMulti", ",\"GridLayout\":true,\"QuestionsAndAnswers\":[" + Element("Question", "q1", "First?") +
                Element("Question", "q3", "Third?") + answers + "," + Element("Answer", "c", "Sea").TrimEnd(',') + "]") + Multi(true).TrimEnd(','),
                "click a", "click a#2", "click Continue", "wait 1", "show");
            string[] shown = output.Split("Panel:");
            Assert.Contains("QuestionText: Grid!", shown[1]);
            Assert.DoesNotContain("Third?", shown[1]);
            Assert.DoesNotContain("Sea", shown[1]);
        }

        [Fact]
        public void J17_TrailMakingStagesRun()
        {
            Harness.Fresh();
            // The stages are instructions, a three-node demonstration, a Sample A task with a
            // one-second soft continue and all demonstrations at the start, then a report exposing
            // TrailMakingErrors.
            string output = TaskTests.RunBattery(Stage("TrailMaking.TrailMakingInstructions", ",\"Instructions\":\"Connect\"") +
                Stage("TrailMaking.TrailMakingDemonstration", ",\"DemoNodeCount\":3") + Stage("TrailMaking.TrailMakingTask",
                ",\"GridType\":\"Sample A\",\"SoftContinueTime\":1,\"DemonstrateCount\":100,\"DemonstrateAllAtStart\":true") +
                "{\"Type\":\"Stimuli.ReportStageInfo\"}", new[] { "wait 1", "show", "click Continue", "wait 5", "show", "click Continue", "wait 1" }.Concat(trail).ToArray());
            string[] shown = output.Split("Panel:");
            Assert.Contains("Instructions: Connect", shown[1]);
            Assert.Contains("Title: Sample A", shown[2]);
            Assert.Contains("ContinueButton", shown[2]);
            // (.|\n)* lets the match span lines, since . stops at a newline; Restart must appear
            // before ContinueButton on the third panel.
            Assert.Matches("Arrow\\(Clone\\) \"Restart\"(.|\n)*ContinueButton", shown[3]);
            Assert.Contains("ReportText: TrailMakingErrors: False", TaskTests.Last(output));
            Assert.Equal("Screenshot1 TrailMakingDemonstration1 TrailMakingEvents1 TrailMakingInstructions1 TrailMakingTask1", TaskTests.Kinds());
            JsonValue summary = JsonValue.Parse(TaskTests.Log("TrailMakingTask"))["Summary"];
            Assert.Equal((8, 1, 1, true), (summary["Correct"].AsInteger, summary["Errors"].AsInteger, summary["Helps"].AsInteger, summary["Completed"].AsBoolean));
        }

        [Theory]
        [InlineData("\"ErrorLimit\":1", "True")]
        [InlineData("\"TimeLimit\":2", "False")]
        public void TrailMakingStopsOnErrorsOrTime(string limit, string variable)
        {
            Harness.Fresh();
            // Both cases make the same first trail drag and then wait 3 seconds, past the 2-second
            // limit, so only the reported TrailMakingErrors value separates the error stop (True)
            // from the time stop (False).
            string output = TaskTests.RunBattery(Stage("TrailMaking.TrailMakingTask", ",\"GridType\":\"Sample A\",\"TrailMakingErrorBehavior\":{\"Type\":" +
                "\"ACT.TrailMaking.TrailMakingErrorBehaviorStop\"," + limit + "}") + "{\"Type\":\"Stimuli.ReportStageInfo\"}",
                "wait 1", trail[0], "wait 3", "show", "click Continue", "wait 1");
            Assert.Contains("ContinueButton", output.Split("Panel:")[1]);
            Assert.Contains("ReportText: TrailMakingErrors: " + variable, TaskTests.Last(output));
        }

        [Theory]
        [InlineData("Part A")]
        [InlineData("Part B")]
        public void TrailMakingGridFillsImage(string grid)
        {
            Harness.Fresh();
            // Keeps the output lines naming Circle(Clone) and parses their last token, x,y, into
            // two floats per circle.
            float[][] at = TaskTests.RunBattery(Stage("TrailMaking.TrailMakingTask", $",\"GridType\":\"{grid}\"").TrimEnd(','), "wait 1")
                .Split('\n').Where(x => x.Contains("Circle(Clone)")).Select(x => x.Split(' ').Last().Split(',').Select(float.Parse).ToArray()).ToArray();
            Assert.InRange(at.Min(x => x[0]), 10, 100);
            // Min plus max x near 1080, the stub's Screen.width, puts the circles symmetrically
            // about x 540; a leftmost circle at 40 needs a rightmost one between 1039 and 1041.
            Assert.InRange(at.Min(x => x[0]) + at.Max(x => x[0]), 1079, 1081);
            Assert.InRange(at.Min(x => x[1]) + at.Max(x => x[1]), 1439, 1441);
        }

        [Theory]
        [InlineData("Drawing.DrawingInstructions", "Accept")]
        [InlineData("Question.QuestionSingle", "Yes")]
        [InlineData("TrailMaking.TrailMakingInstructions", "OK")]
        public void QuitConfirmedAbortsBattery(string stage, string confirm)
        {
            Harness.Fresh();
            // Only the question stage gets an answers list; the quit confirmation button is
            // labelled per stage type, as the inline data gives.
            string output = TaskTests.RunBattery(Stage(stage, stage.Contains("Question") ? ",\"Answers\":[" + answers + "]" : "") +
                "{\"Type\":\"Stimuli.ReportStageInfo\"}", "wait 1", "click Quit", "show", "click " + confirm, "wait 1");
            Assert.Contains("Title: Confirm Quit", output);
            Assert.StartsWith("Panel: BatteryCustomizationUI", TaskTests.Last(output));
        }
    }
}
