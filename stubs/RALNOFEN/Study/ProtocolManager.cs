// Stand-in for the helper library: runs the logged-in user's protocol, element after element.
using System;
using System.Collections.Generic;
using System.IO;
using LightJson;
using RALNOFEN.IO;
using RALNOFEN.Users;

namespace RALNOFEN.Study
{
    /// <summary>
    /// The cursor (SessionNumber, ElementNumber: the element to run next) is kept in the logged-in
    /// user's values, so a restart resumes where the user left off.
    /// </summary>
    public static class ProtocolManager
    {
        public static Protocol currentProtocol;

        public static int SessionNumber
        {
            get => PlayerData.GetInt("ProtocolSessionNumber");
            set => PlayerData.SetInt("ProtocolSessionNumber", value);
        }

        public static int ElementNumber
        {
            get => PlayerData.GetInt("ProtocolElementNumber");
            set => PlayerData.SetInt("ProtocolElementNumber", value);
        }

        /// <summary>Some but not all elements of the current session are done.</summary>
        public static bool SessionInProgress =>
            currentProtocol != null && SessionNumber < currentProtocol.sessions.Count && ElementNumber > 0;

        private static List<SessionElementEntry> CurrentElements =>
            currentProtocol.sessions[SessionNumber].Session.sessionElements;

        /// <summary>
        /// Loads <data folder>/Protocols/<protocolSet>.json and sets the cursor. KeyError when the
        /// file names a different "protocolKey"; UncaughtEnding when the element is past the end of
        /// its session.
        /// </summary>
        public static ProtocolStatus TryUpdateProtocol(string protocolSet, string protocolKey, int sessionNumber, int elementNumber)
        {
            currentProtocol = null;
            JsonObject data;
            try
            {
                data = JsonValue.Parse(File.ReadAllText(DataManagement.PathForDataFile("Protocols", protocolSet + ".json"))).AsJsonObject;
                if (!string.IsNullOrEmpty(protocolKey) && data["protocolKey"].IsString && data["protocolKey"].AsString != protocolKey)
                {
                    return ProtocolStatus.KeyError;
                }

                currentProtocol = new Protocol(data);
            }
            catch (Exception)
            {
                return ProtocolStatus.Uninitialized;
            }

            SessionNumber = sessionNumber;
            ElementNumber = elementNumber;
            if (sessionNumber >= currentProtocol.sessions.Count)
            {
                return ProtocolStatus.ProtocolFinished;
            }

            return elementNumber < CurrentElements.Count ? ProtocolStatus.FileLoaded : ProtocolStatus.UncaughtEnding;
        }

        /// <summary>Runs the element at the cursor; the cursor moves on in CompleteElement.</summary>
        public static ProtocolStatus ExecuteNextElement(bool resuming)
        {
            if (currentProtocol == null)
            {
                return ProtocolStatus.Uninitialized;
            }

            if (SessionNumber >= currentProtocol.sessions.Count)
            {
                return ProtocolStatus.ProtocolFinished;
            }

            if (ElementNumber >= CurrentElements.Count)
            {
                return ProtocolStatus.SessionFinished;
            }

            CurrentElements[ElementNumber].Element.Execute(resuming);
            return ProtocolStatus.FileLoaded;
        }

        /// <summary>
        /// Called when the running element has ended: moves the cursor on and saves it. After the
        /// session's last element the next session waits for the next start (SessionFinished, or
        /// ProtocolFinished after the last one); otherwise the next element runs.
        /// </summary>
        public static ProtocolStatus CompleteElement()
        {
            ElementNumber++;
            if (ElementNumber >= CurrentElements.Count)
            {
                SessionNumber++;
                ElementNumber = 0;
                PlayerData.Save();
                return SessionNumber >= currentProtocol.sessions.Count ? ProtocolStatus.ProtocolFinished : ProtocolStatus.SessionFinished;
            }

            PlayerData.Save();
            return ExecuteNextElement(false);
        }
    }
}
