// Stands in for the phone: starts the app the way the Android head does, on a headless platform,
// and shows it on a text screen driven from standard input.
// Start: dotnet run --project stubs/Host -- --data ./data [--cert-password PASSWORD]
using System;
using System.Text;
using Host.Droid;
using Host.Platform;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string dataDir = "data";
            string certificatePassword = string.Empty;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length)
                {
                    dataDir = args[++i];
                }
                else if (args[i] == "--cert-password" && i + 1 < args.Length)
                {
                    certificatePassword = args[++i];
                }
                else
                {
                    Console.Error.WriteLine("usage: Host [--data DIR] [--cert-password PASSWORD]");
                    return 2;
                }
            }

            Console.OutputEncoding = Encoding.UTF8;
            Console.InputEncoding = Encoding.UTF8;
            HeadlessPlatform.Init(dataDir);
            Screen screen = new Screen();
            HostMainActivity.Start(screen, certificatePassword);
            screen.RunConsole(Console.In, Console.Out, Console.IsInputRedirected);
            return 0;
        }
    }
}
