/*
 * Declares printing operations for each transport, plus printer discovery. Send methods take the
 * document bytes and a target, and several default to a timeoutAfterPrint of 1000. The search
 * methods return PrinterInfo lists; only SearchPrinters is synchronous, and its flags control
 * whether PDF and Bluetooth entries are included.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Velsara.Print.Models;

namespace Velsara.Print.Interfaces
{
   public interface IPrintService
   {
      Task Print(IEnumerable<byte> printableDocument, string printerAddress, int timeoutAfterPrint = 1000);

      Task UsbPrint(IEnumerable<byte> printableDocument, string printerAddress);

      Task SystemParagonPrint(IEnumerable<byte> printableDocument, string printerAddress, string appName);

      Task SystemPdfPrint(string printerAddress, string filePath, string appName);

      Task TcpPrint(IEnumerable<byte> printableDocument, string ipAddress, int tcpPort, int timeoutAfterPrint = 1000);

      /// <summary>
      /// Unlike the other send methods, this one takes a byte array together with the domain,
      /// credentials, server and share.
      /// </summary>
      Task SharedPrint(byte[] printableDocument, string domain, string user, string password, string server, string share, string appName);

      /// <summary>
      /// The only method that is neither asynchronous nor byte-based: it takes a PDF path and an
      /// activity type.
      /// </summary>
      void AndroidApiPrint(string pdfPath, System.Type printActivity);

      Task BlePrint(IEnumerable<byte> printableDocument, string printerId, int timeoutAfterPrint = 1000);

      Task<IEnumerable<PrinterInfo>> SearchBlePrinters();

      Task<IEnumerable<PrinterInfo>> SearchBluetoothPrinters();

      Task<IEnumerable<PrinterInfo>> SearchSystemPrinters();

      IEnumerable<PrinterInfo> SearchPrinters(bool includePdfPrint = false, bool includeBluetoothPrint = true);
   }
}
