// Stands in for Velsara.Print.Droid's Android print service (IPrintService). Network printers get
// the bytes over TCP; the system printer is a folder that receives PDF files; Bluetooth, BLE, USB
// and the Android print dialog need devices this machine does not have, so they answer with the
// print library's errors for a missing device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Velsara.Pdf.PDF;
using Velsara.Print.Constants;
using Velsara.Print.Interfaces;
using Velsara.Print.Models;
using Velsara.Print.Printers;
using Velsara.Print.Resources;
using Velsara.Print.Utils;

namespace Velsara.Print.Droid
{
    public class PrintService : IPrintService
    {
        /// <summary>
        /// Folder the system printer writes its PDF files to.
        /// </summary>
        public static string PdfFolder { get; set; }

        /// <summary>
        /// TrueType files of the monospaced font (regular and bold) a receipt is drawn with in PDF.
        /// </summary>
        public static string MonospaceFontPath { get; set; }

        public static string MonospaceBoldFontPath { get; set; }

        public Task Print(IEnumerable<byte> printableDocument, string printerAddress, int timeoutAfterPrint = 1000)
        {
            throw new Exception(Strings.BluetoothAdapterNotFound);
        }

        public Task UsbPrint(IEnumerable<byte> printableDocument, string printerAddress)
        {
            throw new Exception(Strings.UsbPrinterNotConnected);
        }

        /// <summary>
        /// Draws the receipt in a PDF file in the printer folder, with the receipt's bold and small
        /// type.
        /// </summary>
        public Task SystemParagonPrint(IEnumerable<byte> printableDocument, string printerAddress, string appName)
        {
            var context = new Dictionary<string, object>
            {
                { PdfSet.CourierStream, File.OpenRead(MonospaceFontPath) },
                { PdfSet.CourierBoldStream, File.OpenRead(MonospaceBoldFontPath) }
            };
            var paragon = new PdfParagon(GetParagonText(printableDocument.ToArray()), context);

            Directory.CreateDirectory(PdfFolder);
            using (var file = File.Create(Path.Combine(PdfFolder, $"{appName}-{DateTime.Now:yyyyMMdd-HHmmss-fff}.pdf")))
            {
                paragon.TrySaveAsFile(file);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// The PDF is already made; printing puts it in the printer folder.
        /// </summary>
        public Task SystemPdfPrint(string printerAddress, string filePath, string appName)
        {
            Directory.CreateDirectory(PdfFolder);
            File.Copy(filePath, Path.Combine(PdfFolder, Path.GetFileName(filePath)), true);

            return Task.CompletedTask;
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
        /// The network and shared printers, the system printer that prints to PDF, and the PDF
        /// targets when asked for; no Bluetooth printer is paired here.
        /// </summary>
        public IEnumerable<PrinterInfo> SearchPrinters(bool includePdfPrint = false, bool includeBluetoothPrint = true)
        {
            var printers = new List<PrinterInfo>
            {
                PrintHelper.TcpInfo,
                PrintHelper.SmbInfo,
                new PrinterInfo(Strings.PrintToPdf, PrintHelper.SystemMacAddress, PrinterType.Common, PrinterPort.OS)
            };

            if (includePdfPrint)
            {
                printers.Add(PrintHelper.PdfPrinterInfo);
                printers.Add(PrintHelper.PdfShareInfo);
            }

            return printers;
        }

        /// <summary>
        /// The receipt's text with the printer's bold and font commands turned into the marks the
        /// PDF receipt reads, and its other commands left out.
        /// </summary>
        private static string GetParagonText(byte[] data)
        {
            var printer = new CommonPrinter(new PrinterSettings());
            var pdfPrinter = new PdfPrinter(new PrinterSettings());
            var replacements = new List<KeyValuePair<byte[], byte[]>>
            {
                new KeyValuePair<byte[], byte[]>(printer.PrinterInit, new byte[0]),
                new KeyValuePair<byte[], byte[]>(printer.CharSet, new byte[0]),
                new KeyValuePair<byte[], byte[]>(printer.CutPaper, new byte[0]),
                new KeyValuePair<byte[], byte[]>(printer.OpenCashDrawer, new byte[0]),
                new KeyValuePair<byte[], byte[]>(printer.BoldOn, pdfPrinter.BoldOn),
                new KeyValuePair<byte[], byte[]>(printer.BoldOff, pdfPrinter.BoldOff),
                new KeyValuePair<byte[], byte[]>(printer.SmallFont, pdfPrinter.SmallFont),
                new KeyValuePair<byte[], byte[]>(printer.NormalFont, pdfPrinter.NormalFont)
            };
            var text = new List<byte>();
            var i = 0;

            while (i < data.Length)
            {
                var replacement = replacements.FirstOrDefault(r => i + r.Key.Length <= data.Length && r.Key.SequenceEqual(data.Skip(i).Take(r.Key.Length)));

                if (replacement.Key != null)
                {
                    text.AddRange(replacement.Value);
                    i += replacement.Key.Length;
                }
                else
                {
                    text.Add(data[i]);
                    i++;
                }
            }

            return Encoding.GetEncoding(Strings.CodePage852).GetString(text.ToArray());
        }
    }
}
