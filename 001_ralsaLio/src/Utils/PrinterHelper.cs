/*
 * Builds printer records and the settings objects the print library consumes. Default entries come
 * from library PrinterInfo values through one factory that adds fixed defaults. The preview and
 * PDF settings read the printer cached in CompanyCacheProvider, which must be set before those
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralsaLio.Models;
using Velsara.Print.Models;
using Velsara.Print.Extensions;
using Velsara.Print.Interfaces;
using Velsara.Print.Printers;
using Xamarin.Forms;
using Velsara.Print.Utils;

namespace ralsaLio.Utils
{
    internal static class PrinterHelper
    {
        public static Printer GetNewPrinter()
        {
            return CreateDefaultPrinter(PrintHelper.PdfPrinterInfo);
        }

        public static List<Printer> GetDefaultPrinters()
        {
            // The PDF printer comes first, followed by a send-by-email PDF target on iOS or a
            // share PDF target on every other platform.
            return new List<Printer>
            {
                CreateDefaultPrinter(PrintHelper.PdfPrinterInfo), 
                Device.RuntimePlatform == Device.iOS ? CreateDefaultPrinter(PrintHelper.PdfSendEmailInfo) : CreateDefaultPrinter(PrintHelper.PdfShareInfo)
            };
        }

        /// <summary>
        /// Uses the info's printer name for both Alias and Name, then adds fixed defaults: TCP
        /// 9100, 32 characters per row, 2 appended lines, paper cut on and cash drawer off. Each
        /// call gets a new Guid, so records built from the same info still have distinct ids.
        /// </summary>
        private static Printer CreateDefaultPrinter(PrinterInfo printerInfo)
        {
            return new Printer
            {
                Id = Guid.NewGuid(),
                Alias = printerInfo.PrinterName, 
                Name = printerInfo.PrinterName, 
                MacAddress = printerInfo.MacAddress, 
                Type = printerInfo.PrinterType,
                Port = printerInfo.PrinterPort,
                TcpPort = 9100,
                IsPrintedWithoutDiacritic = false,
                NumberOfCharsPrintedOnRow = 32,
                NumberOfAppendedLines = 2,
                TimeoutAfterPrint = 1000,
                IsPaperCut = true, 
                IsCashDrawerOpened = false
            };
        }

        public static IEnumerable<PrinterInfo> MergeWithFoundPrinters(this IEnumerable<PrinterInfo> printerInfoList, List<PrinterInfo> foundPrinters)
        {
            // Known entries come before found ones. ToList lets FillPrinterOrders run on the same
            // list that is returned.
            var printers = printerInfoList.Concat(foundPrinters).ToList();
            printers.FillPrinterOrders();
            return printers;
        }

        public static PrinterSettings GetPrinterSettings(Printer printer)
        {
            // Type is passed as its integer value, and connection fields such as the ports are not
            // carried over.
            return new PrinterSettings
            {
                SelectedPrinterType = (int)printer.Type,
                IsPrintedWithoutDiacritic = printer.IsPrintedWithoutDiacritic,
                NumberOfCharsPrintedOnRow = printer.NumberOfCharsPrintedOnRow,
                NumberOfAppendedLines = printer.NumberOfAppendedLines,
                IsPaperCut = printer.IsPaperCut, 
                IsCashDrawerOpened = printer.IsCashDrawerOpened
            };
        }

        internal static PreviewPrinter GetPreviewPrinter()
        {
            Printer printer = CompanyCacheProvider.Printer;
            // Only row width and appended line count are copied here, and the PDF printer below
            // gets row width alone.
            return new PreviewPrinter(new PrinterSettings
            {
                NumberOfCharsPrintedOnRow = printer.NumberOfCharsPrintedOnRow, 
                NumberOfAppendedLines = printer.NumberOfAppendedLines
            });
        }
        
        internal static Velsara.Print.Printers.PdfPrinter GetPdfPrinter()
        {
            Printer printer = CompanyCacheProvider.Printer;
            return new Velsara.Print.Printers.PdfPrinter(new PrinterSettings
            {
                NumberOfCharsPrintedOnRow = printer.NumberOfCharsPrintedOnRow
            });
        }
    }
}
