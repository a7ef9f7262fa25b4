// Stands in for a network receipt printer: listens on 127.0.0.1 (raw printing, port 9100 unless
// --port says otherwise), saves each job's bytes to a .bin file in --out, and beside it a .txt with
// the text decoded from code page 852 and the ESC/POS control bytes dropped.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace PrinterServer
{
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            var port = 9100;
            var outputDirectory = "printed";

            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port":
                        port = int.Parse(args[i + 1]);
                        break;
                    case "--out":
                        outputDirectory = args[i + 1];
                        break;
                    default:
                        throw new ArgumentException($"Unknown option {args[i]}; use --port N --out DIR.");
                }
            }

            Directory.CreateDirectory(outputDirectory);
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine($"Printer listening on 127.0.0.1:{port}, jobs go to {Path.GetFullPath(outputDirectory)}");

            var jobNumber = 0;

            while (true)
            {
                var client = await listener.AcceptTcpClientAsync();
                var number = Interlocked.Increment(ref jobNumber);
                _ = Task.Run(() => SaveJob(client, outputDirectory, number));
            }
        }

        /// <summary>
        /// A job is everything the client sends until it closes the connection.
        /// </summary>
        private static async Task SaveJob(TcpClient client, string outputDirectory, int number)
        {
            using (client)
            {
                var data = new MemoryStream();
                await client.GetStream().CopyToAsync(data);

                var path = Path.Combine(outputDirectory, $"job-{DateTime.Now:yyyyMMdd-HHmmss}-{number:D4}");
                await File.WriteAllBytesAsync(path + ".bin", data.ToArray());
                await File.WriteAllTextAsync(path + ".txt", EscPosText.Decode(data.ToArray()));
                Console.WriteLine($"Job {number}: {data.Length} bytes, {path}.txt");
            }
        }
    }
}
