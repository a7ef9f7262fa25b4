// Stands in for the accounting API that the app's Api/ clients call, on this machine (see
// AccountingApiServer). Usage: dotnet run --project stubs/AccountingApi -- --port N [--seed FILE]
// Without --seed it starts from the built-in default-seed.json (one user, one company, a few records).
using System;
using System.IO;
using System.Reflection;
using System.Threading;

namespace AccountingApi
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int portIndex = Array.IndexOf(args, "--port");
            if (portIndex < 0 || portIndex + 1 >= args.Length || !int.TryParse(args[portIndex + 1], out int port))
            {
                Console.Error.WriteLine("Usage: AccountingApi --port N [--seed FILE]");
                Environment.Exit(2);
                return;
            }

            int seedIndex = Array.IndexOf(args, "--seed");
            string seedJson;
            if (seedIndex >= 0 && seedIndex + 1 < args.Length)
            {
                seedJson = File.ReadAllText(args[seedIndex + 1]);
            }
            else
            {
                using Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("AccountingApi.default-seed.json");
                using var reader = new StreamReader(stream);
                seedJson = reader.ReadToEnd();
            }

            ApiStore store = ApiStore.Load(seedJson, DateTimeOffset.Now);
            using var server = new AccountingApiServer(port, store);
            server.Start();
            Console.WriteLine($"Accounting API stand-in listening on http://127.0.0.1:{port} ({store.Users.Count} users, {store.Companies.Count} companies)");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
