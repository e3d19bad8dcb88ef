// Stand-in for the helper library: the user store (one JSON file per user) and the logged-in user.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LightJson;
using RALNOFEN.IO;

namespace RALNOFEN.Users
{
    public class MigrationData
    {
        public string UserName;
        public string Organization;
        public string Study;
        public string LogFolder;
    }

    public static class PlayerData
    {
        private static UserData current;

        public static string UserName => current?.UserName;

        public static string UsersFolder => Directory.CreateDirectory(Path.Combine(DataManagement.DataRoot, "Users")).FullName;

        public static class GlobalData
        {
            public static bool IsLocked
            {
                get => SettingsFile.GetBool("IsLocked");
                set => SettingsFile.SetBool("IsLocked", value);
            }
        }

        #region Users

        public static List<string> GetUserNames() =>
            Directory.GetFiles(UsersFolder, "*.json").Select(Path.GetFileNameWithoutExtension).OrderBy(name => name, StringComparer.Ordinal).ToList();

        public static bool AddUser(string userName) => AddUser(userName, userName);

        public static bool AddUser(string userName, string loggingName)
        {
            UserData user = new UserData(userName);
            if (File.Exists(user.FilePath))
            {
                return false;
            }

            user.SetJsonValue("UserName", userName);
            user.SetJsonValue("LoggingName", loggingName);
            user.Serialize();
            return true;
        }

        public static IEnumerable<UserData> GetAllUserData() => GetUserNames().Select(Load).ToList();

        private static UserData Load(string userName)
        {
            UserData user = new UserData(userName);
            user.Deserialize();
            return user;
        }

        // Calls beforeLoad, then loads the user's values.
        public static bool LogIn(string userName, Action beforeLoad)
        {
            if (!File.Exists(new UserData(userName).FilePath))
            {
                return false;
            }

            beforeLoad?.Invoke();
            current = Load(userName);
            return true;
        }

        public static void LogOut() => current = null;

        public static void DeleteUserData(string userName)
        {
            File.Delete(new UserData(userName).FilePath);
            if (current?.UserName == userName)
            {
                current = null;
            }
        }

        public static void Save() => current?.Serialize();

        #endregion Users
        #region Values of the logged-in user

        public static string GetString(string key, string defaultValue = "") => current?.GetString(key, defaultValue) ?? defaultValue;

        public static bool GetBool(string key, bool defaultValue = false) => current?.GetBool(key, defaultValue) ?? defaultValue;

        public static int GetInt(string key, int defaultValue = 0) => current?.GetInt(key, defaultValue) ?? defaultValue;

        public static void SetString(string key, string value) => current?.SetJsonValue(key, value);

        public static void SetBool(string key, bool value) => current?.SetJsonValue(key, value);

        public static void SetInt(string key, int value) => current?.SetJsonValue(key, value);

        public static void SetJsonValue(string key, JsonValue value) => current?.SetJsonValue(key, value);

        #endregion Values of the logged-in user

        // Every user whose pushLogsKey value is true.
        public static List<MigrationData> GetMigrationData(string pushLogsKey, string organizationKey, string studyKey) =>
            GetAllUserData().Where(user => user.GetBool(pushLogsKey)).Select(user => new MigrationData
            {
                UserName = user.UserName,
                Organization = user.GetString(organizationKey),
                Study = user.GetString(studyKey),
                LogFolder = Path.Combine(DataManagement.DataRoot, "Logs", user.UserName)
            }).ToList();
    }
}
