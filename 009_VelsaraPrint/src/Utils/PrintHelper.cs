/*
 * Collects printer helpers: fixed identifier strings used in place of a MAC address for PDF,
 * network, shared, system and Ekasa targets, along with port numbers. It also provides ready-made
 * PrinterInfo entries for those targets and a lookup from MAC address prefixes to a printer type.
 * GetPrintManager creates a print manager, and InitializePrintManager gives it the printer
 * implementation that matches the settings' selected printer type.
 */
using Velsara.Common.Extensions;
using Velsara.Print.Constants;
using Velsara.Print.Managers;
using Velsara.Print.Models;
using Velsara.Print.Printers;
using Velsara.Print.Resources;
using System;

namespace Velsara.Print.Utils
{
    public static class PrintHelper
    {
        /// <summary>
        /// These identifiers are compared by exact string match against a MAC address value, so the
        /// PDF and Ekasa checks below depend on them staying distinct.
        /// </summary>
        public const string PdfPrintMacAddress = "PdfPrintMacAddress";
        public const string PdfShareMacAddress = "PdfShareMacAddress";
        public const string PdfSendEmailMacAddress = "PdfSendEmailMacAddress";
        public const string PdfAndroidApiPrintMacAddress = "PdfAndroidApiPrintMacAddress";

        public const string TcpMacAddress = "TcpMacAddress";
        public const string SmbMacAddress = "SmbMacAddress";

        public const string SystemMacAddress = "SystemMacAddress";
        public const string EkasaVx675MacAddress = "EkasaVx675MacAddress";
        public const string EkasaA8MacAddress = "EkasaA8MacAddress";

        public const string PdfPath = "PdfPath";

        /// <summary>
        /// UndefinedTcpPort is zero; the two Ekasa entries share one port value that differs from
        /// the default.
        /// </summary>
        public const int UndefinedTcpPort = 0;
        public const int DefaultTcpPort = 9100;
        public const int EkasaVx675TcpPort = 6090;
        public const int EkasaA8TcpPort = 6090;

        /// <summary>
        /// Requires a parameterless constructor; the new manager has its Printer set before it is
        /// returned.
        /// </summary>
        public static TPrintManager GetPrintManager<TPrintManager, TDataContainer>(PrinterSettings printerSettings) where TPrintManager : BasePrintManager<TDataContainer>, new() where TDataContainer : Common.Interfaces.IPrintDataContainer
        {
            TPrintManager createdPrintManager = new TPrintManager();
            InitializePrintManager(createdPrintManager, printerSettings);
            return createdPrintManager;
        }

        public static void InitializePrintManager<TDataContainer>(IPrintManager<TDataContainer> printManager, PrinterSettings printerSettings) where TDataContainer : Common.Interfaces.IPrintDataContainer
        {
            // SelectedPrinterType is cast to PrinterType, so any value without its own case,
            // including Common or an out-of-range number, falls to CommonPrinter.
            switch ((PrinterType)printerSettings.SelectedPrinterType)
            {
                case PrinterType.StarMicronics:
                    printManager.Printer = new StarMicronicsPrinter(printerSettings);
                    break;
                case PrinterType.SunmiTerminal:
                    printManager.Printer = new SunmiTerminalPrinter(printerSettings);
                    break;
                case PrinterType.Intermec:
                    printManager.Printer = new IntermecPrinter(printerSettings);
                    break;
                default:
                    printManager.Printer = new CommonPrinter(printerSettings);
                    break;
            }
        }

        public static bool IsPdfMacAddress(string macAddress)
        {
            // Null returns false before In is called; any other value is checked against the four
            // PDF identifiers.
            return macAddress != null && macAddress.In(PdfPrintMacAddress, PdfShareMacAddress, PdfSendEmailMacAddress, PdfAndroidApiPrintMacAddress);
        }

        /// <summary>
        /// Each expression-bodied property builds a new PrinterInfo on every read; the TCP entries
        /// also pass two empty strings and their port.
        /// </summary>
        public static PrinterInfo PdfPrinterInfo => new PrinterInfo(Strings.ShowPdf, PdfPrintMacAddress, PrinterType.Common, PrinterPort.PDF);
        public static PrinterInfo PdfShareInfo => new PrinterInfo(Strings.SharePdf, PdfShareMacAddress, PrinterType.Common, PrinterPort.PDF);
        public static PrinterInfo PdfSendEmailInfo => new PrinterInfo(Strings.SendEmailPdf, PdfSendEmailMacAddress, PrinterType.Common, PrinterPort.PDF);
        public static PrinterInfo TcpInfo => new PrinterInfo(Strings.NetPrinter, TcpMacAddress, PrinterType.Common, PrinterPort.TCP, "", "", DefaultTcpPort);
        public static PrinterInfo SmbInfo => new PrinterInfo(Strings.SharedPrinter, SmbMacAddress, PrinterType.Common, PrinterPort.SMB);
        public static PrinterInfo EkasaVx675Info => new PrinterInfo(Strings.PrinterNameFiscalProVx675, EkasaVx675MacAddress, PrinterType.Common, PrinterPort.TCP, "", "", EkasaVx675TcpPort);
        public static PrinterInfo EkasaA8Info => new PrinterInfo(Strings.PrinterNameFiscalProA8, EkasaA8MacAddress, PrinterType.Common, PrinterPort.TCP, "", "", EkasaA8TcpPort);
        /// <summary>
        /// Unlike the properties above, this is a static field, so one PrinterInfo instance is
        /// created with the class and shared by every reader.
        /// </summary>
        public static PrinterInfo PdfAndroidApiPrintInfo = new PrinterInfo(Strings.Print, PdfAndroidApiPrintMacAddress, PrinterType.Common, PrinterPort.PDF);

        public static PrinterType MacAddressToPrinterType(string macAddress)
        {
            // Null, empty or unmatched addresses keep the Common type.
            PrinterType printerType = PrinterType.Common;

            if (!string.IsNullOrEmpty(macAddress))
            {
                // The longer prefix must be tested before the shorter prefix it begins with;
                // otherwise those addresses would fall into the next branch and get a different
                // type.
                if (macAddress.StartsWith("8C:DE:52:DA"))
                {
                    printerType = PrinterType.Common;
                }
                else if (macAddress.StartsWith("00:12:F3") ||
                         macAddress.StartsWith("8C:DE:52") ||
                         macAddress.StartsWith("00:11:62"))
                {
                    printerType = PrinterType.StarMicronics;
                }
                else if (macAddress.StartsWith("00:11:22:33:44:55"))
                {
                    printerType = PrinterType.SunmiTerminal;
                }
                else if (macAddress.StartsWith("00:06:66"))
                {
                    printerType = PrinterType.Intermec;
                }
            }

            return printerType;
        }

        /// <summary>
        /// Matches only the two Ekasa identifiers, by exact string comparison.
        /// </summary>
        public static bool IsEkasaPrinter(string printerMacAddress)
        {
            return printerMacAddress.Equals(EkasaVx675MacAddress) || printerMacAddress.Equals(EkasaA8MacAddress);
        }
    }
}
