/*
 * Sends printable documents to a configured printer, choosing between a PDF route and a raw
 * receipt-byte route by the printer's port and format, and also builds preview text and receipt
 * bytes through a print manager. Print runs the work on a background task raced against a timeout.
 * If the timeout wins, it stops waiting and returns without an error while the task runs on. If
 * the task fails first, its error is rethrown wrapped; either way a failure is logged before it
 * reaches the caller. Analytics events are raised for previews and for receipt-byte printing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ralsaLio.AppCenter;
using ralsaLio.AppCenter.Params.Event;
using ralsaLio.Constants;
using ralsaLio.Exceptions;
using ralsaLio.Models;
using ralsaLio.Models.Documents;
using ralsaLio.Resources;
using ralsaLio.Services;
using Velsara.Common.Extensions;
using Velsara.Common.Interfaces;
using Velsara.Common.Util;
using Velsara.Print.Constants;
using Velsara.Print.Interfaces;
using Velsara.Print.Managers;
using Velsara.Print.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ralsaLio.Utils
{
    public static class RalsaLioPrintHelper
    {
        /// <summary>
        /// Base wait in milliseconds; Bluetooth and BLE printers add their TimeoutAfterPrint, so
        /// with a TimeoutAfterPrint of 2000 the wait is 7000.
        /// </summary>
        private const int PrintTimeout = 5000;

        public static async Task Print(IPrintable printable, Printer printer)
        {
            // Cancelling in the finally block ends the pending delay task; the token given to
            // Task.Run only stops the work from starting and does not stop work already running.
            var cancellationTokenSource = new CancellationTokenSource();

            try
            {
                var timeout = PrintTimeout;

                if (printer.Port.In(PrinterPort.BT, PrinterPort.BLE))
                {
                    timeout += printer.TimeoutAfterPrint;
                }

                // The missing-name check runs inside the task, so it surfaces through the task's
                // exception and is rethrown below.
                var printTask = Task.Run(async () =>
                {
                    if (string.IsNullOrWhiteSpace(printer.Name))
                    {
                        throw new Exception(Strings.NoPrinterSet);
                    }

                    var printService = AlredorDependencyContainerProvider.Container.Resolve<IPrintService>();
                    // && binds tighter than ||, so the PDF route is taken for the PDF port or for
                    // the OS port with A4 format; an OS printer with any other format goes to
                    // receipt-byte printing.
                    if (printer.Port == PrinterPort.PDF
                        || printer.Port == PrinterPort.OS && printer.Format == PrintFormat.A4)
                    {
                        await PrintPdf(printable, printer, printService);
                    }
                    else
                    {
                        // Only this route raises the print event here, with no format and no
                        // preview flag.
                        AppCenterEventService.InvokeEvent(new AppCenterPrintEventParams(printer.Port, setName: printable.AppCenterSetName, printFormat: null, isPreview: null, cultureInfo: printable.CultureInfo));
                        await PrintParagon(printable, printer, printService);
                    }
                }, cancellationTokenSource.Token);

                var timeoutTask = Task.Delay(timeout, cancellationTokenSource.Token);

                // WhenAny returns whichever task finishes first; on timeout the print task is
                // passed to IgnoreErrorsUntilCompleted and Print returns normally.
                if (await Task.WhenAny(printTask, timeoutTask) == timeoutTask)
                {
                    printTask.IgnoreErrorsUntilCompleted();
                }
                else if (printTask.Exception?.InnerException != null)
                {
                    throw new Exception(printTask.Exception.InnerException.Message, printTask.Exception.InnerException);
                }
            }
            catch (Exception e)
            {
                ExceptionService.LogException(e);
                throw;
            }
            finally
            {
                // Runs on success, failure and timeout alike.
                cancellationTokenSource.Cancel();
            }
        }

        /// <summary>
        /// Reports the printer format to analytics only for the PDF port and null otherwise, marks
        /// the event as a preview, then returns the printable's own preview text.
        /// </summary>
        internal static string GetParagonForPreview(IPrintable printable, Printer printer)
        {
            PrintFormat? format = null;

            if (printer.Port == PrinterPort.PDF)
            {
                format = printer.Format;
            }

            AppCenterEventService.InvokeEvent(new AppCenterPrintEventParams(printer.Port, setName: printable.AppCenterSetName, printFormat: format, isPreview: true, cultureInfo: printable.CultureInfo));

            return printable.GetParagonForPreview();
        }

        /// <summary>
        /// Branches on marker values in MacAddress before looking at the port, so a printer
        /// carrying one of these markers takes that branch even when its port is OS.
        /// </summary>
        private static async Task PrintPdf(IPrintable printable, Printer printer, IPrintService printService)
        {
            var exportService = DependencyService.Get<IExportService>();
            if (printer.MacAddress == "PdfSendEmailMacAddress")
            {
                await exportService.SendPdfViaEmail(printable, printer);
            }
            else if (printer.MacAddress == "PdfAndroidApiPrintMacAddress")
            {
                var fileName = await exportService.SaveAsPdf(printable, true, printer);

                var printActivityType = DependencyService.Get<IApplicationService>().GetPrintActivityType();
                printService.AndroidApiPrint(fileName, printActivityType);
            }
            else if (printer.Port == PrinterPort.OS)
            {
                var fileName = await DependencyService.Get<IExportService>().SaveAsPdf(printable, true, printer);
                await printService.SystemPdfPrint(printer.Name, fileName, AppInfo.Instance.Name);
            }
            else
            {
                // Print and share flags come from two further markers; any other MacAddress makes
                // both false and exports only.
                await exportService.ExportAsPdf(printable, printer.MacAddress == "PdfPrintMacAddress", printer.MacAddress == "PdfShareMacAddress", printer);
            }
        }

        /// <summary>
        /// Builds the receipt bytes, then sends them through the print service method that matches
        /// the port; a port with no case, including PDF, throws EnumValueNotImplementedException.
        /// </summary>
        private static async Task PrintParagon(IPrintable printable, Printer printer, IPrintService printService)
        {
            var printableData = printable.GetParagonForParagonPrinter(printer);

            switch (printer.Port)
            {
                case PrinterPort.BT:
                    await printService.Print(printableData, printer.MacAddress, printer.TimeoutAfterPrint);
                    break;
                case PrinterPort.USB:
                    await printService.UsbPrint(printableData, printer.MacAddress);
                    break;
                case PrinterPort.TCP:
                    await printService.TcpPrint(printableData, printer.Ip, printer.TcpPort, printer.TimeoutAfterPrint);
                    break;
                case PrinterPort.BLE:
                    await printService.BlePrint(printableData, printer.MacAddress, printer.TimeoutAfterPrint);
                    break;
                case PrinterPort.SMB:
                    // The shared-printer call takes an array, so the byte sequence is materialized
                    // here.
                    await printService.SharedPrint(printableData.ToArray(), printer.SmbDomain, printer.SmbUser, printer.SmbPassword, printer.SmbServer, printer.SmbShare, AppInfo.Instance.Name);
                    break;
                case PrinterPort.OS:
                    await printService.SystemParagonPrint(printable.GetParagonForParagonPrinter(printer), printer.Name, AppInfo.Instance.Name);
                    break;
                default:
                    throw new EnumValueNotImplementedException<PrinterPort>(printer.Port);
            }
        }

        /// <summary>
        /// Returns true only for a VAT payer's document dated on or after the cutoff in the code
        /// whose items all have a zero VAT rate. For example, items with rates 0 and 0 give true,
        /// while adding one item with rate 1 gives false. An empty item list also gives true,
        /// because All holds on an empty sequence.
        /// </summary>
        internal static bool HideTaxIdentificationNumber(DateTimeOffset documentDate, PayerType payerType, IEnumerable<IDocumentItem> documentItems)
        {
            // The DateTime cutoff is converted to a DateTimeOffset using the local time zone
            // offset before the comparison.
            if (documentDate < new DateTime(2018, 3, 1) || payerType != PayerType.VatPayer)
            {
                return false;
            }

            if (documentItems.All(x => x.VatRate == 0))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Creates a print manager of the requested type from the printer's settings, initialises
        /// it with the given culture and the Czech application locale, then asks it for the receipt
        /// bytes of the data container.
        /// </summary>
        internal static IEnumerable<byte> GetPrintableDataForParagon<TPrintManager, TDataContainer>(TDataContainer dataContainer, Printer printer, CultureInfo cultureInfo)
            where TPrintManager : BasePrintManager<TDataContainer>, new() 
            where TDataContainer : IPrintDataContainer
        {
            var printManager = PrintHelper.GetPrintManager<TPrintManager, TDataContainer>(PrinterHelper.GetPrinterSettings(printer));
            printManager.Init(cultureInfo, Velsara.Common.Constants.Enums.AlredorApplicationLocaleEnum.Czech);
            return printManager.GetPrintableData(dataContainer);
        }

        /// <summary>
        /// Decodes the bytes with the encoding named by the Strings.CodePage852 resource.
        /// </summary>
        internal static string PrintableDataToString(IEnumerable<byte> printableData)
        {
            var ba = printableData.ToArray();
            return Encoding.GetEncoding(Strings.CodePage852).GetString(ba, 0, ba.Length);
        }
    }
}
