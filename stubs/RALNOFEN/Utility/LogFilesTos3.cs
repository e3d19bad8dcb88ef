// Stand-in for the helper library: the log upload, moving logs into <server folder>/uploads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using RALNOFEN.Users;
using RALNOFEN.Web;

namespace RALNOFEN.Utility
{
    public static class LogFilesTos3
    {
        // Moves each user's log files to uploads/<organization>/<study>/<user>/.
        public static async Task MigrateFiles(IEnumerable<MigrationData> users, IProgress<string> userProgress,
            IProgress<int> remainingFilesProgress, string appName)
        {
            var uploads = users
                .Where(user => Directory.Exists(user.LogFolder))
                .Select(user => (user, files: Directory.GetFiles(user.LogFolder, "*", SearchOption.AllDirectories)))
                .ToList();
            int remaining = uploads.Sum(upload => upload.files.Length);
            remainingFilesProgress.Report(remaining);

            foreach (var (user, files) in uploads)
            {
                userProgress.Report(user.UserName);
                string target = Path.Combine(ServerFolder.Path, "uploads", user.Organization, user.Study, user.UserName);
                foreach (string file in files)
                {
                    string destination = Path.Combine(target, Path.GetRelativePath(user.LogFolder, file));
                    Directory.CreateDirectory(Path.GetDirectoryName(destination));
                    File.Move(file, destination, true);
                    remainingFilesProgress.Report(--remaining);
                    await Task.Yield();
                }
            }
        }
    }
}
