// Part of the Microsoft.AppCenter stand-in: the log file that takes what would be sent to App
// Center, <local application data>/AppCenter/appcenter.log.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Microsoft.AppCenter
{
    internal static class AppCenterLog
    {
        private static readonly object FileLock = new object();

        public static string Folder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "AppCenter");

        /// <summary>
        /// One entry: time, kind, text and the properties as "key=value" pairs.
        /// </summary>
        public static void Append(string kind, string text, IDictionary<string, string> properties = null)
        {
            string entry = $"{DateTimeOffset.Now.ToString("o", CultureInfo.InvariantCulture)} {kind} {text}";
            if (properties != null && properties.Count > 0)
            {
                entry += " | " + string.Join("; ", properties.Select(p => $"{p.Key}={p.Value}"));
            }

            lock (FileLock)
            {
                Directory.CreateDirectory(Folder);
                File.AppendAllText(Path.Combine(Folder, "appcenter.log"), entry + Environment.NewLine);
            }
        }
    }
}
