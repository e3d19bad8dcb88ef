// Stand-in for the helper library's version check: answers from <server folder>/server.json.
using System;
using System.IO;
using LightJson;
using RALNOFEN.MonoUtility;

namespace RALNOFEN.Web
{
    public static class AWSServer
    {
        /// <summary>
        /// Calls back at once with {"online", "acceptedVersion"} from server.json; no file means
        /// offline and not accepted.
        /// </summary>
        public static void UsingAcceptedServerVersion(StatusPanel panel, Action<bool, bool> callback)
        {
            panel.Title = "Connecting";
            panel.Status = "Checking server version";

            string path = ServerFolder.File("server.json");
            if (!System.IO.File.Exists(path))
            {
                callback(false, false);
                return;
            }

            JsonValue settings = JsonValue.Parse(System.IO.File.ReadAllText(path));
            callback(settings["online"].AsBoolean, settings["acceptedVersion"].AsBoolean);
        }
    }
}
