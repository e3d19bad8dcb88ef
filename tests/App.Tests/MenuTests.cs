/*
 * Tests program start-up and menu navigation by writing JSON data files into the fresh data
 * folder, running typed commands through Harness, and checking which panels appear in order. Write
 * and Battery store data files, with single quotes turned into double quotes so the JSON can be
 * written inline. Panels lists each shown panel name from the printed output. Results are read
 * back from the shown screens, Harness.Errors and the data and server folders.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace App.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Two stage entries shared by J3 and J4: one referencing the stored White Noise Detection
        /// assessment and one local assessment named Mine.
        /// </summary>
        private const string Stages = "{'Type':'Stimuli.SharedAssessmentStageInfo','AssessmentName':'White Noise Detection'}," +
            "{'Type':'Stimuli.LocalAssessmentStageInfo','AssessmentInfo':{'Type':'Stimuli.AssessmentInfo','Name':'Mine'}}";

        private static void Write(string file, string json)
        {
            // Paths are relative to the data folder that Harness.Fresh set for this test.
            string path = Path.Combine(Harness.Data, file);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Every apostrophe becomes a double quote, so values written this way cannot contain
            // an apostrophe.
            File.WriteAllText(path, json.Replace('\'', '"'));
        }

        /// <summary>
        /// The same name sets both the file name and the Name field, so "battery Ed" finds Ed.json.
        /// </summary>
        private static void Battery(string name, string stages) =>
            Write($"Batteries/{name}.json", $"{{'Type':'Stimuli.BatteryInfo','Name':'{name}','Stages':[{stages}]}}");

        /// <summary>
        /// Names come in print order and stop at the first whitespace, for example
        /// "ViewReportsPanelUI".
        /// </summary>
        private static string[] Panels(string output) =>
            Regex.Matches(output, @"Panel: (\S+)").Select(x => x.Groups[1].Value).ToArray();

        /// <summary>
        /// Each row gives the server.json content and a fragment expected once recalibration is
        /// answered; null means offline, where no dialog follows and Settings shows.
        /// </summary>
        [Theory]
        [InlineData("{'online':true,'acceptedVersion':true}", "Title: Uploading u\n  [text] Status: Remaining Files: 9")]
        [InlineData("{'online':true,'acceptedVersion':false}", "Title: Please Update")]
        [InlineData("{'online':false}", null)]
        public void J1_StartRecalibratesThenChecksVersion(string server, string shown)
        {
            Harness.Fresh(server.Replace('\'', '"'));
            // This setting makes the program open on the recalibration prompt.
            Write("Settings.json", "{'RecalibrationNeeded':true}");
            // User u pushes logs for organization o and study s, and ten empty log files give the
            // upload something to move.
            Write("Users/u.json", "{'PushLogs':true,'Organization':'o','Study':'s'}");
            for (int i = 0; i < 10; i++)
            {
                Write($"Logs/u/{i}.txt", "");
            }

            // The screens are the recalibration prompt, the screen after answering Yes, and the
            // screen one second later.
            string[] shows = Harness.Run("show", "click Yes", "show", "wait 1", "show").Split("Panel: ");

            Assert.StartsWith("SettingsInnerPanel", shows[1]);
            Assert.Contains("Title: Recalibration", shows[1]);
            Assert.DoesNotContain("StatusPanel", shows[1]);
            // A dialog follows Yes exactly when the server is online.
            Assert.Equal(shown == null, !shows[2].Contains("Dialog"));
            Assert.Contains(shown ?? "Settings", shows[2]);
            Assert.DoesNotContain("StatusPanel", shows[3]);
            string uploads = Path.Combine(Harness.Server, "uploads/o/s/u");
            // Only in the accepted online case do all 10 logs move to uploads/o/s/u and leave the
            // data folder; otherwise all 10 stay where they were.
            Assert.Equal(shown?.Contains("Uploading") == true ? 10 : 0, Directory.Exists(uploads) ? Directory.GetFiles(uploads).Length : 0);
            Assert.Equal(shown?.Contains("Uploading") == true ? 0 : 10, Directory.GetFiles(Path.Combine(Harness.Data, "Logs/u")).Length);
            // A new start on the same folders no longer asks, so answering Yes cleared the stored
            // request.
            Assert.DoesNotContain("Recalibration", Harness.Run("show"));
        }

        [Fact]
        public void J2_NavigationMovesBetweenPanels()
        {
            Harness.Fresh();
            // Three backs from ViewReports first reach Manage, then the user ID menu, and the
            // third back stays there, giving four panels for four shows.
            string output = Harness.Run("window Title", "push Manage", "push ViewReports", "show", "back", "show",
                "back", "show", "back", "show", "window 99");
            Assert.Equal(new[] { "ViewReportsPanelUI", "ManagePanelUI", "RALNOFENScienceUserIDMenu", "RALNOFENScienceUserIDMenu" }, Panels(output));
            // The unsupported window number is logged as an error, which the Harness log hook
            // collects.
            Assert.Contains("Unsupported WindowState: 99", Harness.Errors);
        }

        [Fact]
        public void J3_PushBatteryToEditorFillsEditor()
        {
            Harness.Fresh();
            Battery("Ed", Stages);
            // Opening a battery without a file gives an empty editor, and none of Ed's stages
            // carry over.
            string[] shows = Harness.Run("battery Ed", "show", "battery Nope", "show").Split("Panel: ");
            Assert.Contains("BatteryNameInput = \"Ed\"", shows[1]);
            Assert.Contains("StageButton \"Local Assessment: Mine\"", shows[1]);
            Assert.Contains("BatteryNameInput = \"\"", shows[2]);
            Assert.DoesNotContain("] StageButton", shows[2]);
        }

        [Fact]
        public void J4_AssessmentsOpenInEditor()
        {
            Harness.Fresh();
            Battery("Ed", Stages);
            // The server's assessment is copied into local storage, so the shared stage opens
            // without a download.
            Write("Assessments/White Noise Detection.json", File.ReadAllText(Harness.Server + "/Assessments/White Noise Detection.json"));
            // The back command returns from the assessment editor to the battery editor, where the
            // local stage can be selected next.
            string[] shows = Harness.Run("battery Ed", "click Shared Assessment: White Noise Detection", "click EditButton", "show",
                "back", "click Local Assessment: Mine", "click EditButton", "show").Split("Panel: ");
            // Both assessment kinds open in the same editor layout, differing only in the title
            // and in the name shown in Field0.
            Assert.Contains("Title: Shared Assessment\n  [text] Label0: Name\n  [input] Field0 = \"White Noise Detection\"", shows[1]);
            Assert.Contains("Title: Local Assessment\n  [text] Label0: Name\n  [input] Field0 = \"Mine\"", shows[2]);
        }

        [Fact]
        public void J5_EveryStageKindRunsToItsEnd()
        {
            Harness.Fresh();
            // Sub has one report stage and runs as the last stage of All.
            Battery("Sub", "{'Type':'Stimuli.ReportStageInfo','Title':'R'}");
            Battery("All", "{'Type':'Stimuli.InstructionsStageInfo','Title':'Hi'}," +
                "{'Type':'Stimuli.SurveyStageInfo','Questions':[{'Type':'Stimuli.SurveyQuestion','QuestionText':'Q','VariableName':'sv'}]}," +
                "{'Type':'Stimuli.InputStageInfo','Values':[{'Type':'Stimuli.InputValue','VariableName':'age'}]}," +
                "{'Type':'Stimuli.MatrixReasoningStageInfo','Items':[{'Type':'Stimuli.MatrixReasoningItem','ChoiceCount':2}]}," +
                "{'Type':'Stimuli.DogsAndMonkeysStageInfo','Trials':1,'MonkeyTrials':0}," +
                "{'Type':'Stimuli.CorsiBlocksStageInfo','StartSpan':1,'MaxSpan':1,'FailuresToStop':1}," +
                "{'Type':'Stimuli.Pod.PodInitializationStageInfo'},{'Type':'Stimuli.ConfigurationStageInfo'," +
                "'Configuration':{'Type':'DrawingTaskEngine+ConfigurationOptions','InstructionsTitleText':'Look'}}," +
                "{'Type':'ACT.Drawing.DrawingInstructionsStageInfo'}," +
                "{'Type':'ACT.TrailMaking.TrailMakingInstructionsStageInfo'}," +
                "{'Type':'ACT.WordList.WordListLearningStageInfo','Words':'cat','TimePerWord':1}," +
                "{'Type':'ACT.Question.QuestionSingleStageInfo','Answers':[{'Type':'ACT.Question.MultiAnswerStageElement','AnswerTitle':'a','AnswerText':'A'}]}," +
                "{'Type':'Stimuli.BreakStageInfo','Duration':1,'AutomaticallyEnd':true}," +
                "{'Type':'Stimuli.SharedAssessmentStageInfo','AssessmentName':'Missing'}," +
                "{'Type':'Stimuli.SubBatteryStageInfo','BatteryName':'Sub'}");

            // Each group of commands answers the stage currently shown, and each wait lets timed
            // stages end on their own.
            string output = Harness.Run("battery All", "click RunButton", "show", "click Continue", "show", "click Yes", "show",
                "type Field1 33", "click Continue", "show", "click Choice1", "show", "wait 6", "show", "click Block1", "show",
                "click Continue", "wait 1", "show", "click Continue", "wait 1", "show", "click Continue", "show",
                "wait 1.5", "show", "click A", "click Continue", "show", "wait 1.5", "show", "click Skip", "show",
                "click Continue", "show");

            Assert.Equal(new[] { "InstructionsPanelUI", "SurveyPanelUI", "InputPanelUI", "MatrixReasoningEngine", "DogsAndMonkeysEngine",
                "NeoCorsiBlocksEngine", "PodInitializationPanelUI", "DrawingTaskEngine", "TrailMakingTaskEngine", "WordListTaskEngine",
                "QuestionTaskEngine", "BreakPanelUI", "BreakPanelUI", "ReportPanelUI", "BatteryCustomizationUI" }, Panels(output));
            // A shared stage naming an assessment that is not stored is shown as a break with this
            // text instead of stopping the battery.
            Assert.Contains("BreakText: Assessment not found: Shared Assessment: Missing", output);
            // The sub-battery's report lists the survey answer, the typed age and the matrix score
            // from the enclosing run.
            Assert.Contains("ReportText: sv: Yes\n      age: 33\n      MatrixReasoningScore: 1", output);
            Assert.Contains("Answer: a", output);
            // The configuration stage's InstructionsTitleText appears as the drawing task's title.
            Assert.Contains("Title: Look", output);
        }
    }
}
