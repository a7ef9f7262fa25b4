using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;

using Velsara.Common.Constants.Enums;
using Velsara.Common.Extensions;
using Velsara.Common.Interfaces;
using Velsara.Print.Printers;
using Velsara.Print.Resources;

namespace Velsara.Print.Managers
{
    /// <summary>
    /// Class that provide a communication with a printer
    /// </summary>
    public abstract class BasePrintManager<TDataContainer> : IPrintManager<TDataContainer> where TDataContainer : IPrintDataContainer
    {
        private CultureInfo receiptReportCultureInfo;
        private ResourceManager receiptReportResourceManager;

        public BasePrinter Printer { get; set; }
        /// <summary>
        /// Falls back to the current culture until Init sets one. The value is cached on first
        /// read, so a later change of the current culture is ignored.
        /// </summary>
        protected CultureInfo ReceiptReportCultureInfo => receiptReportCultureInfo ?? (receiptReportCultureInfo = CultureInfo.CurrentCulture);
        public AlredorApplicationLocaleEnum AlredorApplicationLocaleEnum { get; set; }
        /// <summary>
        /// The resource manager is resolved once and then reused.
        /// </summary>
        protected ResourceManager ReceiptReportResourceManager => receiptReportResourceManager ?? (receiptReportResourceManager = ReceiptReportStrings.ResourceManager);
        /// <summary>
        /// Format decimal value as a number string in czech format
        /// </summary>
        protected string FormatAsNumber(decimal value)
        {
            // Always uses the Czech number format, whatever culture is set by Init.
            return value.ToCzString();
        }
        /// <summary>
        /// Call this before printing so that localized strings use the right culture. A null
        /// culture falls back to the current culture on the next read.
        /// </summary>
        public void Init(CultureInfo cultureInfo, AlredorApplicationLocaleEnum alredorApplicationLocaleEnum)
        {
            receiptReportCultureInfo = cultureInfo;
            AlredorApplicationLocaleEnum = alredorApplicationLocaleEnum;
        }
        protected string GetLocalizedString(string resource)
        {
            // Returns null when the key is missing. String concatenation then yields only the
            // remaining parts.
            return ReceiptReportResourceManager.GetString(resource, ReceiptReportCultureInfo);
        }
        /// <summary>
        /// Format of czech culture
        /// </summary>
        public static string ConvertDateTimeAsPrintableStringString(DateTime? dateTime)
        {
            // A null date prints as an empty string. The pattern is fixed, but the date separator
            // still comes from the current culture.
            return dateTime?.ToString("dd.MM.yyyy") ?? string.Empty;
        }
        /// <summary>
        /// Format of czech culture
        /// </summary>
        public static string ConvertDateTimeAsPrintableStringString(DateTime dateTime)
        {
            return dateTime.ToString("dd.MM.yyyy");
        }
        /// <summary>
        /// Format of czech culture
        /// </summary>
        public static string ConvertDateTimeAsPrintableStringString(DateTimeOffset dateTime)
        {
            return dateTime.ToString("dd.MM.yyyy");
        }
        /// <summary>
        /// Get line feed after printed line based on printer type
        /// </summary>
        public IEnumerable<byte> PrintLineAndLineFeed()
        {
            var lineData = new List<byte>();
            lineData.AddRange(Printer.GetBytes(Printer.PrintLine()));
            lineData.AddRange(Printer.LineFeed);

            return lineData;
        }
        /// <summary>
        /// Get line feed data for an empty lines
        /// </summary>
        public IEnumerable<byte> GetEmptyLinesData(int numberEmptyLine)
        {
            var lineData = new List<byte>();
            // Zero or a negative count gives an empty sequence.
            if (numberEmptyLine <= 0)
            {
                return lineData;
            }

            for (var i = 0; i < numberEmptyLine; i++)
            {
                lineData.AddRange(Printer.LineFeed);
            }

            return lineData;
        }
        /// <summary>
        /// Get data to be sent to the printer
        /// </summary>
        public abstract IEnumerable<byte> GetPrintableData(TDataContainer dataContainer);
    }
}
