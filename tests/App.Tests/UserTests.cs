/*
 * Tests for the user list, user creation and session resuming that drive the app through
 * Harness.Run and check its text output. Each test first calls Harness.Fresh, then seeds JSON
 * files into the data or server directories and runs a command script. The output is split on
 * "Panel: ", so element 0 holds the text before the first panel and element i holds the i-th
 * "show". Write converts single quotes to double quotes, so seeded JSON cannot contain a literal
 * apostrophe.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace App.Tests
{
    public class UserTests
    {
        private static void Write(string file, string json)
        {
            string path = Path.Combine(Harness.Data, file);
            // The parent directory is created first because paths such as "Users/a.json" or
            // "../server/study.json" point into subdirectories that may not exist yet.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, json.Replace('\'', '"'));
        }

        /// <summary>
        /// The fixed script creates user "bob" and shows once after "wait 10". Any extra commands
        /// are appended after that show, so callers can answer the dialog that appears there.
        /// </summary>
        private static string CreateUser(params string[] then) =>
            Harness.Run(new[] { "window Title", "click CreateNewUserButton", "type NameInput bob", "click CreateButton", "wait 10", "show" }
                .Concat(then).ToArray());

        private static void AddActStage()
        {
            string path = Path.Combine(Harness.Server, "Batteries", "Demo Session.json");
            // Inserts the ACT-typed stage at the start of the Stages array through a plain text
            // replace. If the file lacks the exact text "\"Stages\": [" with one space, nothing
            // changes.
            File.WriteAllText(path, File.ReadAllText(path).Replace("\"Stages\": [", "\"Stages\": [{\"Type\":\"ACT.Question.QuestionMultiStageInfo\"},"));
        }

        [Fact]
        public void J18_UserListSortedAndSelectionEnablesStart()
        {
            Harness.Fresh();
            Write("Users/a.json", "{'StudyFinished':true}");
            Write("Users/b.json", "{'LockoutRelease':5}");
            Write("Users/c.json", "{}");
            // The three shows land in shows[1..3]. The second click on "b" deselects it again, so
            // Start is disabled once more in shows[3].
            string[] shows = Harness.Run("window Title", "show", "click b", "show", "click b", "show").Split("Panel: ");

            // Captures the one-letter quoted names that follow ") " in list order. The expected
            // "cba" is the reverse of the order the files were written in.
            Assert.Equal("cba", string.Concat(Regex.Matches(shows[1], "\\) \"(\\w)\"").Select(x => x.Groups[1].Value)));
            Assert.Contains("\"AdminAccess\": true", File.ReadAllText(Path.Combine(Harness.Data, "Users/Admin.json")));
            Assert.Contains("Start\" disabled", shows[1]);
            Assert.Contains("\"b\" rgb", shows[2]);
            Assert.DoesNotContain("Start\" disabled", shows[2]);
            Assert.Contains("Start\" disabled", shows[3]);
            Assert.Contains("DeviceUnlockedText", shows[1]);
            // The lock setting is written after the first run, so only the second run sees it.
            Write("Settings.json", "{'IsLocked':true}");
            Assert.DoesNotContain("DeviceUnlockedText", Harness.Run("window Title", "show"));
        }

        [Fact]
        public void J19_CreateUserDownloadsAndStartsStudy()
        {
            Harness.Fresh();
            AddActStage();
            // After creation, OK accepts the download dialog, and "wait 150" gives the download
            // time to finish before the final show.
            string output = CreateUser("click OK", "wait 150", "show");

            Assert.Contains("download 246 MB of stimuli", output);
            Assert.StartsWith("InstructionsPanelUI\n  [text] Title: Welcome", output.Split("Panel: ").Last());
            string user = File.ReadAllText(Path.Combine(Harness.Data, "Users/bob.json"));
            // Written with single quotes for readability; each value is converted before the
            // match.
            foreach (string value in new[] { "'LoggingName': 'demo'", "'Group': 'A'", "'PushLogs': true", "'Organization': 'demo-organization'",
                "'Study': 'demo-study'", "'ProtocolSet': 'bob'", "'SessionCount': 2" })
            {
                Assert.Contains(value.Replace('\'', '"'), user);
            }
            foreach (string file in new[] { "Protocols/bob.json", "Batteries/Listening.json", "Assessments/White Noise Detection.json", "Modules/ACT/placeholder.wav" })
            {
                Assert.True(File.Exists(Path.Combine(Harness.Data, file)), file);
            }
        }

        [Theory]
        [InlineData("Users", "User Creation Error", "")]
        [InlineData("study.json", "Failed to load or locate protocol set", "OK")]
        [InlineData("Batteries/Listening.json", "Not found on the server: Listening.json", "")]
        [InlineData("Assessments/White Noise Detection.json", "Not found on the server: White Noise Detection.json", "")]
        [InlineData("Cancel", "Download Cancelled.", "Cancel")]
        [InlineData("Modules/ACT", "Module ACT is missing on the server.", "OK")]
        public void J19_CreateUserFailureShowsItsDialog(string fault, string message, string answer)
        {
            Harness.Fresh();
            AddActStage();
            // The fault names a path under the server directory to break. For "Cancel" no such
            // path exists, so nothing is removed and only the dialog answer differs.
            string path = Path.Combine(Harness.Server, fault);
            if (fault == "study.json")
            {
                File.WriteAllText(path, File.ReadAllText(path).Replace("\"protocol\"", "\"none\""));
            }
            else if (File.Exists(path))
            {
                File.Delete(path);
            }
            else if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
            // A local bob.json that already exists makes creating "bob" fail.
            if (fault == "Users")
            {
                Write("Users/bob.json", "{}");
            }

            // An empty answer means the dialog is expected in the first show; otherwise the dialog
            // is answered and the result shown.
            string output = answer == "" ? CreateUser() : CreateUser("click " + answer, "wait 150", "show");

            Assert.Contains(message, output);
            if (fault == "study.json")
            {
                Assert.Contains("Unable to load protocol for user bob", output);
            }
            Assert.DoesNotContain("InstructionsPanelUI", output);
            // After the failure the app must not end on the status panel.
            Assert.DoesNotContain("StatusPanel", output.Split("Panel: ").Last());
        }

        [Fact]
        public void StartUserWithWrongProtocolKeyFails()
        {
            Harness.Fresh();
            Write("Protocols/bob.json", "{'protocolKey':'k','sessions':[]}");
            // The user's key "x" does not match the protocol's "k", so starting fails.
            Write("Users/bob.json", "{'ProtocolSet':'bob','ProtocolKey':'x'}");
            string output = Harness.Run("window Title", "click bob", "click StartButton", "show", "click OK", "show");

            Assert.Contains("Invalid protocolKey", output);
            Assert.Contains("Unable to load user bob", output);
        }

        [Fact]
        public void J20_StartUserResumesSessionsUntilStudyFinished()
        {
            Harness.Fresh();
            Write("../server/Batteries/B.json", "{'Type':'Stimuli.BatteryInfo','Name':'B','Stages':[{'Type':'Stimuli.InstructionsStageInfo','Title':'B'}]}");
            string element = "{'id':1,'Type':'Study.BatterySessionElement','batteryName':'B'}";
            // Session 1 holds elements 1 and 2, because replacing '1' with '2' changes only the
            // id. Session 2 holds a single element, and every element runs battery B.
            string protocol = $"{{'sessions':[{{'id':1,'elements':[{element},{element.Replace('1', '2')}]}},{{'id':2,'elements':[{element}]}}]}}";
            // The protocol is embedded as a JSON string. Its single quotes become \' here, and
            // Write then turns them into \", which is an escaped quote.
            Write("../server/study.json", "{'bucket':'o','uploadDirectory':'s','loggingName':'l','condition':'{}','protocol':'" + protocol.Replace("'", "\\'") + "'}");
            // Continuing during creation completes element 1 of session 1.
            Assert.Contains("Title: B", CreateUser("click ContinueButton"));

            // Start resumes session 1 and Yes runs element 2, which completes session 1. The next
            // start runs session 2, and the final start finds the study finished.
            string[] shows = Harness.Run("window Title", "click bob", "click StartButton", "show", "click Yes", "show",
                "click ContinueButton", "show", "window Title", "click bob", "click StartButton", "show", "click ContinueButton", "show",
                "window Title", "click bob", "click StartButton", "show").Split("Panel: ");

            Assert.Contains("Title: Resume Session\n  [text] Body: Session 1 was partially-completed.", shows[1]);
            Assert.Contains("Title: B", shows[2]);
            Assert.Contains("Title: Session Completed\n  [text] Instructions: This session is complete. Thank you!", shows[3]);
            Assert.Contains("Title: B", shows[4]);
            Assert.Contains("Instructions: You are finished with the study. Thank you!", shows[5]);
            Assert.Contains("Title: Study Finished", shows[6]);
            Assert.Contains("\"StudyFinished\": true", File.ReadAllText(Path.Combine(Harness.Data, "Users/bob.json")));
        }
    }
}
