using RALNOFEN.Users;

namespace Study
{
    /// <summary>
    /// The study settings of the logged-in user, kept in PlayerData under the keys named here
    /// (MenuManager reads "PushLogs", "Organization" and "Study" back for the log upload). The
    /// Get...(UserData) forms read the same values of any user.
    /// </summary>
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

        /// <summary>
        /// Set when the user's protocol has run to its end.
        /// </summary>
        public static bool StudyFinished
        {
            set => PlayerData.SetBool("StudyFinished", value);
        }

        public static bool GetStudyFinished(UserData user) => user.GetBool("StudyFinished", false);

        /// <summary>
        /// When the user may run the next session (epoch seconds; 0 for at once), as the study's
        /// condition sets it.
        /// </summary>
        public static int GetLockoutRelease(UserData user) => user.GetInt("LockoutRelease", 0);
    }
}
