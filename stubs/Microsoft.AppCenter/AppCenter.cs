// Stand-in for Microsoft.AppCenter's AppCenter: start-up and the installation id.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        private static readonly object InstallIdLock = new object();

        /// <summary>
        /// Logs which services were started; the secret is not written.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            AppCenterLog.Append("Start", string.Join(", ", services.Select(s => s.Name)));
        }

        /// <summary>
        /// Made on first use and kept beside the log, so it stays the same for this installation.
        /// </summary>
        public static Task<Guid?> GetInstallIdAsync()
        {
            lock (InstallIdLock)
            {
                string path = Path.Combine(AppCenterLog.Folder, "installid");
                if (!File.Exists(path))
                {
                    Directory.CreateDirectory(AppCenterLog.Folder);
                    File.WriteAllText(path, Guid.NewGuid().ToString("D"));
                }

                return Task.FromResult<Guid?>(Guid.Parse(File.ReadAllText(path)));
            }
        }
    }
}
