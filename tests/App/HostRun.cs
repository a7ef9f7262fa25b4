using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace ralsaLio.Tests.App
{
    /// <summary>
    /// The app as the README starts it: the phone's stand-in (stubs/Host) in a process of its own
    /// over a data folder, driven through its text screen like a here-document drives it.
    /// </summary>
    internal static class HostRun
    {
        /// <summary>
        /// Returns the screens the host printed: the first one before any command, then one after
        /// each command.
        /// </summary>
        public static List<string> Run(string dataDir, params string[] commands)
        {
            return Run(dataDir, null, commands);
        }

        /// <summary>
        /// The same, with variables set in the host's environment (the addresses of stand-ins).
        /// </summary>
        public static List<string> Run(string dataDir, IDictionary<string, string> environment, params string[] commands)
        {
            var info = new ProcessStartInfo(DotNet())
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                StandardInputEncoding = new UTF8Encoding(false),
                StandardOutputEncoding = Encoding.UTF8
            };
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
            info.ArgumentList.Add("--data");
            info.ArgumentList.Add(dataDir);
            foreach (var variable in environment ?? new Dictionary<string, string>())
            {
                info.Environment[variable.Key] = variable.Value;
            }

            using (var process = Process.Start(info))
            {
                Task<string> output = process.StandardOutput.ReadToEndAsync();
                Task<string> errors = process.StandardError.ReadToEndAsync();
                foreach (string command in commands)
                {
                    process.StandardInput.WriteLine(command);
                }

                process.StandardInput.Close();
                if (!process.WaitForExit(180000))
                {
                    process.Kill(true);
                    throw new TimeoutException("The host did not end: " + output.Result);
                }

                // Each command is echoed after the prompt: "> tap OK".
                List<string> screens = Regex.Split(output.Result, "^> .*$", RegexOptions.Multiline).ToList();
                Assert(process.ExitCode == 0 && screens.Count >= commands.Length + 1, output.Result + errors.Result);
                return screens;
            }
        }

        private static string DotNet()
        {
            string current = Environment.ProcessPath;
            return current != null && Path.GetFileNameWithoutExtension(current) == "dotnet" ? current : "dotnet";
        }

        private static void Assert(bool condition, string transcript)
        {
            if (!condition)
            {
                throw new InvalidOperationException("The host ended early:" + Environment.NewLine + transcript);
            }
        }
    }
}
