/*
 * Builds single-assessment batteries from JSON, runs them through Harness, and checks the shown
 * screens and the trial logs they write. Task produces a local assessment stage named A, and
 * RunBattery stores it as battery T, opens it, presses Run, appends the commands and ends with a
 * show. Last, Files, Log and Kinds read the final screen and the log files. The two YesNoTask
 * subclasses declare a wrong or unknown task type to reach the error paths.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using LightJson;
using Stimuli;
using UnityEngine;
using Xunit;

namespace App.Tests
{
    /// <summary>
    /// Declares itself an open-interval task while being a yes/no task, which leads to the Unknown
    /// Failure dialog in OpenIntervalWrongConfigurationMovesOn.
    /// </summary>
    public class WrongOpenIntervalTask : Stimuli.YesNoTask
    {
        public override TaskType GetTaskType() => TaskType.OpenInterval;
    }

    public class UnknownTask : Stimuli.YesNoTask
    {
        /// <summary>
        /// 99 is no TaskType member, which leads to the "Unexpected TaskType (99)" break.
        /// </summary>
        public override TaskType GetTaskType() => (TaskType)99;
    }

    public class TaskTests
    {
        /// <summary>
        /// A configuration name without a dot gets the "Stimuli." prefix, so "YesNoTask" becomes
        /// Stimuli.YesNoTask while "App.Tests.UnknownTask" stays as given. The extra text is
        /// inserted before "Algorithm" and must end with a comma. Passing "" as stimuli gives an
        /// empty Stimuli array.
        /// </summary>
        public static string Task(string configuration, string extra = "", int trials = 1, string stimuli = "{\"Type\":\"Stimuli.Synthesized.WhiteNoiseStimulus\"}") =>
            "{\"Type\":\"Stimuli.LocalAssessmentStageInfo\",\"AssessmentInfo\":{\"Type\":\"Stimuli.AssessmentInfo\",\"Name\":\"A\"," +
            $"\"TaskConfiguration\":{{\"Type\":\"{(configuration.Contains('.') ? "" : "Stimuli.")}{configuration}\",{extra}\"Algorithm\":{{\"Type\":" +
            $"\"RALNOFEN.Parameters.Algorithms.FixedPresentation.FixedPresentationAlgorithm\",\"MaxTrials\":{trials}}}}}," +
            $"\"StimulusCollection\":{{\"Type\":\"Stimuli.StimulusCollection\",\"Stimuli\":[{stimuli}]}}}}}}";

        public static string RunBattery(string stages, params string[] commands)
        {
            // Battery T is rewritten on each call, so only the last stages given apply.
            Directory.CreateDirectory(Path.Combine(Harness.Data, "Batteries"));
            File.WriteAllText(Path.Combine(Harness.Data, "Batteries", "T.json"),
                "{\"Type\":\"Stimuli.BatteryInfo\",\"Name\":\"T\",\"Stages\":[" + stages + "]}");
            // The closing show prints the screen left after the last command, which Last then
            // reads.
            return Harness.Run(new[] { "battery T", "click RunButton" }.Concat(commands).Append("show").ToArray());
        }

        /// <summary>
        /// Throws if nothing was shown, because LastIndexOf returns -1.
        /// </summary>
        public static string Last(string output) => output.Substring(output.LastIndexOf("Panel:"));

        /// <summary>
        /// Bare file names from every user's log folder, sorted. The Logs folder must exist, or
        /// GetFiles throws.
        /// </summary>
        public static string[] Files() => Directory.GetFiles(Path.Combine(Harness.Data, "Logs"), "*", SearchOption.AllDirectories).Select(Path.GetFileName).OrderBy(x => x).ToArray();

        /// <summary>
        /// A name containing '_' is taken as an exact file name, otherwise as the prefix of
        /// "name_*". Single throws unless exactly one file in the data folder matches.
        /// </summary>
        public static string Log(string file) => File.ReadAllText(Directory.GetFiles(Harness.Data, file.Contains('_') ? file : file + "_*", SearchOption.AllDirectories).Single());

        /// <summary>
        /// Files are counted by their text before the first '_', so A_1, A_2 and Report_1 give "A2
        /// Report1".
        /// </summary>
        public static string Kinds() => string.Join(" ", Files().GroupBy(x => x.Split('_')[0]).Select(x => x.Key + x.Count()));

        [Theory]
        [InlineData("FourInterval", "QAAQTaskPanel", "wait 4", "click Interval2")]
        [InlineData("SwipeTask", "SwipeTaskPanel", "click Left")]
        [InlineData("YesNoTask", "YesNoTaskPanel", "click Yes")]
        [InlineData("OpenIntervalTask", "OpenIntervalTaskEngine", "wait 4")]
        public void J6_InitiateTaskRunsEngine(string configuration, string panel, params string[] answer)
        {
            Harness.Fresh();
            // The commands run as wait 2, show, the answer, wait 3, and then RunBattery's closing
            // show.
            string output = RunBattery(Task(configuration), answer.Prepend("show").Prepend("wait 2").Append("wait 3").ToArray());
            Assert.Contains("Panel: " + panel, output);
            Assert.StartsWith("Panel: BatteryCustomizationUI", Last(output));
            // The log of assessment A holds a Trials array.
            Assert.Contains("\"Trials\": [\n", Log("A"));
        }

        // The stored assessments of the server, answered from the item that show names as playing.
        [Theory]
        [InlineData("CRM Grid", "SpatialReleasePanel", "click {0}")]
        [InlineData("CRM Pipes", "PipesTaskPanel", "click {0}")]
        [InlineData("Dichotic Sentences", "DichoticSentencesPanel", "click {0}", "click {1}")]
        [InlineData("Digit Sequence", "DigitSequencePanel", "type ResponseField {0}", "click Submit")]
        [InlineData("Dial", "DialTaskPanel", "type ResponseField {0}", "click Submit")]
        [InlineData("Custom Selection", "CustomSelectionPanel", "click {0}")]
        public void J6_SpeechTaskScoresTheItemPlayed(string assessment, string panel, params string[] answer)
        {
            Harness.Fresh();
            string path = Path.Combine(Harness.Server, "Assessments", assessment + ".json");
            // One trial is enough to score the single played item; if the text is missing,
            // MaxTrials stays unchanged.
            File.WriteAllText(path, File.ReadAllText(path).Replace("\"MaxTrials\": 3", "\"MaxTrials\": 1"));
            Serialization.AssessmentSerialization.DownloadAssessments(new[] { assessment + ".json" }, () => { }, null);
            // Every module is downloaded and waited for, so the audio items exist before the run.
            Enum.GetValues<ModuleType>().ToList().ForEach(x => ModuleLibrary.Download(x).Wait());
            // The commands run as wait 0.7, show, wait 2.5, the answer, wait 3. The show prints
            // "Audio: … s: X", whose parts split at '+' fill {0} and {1}; for example "a+b"
            // answers a and then b.
            string output = RunBattery($"{{\"Type\":\"Stimuli.SharedAssessmentStageInfo\",\"AssessmentName\":\"{assessment}\"}}",
                answer.Prepend("wait 2.5").Prepend("show").Prepend("wait 0.7").Append("wait 3").ToArray());
            Assert.Contains("Panel: " + panel, output);
            JsonValue trial = JsonValue.Parse(Log(assessment))["Trials"].AsJsonArray.Single();
            Assert.True(trial["Correct"].AsBoolean);
            // The logged target must be the first item printed as playing.
            Assert.Equal(Regex.Match(output, @"Audio: .* s: (\S+)").Groups[1].Value, trial["Target"].AsString);
            Assert.StartsWith("Panel: BatteryCustomizationUI", Last(output));
        }

        [Fact]
        public void YesNoPlaysCustomImportFileWithoutItem()
        {
            Harness.Fresh();
            // The custom stimulus path points into the Digits module, so that module must be
            // present.
            ModuleLibrary.Download(ModuleType.Digits).Wait();
            string output = RunBattery(Task("YesNoTask", stimuli: "{\"Type\":\"Stimuli.Custom.CustomImportStimulus\",\"Path\":\"Modules/Digits/4.wav\"}"),
                "wait 0.7", "show", "wait 2.5");
            // The line must end right after "0.5 s", so no item name follows the duration.
            Assert.Matches(@"Audio: .* playing 0\.5 s\n", output);
            Assert.DoesNotContain("Stimulus Error", output);
        }

        [Theory]
        [InlineData("FourIntervalChoice", "Four Interval Choice Tasks\n      \n      Not Yet Fully Implemented: A")]
        [InlineData("ThreeInterval", "Three Interval Tasks\n      \n      Not Yet Fully Implemented: A")]
        [InlineData("App.Tests.UnknownTask", "Unexpected TaskType (99) for Task: A")]
        public void J6_UnsupportedTaskShowsErrorBreak(string configuration, string text)
        {
            Harness.Fresh();
            string output = RunBattery(Task(configuration), "wait 1");
            // An unsupported task ends on a break screen showing its text rather than running.
            Assert.StartsWith("Panel: BreakPanelUI", Last(output));
            Assert.Contains(text, output);
            // Only the first text line is checked against the error log.
            Assert.Contains(Harness.Errors, x => x.Contains(text.Split('\n')[0]));
        }

        [Theory]
        [InlineData("OpenIntervalTask")]
        [InlineData("YesNoTask")]
        public void QuitConfirmedAbortsTask(string configuration)
        {
            Harness.Fresh();
            // Five trials keep the task running while Quit is pressed, and the report stage that
            // follows is expected never to run.
            string output = RunBattery(Task(configuration, "", 5) + ",{\"Type\":\"Stimuli.ReportStageInfo\"}",
                "wait 1", "click Quit", "show", "click OK", "wait 1");
            Assert.Contains("Title: Confirm Quit", output);
            Assert.StartsWith("Panel: BatteryCustomizationUI", Last(output));
            // No Report log means confirming Quit ended the whole battery and not just the task.
            Assert.DoesNotContain(Files(), x => x.StartsWith("Report"));
        }

        [Fact]
        public void J15_OpenIntervalHitsTimeoutsAndFalseAlarms()
        {
            Harness.Fresh();
            string stats = null;
            // Keeps the last log message starting with "Open interval", the task's closing
            // summary, while older ones are overwritten.
            Application.LogCallback callback = (condition, stack, type) => stats = condition.StartsWith("Open interval") ? condition : stats;
            Application.logMessageReceived += callback;
            // Presses at 0.5 s and 1 s fall within the 2 s pre-stimulus wait, the one at 5.5 s
            // answers a sound, and the final 8 s wait lets the last trial time out.
            string output = RunBattery(Task("OpenIntervalTask", "\"FalseAlarmsForgiven\":1,\"PreStimulusInterval\":{\"Type\":\"Stimuli.FixedIntertrialInterval\",\"Duration\":2},", 2),
                "wait 0.5", "click TaskButton", "show", "wait 0.5", "click TaskButton", "show", "wait 4.5", "click TaskButton", "wait 8");
            Application.logMessageReceived -= callback;
            string[] shown = output.Split("Panel:");
            // One false alarm is forgiven, so only the second press shows the warning.
            Assert.DoesNotContain("Too early", shown[1]);
            Assert.Contains("ErrorText: Too early: wait for the sound.", shown[2]);
            Assert.StartsWith("Panel: BatteryCustomizationUI", Last(output));
            // Both early presses still log as F-type trials, followed by one hit and one timeout,
            // which gives four entries from two configured trials.
            Assert.Equal("FFHT", string.Concat(JsonValue.Parse(Log("A"))["Trials"].AsJsonArray
                .Select(x => x["Correct"].AsBoolean ? "H" : x["Responded"].AsBoolean ? "F" : "T")));
            Assert.Matches("^Open interval: 4 trials, .* 2 false alarms$", stats);
        }

        [Fact]
        public void J15_OpenIntervalPressAfterTimeoutIsNoHit()
        {
            Harness.Fresh();
            // With a ResponseTime of 200, the press at 1.3 s comes after the response window, so
            // the button is already disabled.
            string output = RunBattery(Task("OpenIntervalTask", "\"ResponseTime\":200,\"PreStimulusInterval\":{\"Type\":\"Stimuli.FixedIntertrialInterval\",\"Duration\":1},", 2),
                "wait 1.3", "click TaskButton", "wait 5");
            Assert.Contains("Button TaskButton is disabled", output);
            Assert.All(JsonValue.Parse(Log("A"))["Trials"].AsJsonArray, x => Assert.False(x["Responded"].AsBoolean));
        }

        [Fact]
        public void FourIntervalShowsStyleAndParameters()
        {
            Harness.Fresh();
            // The replacement adds TestingFeatures right after the name, so parameters are
            // displayed; Style 1 sets the interval buttons' colour.
            string output = RunBattery(Task("FourInterval", "\"Style\":1,").Replace("\"Name\":\"A\"",
                "\"Name\":\"A\",\"TestingFeatures\":{\"Type\":\"Stimuli.TestingFeatures\",\"DisplayParams\":true}"), "wait 1", "show");
            Assert.Contains("ParameterDisplay: StimulusCollection > White Noise > Duration: 500", output);
            Assert.Contains("Interval2Button \"Interval2\" disabled rgb(1,0.8,0)", output);
        }

        [Fact]
        public void TrialLoopScoresEachTrialUntilAlgorithmDone()
        {
            Harness.Fresh();
            // Minimum and Maximum are both 5, so 5 is the only correct answer: the first trial
            // answers 5 and the second answers 6.
            string output = RunBattery(Task("DialTask", "\"Minimum\":5,\"Maximum\":5,", 2), "wait 2", "type ResponseField 5", "click Submit", "show",
                "wait 2", "type ResponseField 6", "click Submit", "show", "wait 3");
            string[] shown = output.Split("Panel:");
            Assert.Contains("FeedbackText: Correct", shown[1]);
            // The output is split at "Panel:" without the following space, so each element starts
            // with a space.
            Assert.StartsWith(" DialTaskPanel", shown[2]);
            Assert.Contains("FeedbackText: Incorrect", shown[2]);
            Assert.StartsWith("Panel: BatteryCustomizationUI", Last(output));
            Assert.Equal("TrueFalse", string.Concat(JsonValue.Parse(Log("A"))["Trials"].AsJsonArray.Select(x => x["Correct"].AsBoolean)));
        }

        [Theory]
        [InlineData("OpenIntervalTask")]
        [InlineData("YesNoTask")]
        public void StimulusErrorAbortsBattery(string configuration)
        {
            Harness.Fresh();
            // An empty stimuli list raises the Stimulus Error dialog. After OK the battery is
            // aborted, so the instructions stage that follows never shows.
            string output = RunBattery(Task(configuration, stimuli: "") + ",{\"Type\":\"Stimuli.InstructionsStageInfo\"}", "wait 3", "show", "click OK", "wait 1");
            Assert.Contains("Title: Stimulus Error\n  [text] Body: The assessment has no stimuli.", output);
            Assert.StartsWith("Panel: BatteryCustomizationUI", Last(output));
        }

        [Fact]
        public void OpenIntervalWrongConfigurationMovesOn()
        {
            Harness.Fresh();
            // Unlike the stimulus error, this failure skips only the task: after OK the next
            // instructions stage runs.
            string output = RunBattery(Task("App.Tests.WrongOpenIntervalTask") + ",{\"Type\":\"Stimuli.InstructionsStageInfo\"}", "show", "click OK", "wait 1");
            Assert.Contains("Title: Unknown Failure\n  [text] Body: OpenIntervalTask received inappropriate Stimulus type.", output);
            Assert.StartsWith("Panel: InstructionsPanelUI", Last(output));
        }
    }
}
