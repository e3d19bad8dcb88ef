// Stand-in for the helper library's servers: the folder that plays the server's part.
using System;
using System.IO;

namespace RALNOFEN.Web
{
    public static class ServerFolder
    {
        // APP_SERVER_PATH, or else stubs/server of the checkout (the folder holding App.sln).
        public static string Path
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("APP_SERVER_PATH");
                if (!string.IsNullOrEmpty(path))
                {
                    return path;
                }

                foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                {
                    for (DirectoryInfo folder = new DirectoryInfo(start); folder != null; folder = folder.Parent)
                    {
                        if (System.IO.File.Exists(System.IO.Path.Combine(folder.FullName, "App.sln")))
                        {
                            return System.IO.Path.Combine(folder.FullName, "stubs", "server");
                        }
                    }
                }

                return System.IO.Path.Combine(Directory.GetCurrentDirectory(), "stubs", "server");
            }
        }

        public static string File(string name) => System.IO.Path.Combine(Path, name);
    }
}
