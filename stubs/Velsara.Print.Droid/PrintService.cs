// Stands in for Velsara.Print.Droid's Android print service (IPrintService). Network printers get
// the bytes over TCP; Bluetooth, BLE, USB and Android system printing need devices this machine
// does not have, so they answer with the print library's errors for a missing device.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
using Velsara.Print.Interfaces;
using Velsara.Print.Models;
using Velsara.Print.Resources;
using Velsara.Print.Utils;

namespace Velsara.Print.Droid
{
    public class PrintService : IPrintService
    {
        public Task Print(IEnumerable<byte> printableDocument, string printerAddress, int timeoutAfterPrint = 1000)
        {
            throw new Exception(Strings.BluetoothAdapterNotFound);
        }

        public Task UsbPrint(IEnumerable<byte> printableDocument, string printerAddress)
        {
            throw new Exception(Strings.UsbPrinterNotConnected);
        }

        public Task SystemParagonPrint(IEnumerable<byte> printableDocument, string printerAddress, string appName)
        {
            throw new Exception(Strings.PrinterNotFound);
        }

        public Task SystemPdfPrint(string printerAddress, string filePath, string appName)
        {
            throw new Exception(Strings.PrinterNotFound);
        }

        /// <summary>
        /// Sends the whole document over one connection and keeps it open for timeoutAfterPrint
        /// milliseconds, so the printer takes the job before the connection closes. An undefined
        /// port means the default raw printing port 9100.
        /// </summary>
        public async Task TcpPrint(IEnumerable<byte> printableDocument, string ipAddress, int tcpPort, int timeoutAfterPrint = 1000)
        {
            if (tcpPort == PrintHelper.UndefinedTcpPort)
            {
                tcpPort = PrintHelper.DefaultTcpPort;
            }

            var data = printableDocument.ToArray();

            using (var tcpClient = new TcpClient())
            {
                await tcpClient.ConnectAsync(ipAddress, tcpPort);

                using (var stream = tcpClient.GetStream())
                {
                    await stream.WriteAsync(data, 0, data.Length);
                    await stream.FlushAsync();
                    await Task.Delay(timeoutAfterPrint);
                }
            }
        }

        public Task SharedPrint(byte[] printableDocument, string domain, string user, string password, string server, string share, string appName)
        {
            throw new Exception(Strings.PrinterNotFound);
        }

        public void AndroidApiPrint(string pdfPath, Type printActivity)
        {
            throw new Exception(Strings.PrinterNotFound);
        }

        public Task BlePrint(IEnumerable<byte> printableDocument, string printerId, int timeoutAfterPrint = 1000)
        {
            throw new Exception(Strings.BluetoothAdapterNotFound);
        }

        public Task<IEnumerable<PrinterInfo>> SearchBlePrinters()
        {
            throw new Exception(Strings.BluetoothAdapterNotFound);
        }

        public Task<IEnumerable<PrinterInfo>> SearchBluetoothPrinters()
        {
            throw new Exception(Strings.BluetoothAdapterNotFound);
        }

        public Task<IEnumerable<PrinterInfo>> SearchSystemPrinters()
        {
            return Task.FromResult(Enumerable.Empty<PrinterInfo>());
        }

        /// <summary>
        /// The network and shared printers, and the PDF targets when asked for; no Bluetooth
        /// printer is paired here.
        /// </summary>
        public IEnumerable<PrinterInfo> SearchPrinters(bool includePdfPrint = false, bool includeBluetoothPrint = true)
        {
            var printers = new List<PrinterInfo> { PrintHelper.TcpInfo, PrintHelper.SmbInfo };

            if (includePdfPrint)
            {
                printers.Add(PrintHelper.PdfPrinterInfo);
                printers.Add(PrintHelper.PdfShareInfo);
            }

            return printers;
        }
    }
}
