using RALNOFEN.Users;

namespace Study
{
    // The logged-in user's study settings in PlayerData (MenuManager reads "PushLogs", "Organization"
    // and "Study" back for the log upload); the Get...(UserData) forms read those of any user.
    public static class RALNOFENScience
    {
        public static string ProtocolSet
        {
            get => PlayerData.GetString("ProtocolSet", "");
            set => PlayerData.SetString("ProtocolSet", value);
        }

        public static string ProtocolKey => PlayerData.GetString("ProtocolKey", "");

        public static bool PushLogs
        {
            set => PlayerData.SetBool("PushLogs", value);
        }

        public static string Organization
        {
            set => PlayerData.SetString("Organization", value);
        }

        public static string Study
        {
            set => PlayerData.SetString("Study", value);
        }

        public static int SessionCount
        {
            set => PlayerData.SetInt("SessionCount", value);
        }

        public static bool AllDownloaded
        {
            get => PlayerData.GetBool("AllDownloaded", false);
            set => PlayerData.SetBool("AllDownloaded", value);
        }

        public static bool StudyFinished
        {
            set => PlayerData.SetBool("StudyFinished", value);
        }

        public static bool GetStudyFinished(UserData user) => user.GetBool("StudyFinished", false);

        // When the user may run the next session (epoch seconds; 0 for at once).
        public static int GetLockoutRelease(UserData user) => user.GetInt("LockoutRelease", 0);
    }
}
