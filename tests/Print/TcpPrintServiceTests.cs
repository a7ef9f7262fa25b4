using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Linq;
using System.Threading.Tasks;
using Velsara.Common.Util;
using Velsara.Print.Droid;
using Velsara.Print.Interfaces;
using Velsara.Print.Models;
using Velsara.Print.Printers;
using Xunit;

namespace ralsaLio.Tests.Print
{
    public class TcpPrintServiceTests
    {
        [Fact]
        public async Task TestPageSentByTcpPrintArrivesAtThePrinter()
        {
            AlredorPrintDroidInitialization.RegisterTypesToDependencyInjectionContainer(Path.GetTempPath(), null, null);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            PrintTestSetup.Register();
            var printer = new CommonPrinter(new PrinterSettings { NumberOfCharsPrintedOnRow = 32 });
            var testPage = printer.PrinterInit.Concat(printer.CharSet).Concat(printer.GetBytes("Zkušební stránka")).Concat(printer.LineFeed).Concat(printer.CutPaper).ToArray();

            var received = Task.Run(async () =>
            {
                using var client = await listener.AcceptTcpClientAsync();
                var data = new MemoryStream();
                await client.GetStream().CopyToAsync(data);
                return data.ToArray();
            });
            await AlredorDependencyContainerProvider.Container.Resolve<IPrintService>().TcpPrint(testPage, "127.0.0.1", port, 0);

            Assert.Equal(testPage, await received);
            listener.Stop();
        }
    }
}
