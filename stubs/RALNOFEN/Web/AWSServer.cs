// Stand-in for the helper library's version check: answers from <server folder>/server.json.
using System;
using System.IO;
using LightJson;
using RALNOFEN.MonoUtility;

namespace RALNOFEN.Web
{
    public static class AWSServer
    {
        // {"online", "acceptedVersion"} from server.json; no file means offline, and offline the version can't be refused.
        public static void UsingAcceptedServerVersion(StatusPanel panel, Action<bool, bool> callback)
        {
            panel.Title = "Connecting";
            panel.Status = "Checking server version";

            string path = ServerFolder.File("server.json");
            if (!File.Exists(path))
            {
                callback(false, true);
                return;
            }

            JsonValue settings = JsonValue.Parse(File.ReadAllText(path));
            bool online = settings["online"].AsBoolean;
            callback(online, !online || settings["acceptedVersion"].AsBoolean);
        }
    }
}
