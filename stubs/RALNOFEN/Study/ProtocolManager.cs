// Stand-in for the helper library: runs the logged-in user's protocol, element after element.
using System;
using System.Collections.Generic;
using System.IO;
using LightJson;
using RALNOFEN.IO;
using RALNOFEN.Users;

namespace RALNOFEN.Study
{
    // The cursor (SessionNumber, ElementNumber: the element to run next) is kept in the logged-in user's values.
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

        public static bool SessionInProgress =>
            currentProtocol != null && SessionNumber < currentProtocol.sessions.Count && ElementNumber > 0;

        private static List<SessionElementEntry> CurrentElements =>
            currentProtocol.sessions[SessionNumber].Session.sessionElements;

        // Loads <data folder>/Protocols/<protocolSet>.json and sets the cursor.
        public static ProtocolStatus TryUpdateProtocol(string protocolSet, string protocolKey, int sessionNumber, int elementNumber)
        {
            currentProtocol = null;
            try
            {
                JsonObject data = JsonValue.Parse(File.ReadAllText(DataManagement.PathForDataFile("Protocols", protocolSet + ".json"))).AsJsonObject;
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
            return sessionNumber >= currentProtocol.sessions.Count ? ProtocolStatus.ProtocolFinished :
                elementNumber < CurrentElements.Count ? ProtocolStatus.FileLoaded : ProtocolStatus.UncaughtEnding;
        }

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

        // After the session's last element the next session waits for the next start; otherwise the next element runs.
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
