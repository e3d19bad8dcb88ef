/*
 * Each write sets the running battery's name on the log and writes the whole JSON object indented,
 * replacing the file. Stage logs are written once. An assessment log is kept in memory between
 * calls, rewritten after each trial, and dropped after LogAssessment. File names join a prefix
 * with a stamp, so each request gets its own name.
 */
using System.IO;
using LightJson;
using RALNOFEN.IO;
using RALNOFEN.Parameters;
using RALNOFEN.Users;
using RALNOFEN.Utility;

// Logs of the logged-in user (or "Guest") under <data>/Logs/<user>/: a JSON file per stage and per
// assessment run (growing with its trials), and binary files.
public static class LogManager
{
    /// <summary>
    /// The open assessment log and its file name. A new CreateNewAssessmentLogFile call, or a
    /// different assessment name, replaces both.
    /// </summary>
    private static string assessmentFile;
    private static JsonObject assessmentLog;

    /// <summary>
    /// Uses Guest when no user name is set.
    /// </summary>
    private static string LogFolder => Path.Combine("Logs", PlayerData.UserName ?? "Guest");

    /// <summary>
    /// Only goes up, by one for each stamp built. The time is cut to whole units, so two stamps at
    /// times 500.4 and 500.9 with the count at 3 give 500_3 and 500_4.
    /// </summary>
    private static int fileCount;

    // The clock moves once a frame, so a running count keeps two files of one frame apart.
    private static string Stamp => $"{(long)Epoch.Time}_{fileCount++}";

    private static void Write(string fileName, JsonObject log)
    {
        // Null for a single test stage.
        log["Battery"] = BatteryManager.BatteryName;
        File.WriteAllText(DataManagement.PathForDataFile(LogFolder, fileName), log.ToString(true));
    }

    public static void ClearAllLogs()
    {
        // Deletes every user's logs, not just the current user's. The in-memory log is dropped
        // too, so the next trial starts a new file.
        string folder = DataManagement.PathForDataFile("Logs", "", false);
        if (Directory.Exists(folder))
        {
            Directory.Delete(folder, true);
        }
        assessmentLog = null;
    }

    #region Binary files

    /// <summary>
    /// Returns a new path on each call because the stamp advances, for example
    /// TrailMakingEvents_500_3_0.json.
    /// </summary>
    public static string GetBinaryFileWritePath(int index, string prefix, string extension) =>
        DataManagement.PathForDataFile(LogFolder, $"{prefix}_{Stamp}_{index}{extension}");

    public static string LogBinaryFile(byte[] data, int index, string prefix, string extension)
    {
        string path = GetBinaryFileWritePath(index, prefix, extension);
        File.WriteAllBytes(path, data);
        return path;
    }

    /// <summary>
    /// Writes to a path the caller already holds, such as one from GetBinaryFileWritePath.
    /// </summary>
    public static void LogBinaryFile(byte[] data, string filePath) => File.WriteAllBytes(filePath, data);

    #endregion
    #region Stages

    public static void LogStage(string stageName, double taskStartTime, JsonObject data)
    {
        // Adds these keys to the caller's object and writes it to a new file on each call.
        data["Stage"] = stageName;
        data["TaskStartTime"] = taskStartTime;
        data["LogTime"] = Epoch.Time;
        Write($"{stageName}_{Stamp}.json", data);
    }

    public static void LogDrawingInstructions(double taskStartTime, JsonObject stageSerialized) =>
        LogStage("DrawingInstructions", taskStartTime, new JsonObject { ["StageInfo"] = stageSerialized });

    public static void LogDrawingTask(double taskStartTime, JsonObject stageSerialized, JsonArray images) =>
        LogStage("DrawingTask", taskStartTime, new JsonObject { ["StageInfo"] = stageSerialized, ["Images"] = images });

    public static void LogQuestionnaireTask(double taskStartTime, JsonObject stageSerialized, JsonArray answers) =>
        LogStage("Questionnaire", taskStartTime, new JsonObject { ["StageInfo"] = stageSerialized, ["Answers"] = answers });

    public static void LogTrailMakingInstructions(double taskStartTime, JsonObject stageSerialized) =>
        LogStage("TrailMakingInstructions", taskStartTime, new JsonObject { ["StageInfo"] = stageSerialized });

    public static void LogTrailMakingDemonstration(double taskStartTime, double demoEndTime, JsonObject stageSerialized, JsonObject circleInfo) =>
        LogStage("TrailMakingDemonstration", taskStartTime,
            new JsonObject { ["EndTime"] = demoEndTime, ["StageInfo"] = stageSerialized, ["Circles"] = circleInfo });

    #endregion
    #region Assessments

    public static void CreateNewAssessmentLogFile(string assessmentName, TaskType taskType, Stimuli.AssessmentInfo assessment, JsonObject scriptContext)
    {
        assessmentFile = $"{assessmentName}_{Stamp}.json";
        assessmentLog = new JsonObject
        {
            ["Assessment"] = assessmentName,
            ["TaskType"] = taskType.ToString(),
            ["StartTime"] = Epoch.Time,
            ["Settings"] = PropertyGroups.Serialize(assessment),
            ["ScriptContext"] = scriptContext,
            ["Trials"] = new JsonArray()
        };
        // Writes the log at once, so a file exists before any trial.
        Write(assessmentFile, assessmentLog);
    }

    // The log of the named assessment, started here when another one (or none) is open.
    private static JsonObject AssessmentLog(string assessmentName)
    {
        // A different name starts a new log in memory only, which is written with the next trial
        // or LogAssessment. The old log is not written again here.
        if (assessmentLog == null || assessmentLog["Assessment"].AsString != assessmentName)
        {
            assessmentFile = $"{assessmentName}_{Stamp}.json";
            assessmentLog = new JsonObject { ["Assessment"] = assessmentName, ["Trials"] = new JsonArray() };
        }
        return assessmentLog;
    }

    public static void LogTrial(string assessmentName, JsonObject trial)
    {
        trial["LogTime"] = Epoch.Time;
        // Trials are appended and the whole file is rewritten each time, so the file grows with
        // the run.
        AssessmentLog(assessmentName)["Trials"].AsJsonArray.Add(trial);
        Write(assessmentFile, assessmentLog);
    }

    public static void LogOpenIntervalTrial(int trialNum, bool correct, bool responded, bool stimulusPresented,
        double trialStartTime, double presentationTime, double responseTime, JsonObject parameters)
    {
        // Uses the name of the open log, so the trial joins it. With no log open, a log named
        // OpenInterval is started.
        LogTrial(assessmentLog?["Assessment"].AsString ?? "OpenInterval", new JsonObject
        {
            ["Trial"] = trialNum,
            ["Correct"] = correct,
            ["Responded"] = responded,
            ["StimulusPresented"] = stimulusPresented,
            ["TrialStartTime"] = trialStartTime,
            ["PresentationTime"] = presentationTime,
            ["ResponseTime"] = responseTime,
            ["Parameters"] = parameters
        });
    }

    public static void LogAssessment(string assessmentName, double taskStartTime, JsonArray assessmentOutput)
    {
        JsonObject log = AssessmentLog(assessmentName);
        log["TaskStartTime"] = taskStartTime;
        log["EndTime"] = Epoch.Time;
        log["Outputs"] = assessmentOutput;
        Write(assessmentFile, log);
        // Cleared after writing, so the next trial with the same name starts a new file.
        assessmentLog = null;
    }

    #endregion
}
