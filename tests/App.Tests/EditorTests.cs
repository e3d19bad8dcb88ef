/*
 * Tests the battery editor by typing commands into the running program and reading back the
 * screens it prints. Run starts from fresh data and server folders and stores the standard
 * Listening battery, plus its White Noise Detection assessment when asked. It then feeds the
 * semicolon-separated commands and splits the output at "Panel: ", so element 0 is what was
 * printed before the first show and element i is the i-th shown screen. Stages and Buttons reduce
 * a screen to its stage list and a six-digit enable pattern. Stored results are then checked
 * through BatterySerialization and AssessmentSerialization.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Serialization;
using Stimuli;
using Xunit;

namespace App.Tests
{
    public class EditorTests
    {
        /// <summary>
        /// Add opens the editor on battery X and presses AddStageButton. Local continues from there
        /// by naming and creating a local assessment L, which leaves one selected stage "Local
        /// Assessment: L".
        /// </summary>
        private const string Add = "battery X;click AddStageButton;";
        private const string Local = Add + "type AssessmentNameInput L;click NewLocalAssessmentButton;";
        /// <summary>
        /// Opens the stored Listening battery and selects its shared stage, which J13 tests both
        /// with and without the assessment itself downloaded.
        /// </summary>
        private const string Shared = "battery Listening;click Shared Assessment: White Noise Detection;";

        // Screens shown, with the standard battery Listening (and its assessment if asked) stored.
        private static string[] Run(string commands, bool assessment = false)
        {
            // Each call needs new folders, because tests save batteries and assessments and would
            // otherwise see each other's data.
            Harness.Fresh();
            // The success callback does nothing and the error callback is null, so a failed
            // download goes unnoticed here.
            BatterySerialization.DownloadBatteries(new[] { "Listening.json" }, () => { }, null);
            if (assessment)
            {
                AssessmentSerialization.DownloadAssessments(new[] { "White Noise Detection.json" }, () => { }, null);
            }
            // Each command becomes one input line, so "battery X;show;click OK;show" yields
            // screens in s[1] and s[2].
            return Harness.Run(commands.Split(';')).Split("Panel: ");
        }

        /// <summary>
        /// Only lines with "] " right before StageButton count, so other mentions of the name are
        /// skipped; for example the result is "Report: Report|Break: 30 s".
        /// </summary>
        private static string Stages(string screen) =>
            string.Join("|", Regex.Matches(screen, "] StageButton \"([^\"]*)\"").Select(x => x.Groups[1].Value));

        // 1 per enabled stage button.
        private static string Buttons(string screen) =>
            string.Concat(new[] { "MoveUp", "Remove", "MoveDown", "Test", "Edit", "Visualize" }
                .Select(x => Regex.IsMatch(screen, x + "Button \"[\\w ]*\"\n") ? "1" : "0"));

        [Fact]
        public void J7_SelectStageSetsButtons()
        {
            string[] s = Run(Local + "click AddStageButton;click New Configuration;show;click Local Assessment: L;show;click Local Assessment: L;show");
            // The new Configuration stage is last and selected, so 110010 means MoveUp, Remove and
            // Edit are on, while MoveDown, Test and Visualize are off.
            Assert.Equal("110010", Buttons(s[1]));
            Assert.Contains("\"Configuration: ACT: Drawing\" rgb(", s[1]);
            // Selecting the first stage, a local assessment, turns everything on except MoveUp.
            Assert.Equal("011111", Buttons(s[2]));
            Assert.Contains("StageTitle: Local Assessment: L", s[2]);
            Assert.Contains("\"Local Assessment: L\" rgb(", s[2]);
            // A second click on the selected stage deselects it, so no button is enabled, nothing
            // is highlighted with rgb and no StageTitle is shown.
            Assert.Equal("000000", Buttons(s[3]));
            Assert.DoesNotContain("rgb", s[3]);
            Assert.DoesNotContain("StageTitle", s[3]);
        }

        [Fact]
        public void J8_AddStagesThroughPanel()
        {
            // The second S and White Noise Detection (already downloaded as standard) are refused
            // with dialogs. Then L, an existing shared S, a clone of stage 2, a break and a local
            // copy of the downloaded assessment are added.
            string[] s = Run(Add + "type AssessmentNameInput S;click NewSharedAssessmentButton;" +
                "click AddStageButton;type AssessmentNameInput S;click NewSharedAssessmentButton;show;click OK;" +
                "type AssessmentNameInput White Noise Detection;click NewSharedAssessmentButton;show;click OK;" +
                "type AssessmentNameInput L;click NewLocalAssessmentButton;click AddStageButton;click Shared: S;" +
                "click AddStageButton;click Clone 2: Local Assessment: L;click AddStageButton;click New Break;" +
                "click AddStageButton;click Copy as Local: White Noise Detection;show", true);
            Assert.Contains("Shared assessment already exists with name S.", s[1]);
            Assert.Contains("Standard Shared Assessment already exists with name White Noise Detection.", s[2]);
            // Refused names add no stage, and "Clone 2" repeats the second stage, Local Assessment
            // L.
            Assert.Equal("Shared Assessment: S|Local Assessment: L|Shared Assessment: S|Local Assessment: L|Break: 30 s|" +
                "Local Assessment: White Noise Detection", Stages(s[3]));
            Assert.Contains("StageTitle: Local Assessment: White Noise Detection", s[3]);
            Assert.Contains("Stimuli:\n                  White Noise", s[3]);
            // Only shared assessments are stored by name, so neither L nor the local copy appears;
            // the order is sorted because storage order is not asserted.
            Assert.Equal(new[] { "S", "White Noise Detection" }, AssessmentSerialization.GetAssessmentNames().OrderBy(x => x));
        }

        [Fact]
        public void J9_RemoveAndMoveStages()
        {
            // Stages go Break, Instructions, Report with Report selected. MoveDown on the last
            // stage is refused, two MoveUps bring Report to the top, and a third is refused,
            // giving Report, Break, Instructions.
            string[] s = Run(Add + "click New Break;click AddStageButton;click New Instructions;click AddStageButton;click New Report;" +
                "click MoveDownButton;click MoveUpButton;click MoveUpButton;click MoveUpButton;show;type BatteryNameInput N;" +
                "click SaveButton;click OK;battery N;click Break: 30 s;click RemoveButton;show");
            // The refusals are printed before the first show, so they land in element 0.
            Assert.Contains("Button MoveDownButton is disabled", s[0]);
            Assert.Contains("Button MoveUpButton is disabled", s[0]);
            Assert.Equal("Report: Report|Break: 30 s|Instructions: Instructions", Stages(s[1]));
            // Report is first, so MoveUp is off, and a Report stage has nothing to visualize.
            Assert.Equal("011110", Buttons(s[1]));
            Assert.Equal("Report: Report|Instructions: Instructions", Stages(s[2]));
            // After removal no stage stays selected, so every stage button is off.
            Assert.Equal("000000", Buttons(s[2]));
        }

        [Fact]
        public void J10_SaveBattery()
        {
            // The trace runs as follows: an empty name is refused; B is saved; saving B again asks
            // to overwrite, is cancelled, then overwritten; the standard Listening with a new
            // description asks as a standard battery, is cancelled, then overwritten.
            string[] s = Run("battery X;click SaveButton;show;click OK;type BatteryNameInput B;click SaveButton;show;click OK;" +
                "click SaveButton;show;click Cancel;click SaveButton;click Overwrite;show;click OK;" +
                "battery Listening;type BatteryDescriptionInput D;click SaveButton;show;click Cancel;click SaveButton;click Overwrite;show");
            Assert.Contains("Invalid Name", s[1]);
            Assert.Contains("successfully saved.", s[2]);
            Assert.Contains("Overwrite Battery?", s[3]);
            Assert.Contains("successfully overwritten.", s[4]);
            Assert.Contains("Overwrite Standard Battery?", s[5]);
            Assert.Contains("successfully overwritten.", s[6]);
            Assert.Equal("D", BatterySerialization.GetBattery("Listening").Description);
            // Adding under the existing Listening name through AddBattery with false still gives
            // OverwriteLocked, although the editor's Overwrite path succeeded.
            Assert.Equal(SaveDataResult.OverwriteLocked, BatterySerialization.AddBattery(BatterySerialization.GetBattery("Listening"), false));
        }

        [Fact]
        public void J11_RunBatteryStagesInOrder()
        {
            // RunButton runs the unsaved battery, and each ContinueButton advances one stage until
            // the editor returns.
            string[] s = Run(Add + "click New Instructions;click AddStageButton;click New Report;click RunButton;show;" +
                "click ContinueButton;show;click ContinueButton;show");
            Assert.StartsWith("InstructionsPanelUI", s[1]);
            Assert.StartsWith("ReportPanelUI", s[2]);
            Assert.StartsWith("BatteryCustomizationUI", s[3]);
            // Harness.Logs reads the Guest user's folder, since no one is logged in after Fresh.
            Assert.Single(Harness.Logs(), x => x.StartsWith("Report_"));
            // The unsaved battery runs under the name tempTest, and Log finds the single Report_
            // file under the data folder.
            Assert.Contains("\"Battery\": \"tempTest\"", TaskTests.Log("Report"));
        }

        [Fact]
        public void J12_CancelAsksAboutUnsavedChanges()
        {
            // With an unsaved break, Cancel asks and No leaves without saving. Renaming X to N,
            // then Cancel and Yes, saves it. After OK, Cancel leaves directly because nothing is
            // unsaved.
            string[] s = Run(Add + "click New Break;click CancelButton;show;click No;show;" +
                "battery X;type BatteryNameInput N;click CancelButton;click Yes;show;click OK;click CancelButton;show");
            Assert.Contains("Unsaved Changes", s[1]);
            Assert.StartsWith("SettingsInnerPanel", s[2]);
            Assert.Contains("Battery Saved", s[3]);
            Assert.StartsWith("SettingsInnerPanel", s[4]);
            Assert.DoesNotContain("Dialog", s[4]);
        }

        /// <summary>
        /// Each row gives whether White Noise Detection is downloaded, the commands, and
        /// '|'-separated fragments required in the last screen. Without the download, Edit still
        /// shows the name but a bare StimulusCollection path, and Visualize reports Assessment
        /// Missing. The CancelButton row shows that edits are discarded.
        /// </summary>
        [Theory]
        [InlineData(false, Add + "click New Instructions;click TestButton;show", "InstructionsPanelUI\n  [text] Title: Instructions")]
        [InlineData(false, Add + "click New Instructions;click EditButton;type Field0 Hi;click ApplyButton;show", "StageTitle: Instructions: Hi")]
        [InlineData(false, Local + "click EditButton;type Field0 M;click SaveButton;show", "StageTitle: Local Assessment: M")]
        [InlineData(false, Local + "click EditButton;click TaskConfiguration: CRM Grid;click StimulusCollection > Stimuli: Add Digit Sequence;" +
            "click StimulusCollection > TransformCollection > Ear: Left;click SaveButton;show", "TaskConfiguration: CRM Grid|Digit Count: 3|Ear: Left")]
        [InlineData(false, Local + "click EditButton;click TaskConfiguration: CRM Grid;click CancelButton;show", "TaskConfiguration: Open Interval")]
        [InlineData(true, Shared + "click EditButton;show", "Title: Shared Assessment|Field0 = \"White Noise Detection\"|> White Noise > Level")]
        [InlineData(false, Shared + "click EditButton;show", "Title: Shared Assessment|Field0 = \"White Noise Detection\"|Label12: StimulusCollection > TransformCollection")]
        [InlineData(false, Local + "click VisualizeButton;show", "Visualization: L")]
        [InlineData(true, Shared + "click VisualizeButton;show", "Visualization: White Noise Detection")]
        [InlineData(false, Shared + "click VisualizeButton;show", "Assessment Missing")]
        public void J13_TestEditVisualizeStage(bool assessment, string commands, string expected)
        {
            // Every row ends with show, so the last split element is the screen after the final
            // action.
            string screen = Run(commands, assessment).Last();
            Assert.All(expected.Split('|'), x => Assert.Contains(x, screen));
        }

        [Fact]
        public void BatteryWalksAndMissingDownload()
        {
            // Stays 0 unless the error callback runs.
            int code = 0;
            Harness.Fresh();
            // The callback stores the code of the failed file; only Nope.json is expected to fail,
            // with 404.
            BatterySerialization.DownloadBatteries(new[] { "Demo Session.json", "Listening.json", "Nope.json" }, null, (c, m) => code = c);
            AssessmentInfo assessment = new AssessmentInfo { Name = "A" };
            assessment.StimulusCollection.Stimuli.Add(new Stimuli.DigitSequence.DigitSequenceStimulus());
            // Battery B mixes a local assessment holding a digit-sequence stimulus, a drawing
            // stage, a shared stage naming X (which is not stored) and a break.
            BatterySerialization.AddBattery(new BatteryInfo("B", "", new BatteryStageInfo[] { new LocalAssessmentStageInfo(assessment),
                new ACT.Drawing.DrawingFreehandStageInfo(), new SharedAssessmentStageInfo("X"), new BreakStageInfo() }), false);
            HashSet<ModuleType> modules = new HashSet<ModuleType>();
            BatterySerialization.GetBatteryDependencies("B", modules);
            // Digits comes from the local assessment's stimulus and ACT from the drawing stage;
            // the unknown shared X and the break add no module.
            Assert.Equal(new[] { ModuleType.Digits, ModuleType.ACT }, modules);
            Assert.Equal(404, code);
            // Demo Session holds Listening as its only sub-battery, and Listening in turn names
            // one shared assessment.
            Assert.Equal("Listening", BatterySerialization.GetSubBatteries("Demo Session").Single());
            Assert.Equal("White Noise Detection", BatterySerialization.GetSharedAssessments("Listening").Single());
        }
    }
}
