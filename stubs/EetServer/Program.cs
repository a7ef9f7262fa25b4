// Stands in for the EET registry's SOAP service on this machine (see EetStandInServer).
// Usage: dotnet run --project stubs/EetServer -- --port N
using System;
using System.Threading;

namespace EetServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int portIndex = Array.IndexOf(args, "--port");
            if (portIndex < 0 || portIndex + 1 >= args.Length || !int.TryParse(args[portIndex + 1], out int port))
            {
                Console.Error.WriteLine("Usage: EetServer --port N");
                Environment.Exit(2);
                return;
            }

            using var server = new EetStandInServer(port);
            server.Start();
            Console.WriteLine($"EET stand-in listening on http://127.0.0.1:{port}/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
