/*
 * Collects details of a print job as App Center event parameters and ends with a Summary entry
 * built from them.
 */
using ralsaLio.Constants;
using Velsara.Print.Constants;
using System.Globalization;

namespace ralsaLio.AppCenter.Params.Event
{
    internal class AppCenterPrintEventParams : AppCenterEventParamsBase
    {
        public AppCenterPrintEventParams(
            PrinterPort printerPort,
            string setName,
            PrintFormat? printFormat,
            bool? isPreview,
            CultureInfo cultureInfo)
        {
            this.Add("PrinterPort", printerPort.ToString("G"));
            this.Add("Set", setName);

            // Null optional values are written as the words "Undefined" or "Unknown", so every key
            // is always present and the Summary keeps the same set of keys.
            string printFormatInformation = printFormat == null ? "Undefined" : printFormat.Value.ToString("G");
            this.Add("PrintFormat", printFormatInformation);

            string isPreviewInformation = isPreview == null ? "Unknown" : isPreview.Value.ToString();
            this.Add("IsPreview", isPreviewInformation);

            // Uses the parent culture's two-letter code, so a regional culture such as cs-CZ is
            // reported as cs; a null culture gives "Unknown".
            this.Add("Language", cultureInfo?.Parent.TwoLetterISOLanguageName ?? "Unknown");

            // Must stay last, because AddSummary includes only the keys already added.
            AddSummary();
        }

        public override AppCenterEvent AppCenterEvent => AppCenterEvent.Print;
    }
}
