/*
 * Builds the printer byte stream for a bill of delivery by overriding section hooks of the generic
 * document print manager. The issued-by, item header, rounding, total price, recapitulation and
 * exchange-rate sections return no bytes, so only a bold goods/quantity caption, the item lines
 * and an optional take-over block are printed. Items that are liquidations from an advance invoice
 * are skipped twice: when measuring unit widths and when printing lines. GetDocumentItemsData
 * measures the widest unit abbreviation once and passes it to every GetItemLine call, so each unit
 * is padded to that width.
 */
using Velsara.Common.Extensions;
using Velsara.Print.Models.Documents;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velsara.Print.Managers
{
    public class BillOfDeliveryPrintManager<TPrintableDocumentBillOfDelivery> : DocumentPrintManager<TPrintableDocumentBillOfDelivery>
          where TPrintableDocumentBillOfDelivery : PrintableDocumentBillOfDelivery
    {
        /// <summary>
        /// The widest unit abbreviation among printed items, so units can be right-aligned. Zero
        /// when every item is an advance-invoice liquidation or
        /// there are no items.
        /// </summary>
        private int GetMaxLengthOfUnitOfMeasurementShort(TPrintableDocumentBillOfDelivery document)
        {
            // Example: units "kg", null and "pcs" give lengths 2, 0 and 3, so the result is 3.
            // DefaultIfEmpty keeps Max from throwing on an empty sequence.
            return document.Items.Where(i => !i.IsLiquidationFromAdvanceInvoice).Select(j => (j.UnitOfMeasurementShort ?? string.Empty).Length).DefaultIfEmpty(0).Max();
        }

        protected override IEnumerable<byte> GetIssuedByUserData(TPrintableDocumentBillOfDelivery document)
        {
            return Enumerable.Empty<byte>();
        }

        protected override IEnumerable<byte> GetTakeOverData(TPrintableDocumentBillOfDelivery document)
        {
            var returnValue = new List<byte>();
            // A blank issuer suppresses the whole block. Otherwise the localized take-over caption
            // is printed, followed by twelve empty lines.
            if (document.Issuer.IsNullOrWhiteSpace())
            {
                return returnValue;
            }

            returnValue.AddRange(Printer.FormatLongString(GetLocalizedString("TakeOver"), false));
            returnValue.AddRange(this.GetEmptyLinesData(12));

            return returnValue;
        }

        protected override IEnumerable<byte> GetDocumentItemCaptionData(TPrintableDocumentBillOfDelivery document)
        {
            var returnValue = new List<byte>();
            // Puts both captions on one line, with the helper's filler between them, and wraps the
            // line in bold on/off codes.
            var textLine = GetLineWithLeftAndRightText(GetLocalizedString("Goods"), GetLocalizedString("Quantity"), true);
            returnValue.AddRange(Printer.BoldOn);
            returnValue.AddRange(textLine.LeftTextInBytes);
            returnValue.AddRange(textLine.BlankSpaceSizeBetweenTextsInBytes);
            returnValue.AddRange(textLine.RightTextInBytes);
            returnValue.AddRange(Printer.BoldOff);
            returnValue.AddRange(Printer.LineFeed);

            return returnValue;
        }

        protected override IEnumerable<byte> GetDocumentItemHeaderData(TPrintableDocumentBillOfDelivery document)
        {
            return Enumerable.Empty<byte>();
        }

        protected override IEnumerable<byte> GetDocumentItemsData(TPrintableDocumentBillOfDelivery document)
        {  

            // The width is computed before the per-item projection so that every line pads its
            // unit to the same value.
            int maxLengthOfUnitOfMeasurement = this.GetMaxLengthOfUnitOfMeasurementShort(document);
            return document.Items.Where(i => !i.IsLiquidationFromAdvanceInvoice).SelectMany(j => this.GetItemLine(document, j, maxLengthOfUnitOfMeasurement)).ToList();            
        }

        private IEnumerable<byte> GetItemLine(TPrintableDocumentBillOfDelivery document, Models.PrintableDocumentItem printableDocumentItem, int maxLengthUnitOfMeasurement)
        {
            var returnValue = new List<byte>();
            var printableDocumentItemText = (printableDocumentItem.Text as string).EmptyIfNull();            
            // A one-space prefix marks complet/suite items. The item code is appended only when
            // the document asks for template codes.
            string beginning = (printableDocumentItem.IsCompletOrSuiteItem ? " " : string.Empty) + (document.IsItemTemplateCodePrinted ? (printableDocumentItem.Code as string).EmptyIfNull() : string.Empty);

            var notes = document.IsDocumentItemNotePrinted ? (printableDocumentItem.Note as string).EmptyIfNull() : string.Empty;            
            // The leading space makes the colon added later read "A1: Nail" for beginning "A1" and
            // text "Nail".
            var text = printableDocumentItem.IsCompletOrSuiteItem ? this.GetCompleteOrSuitItemText(printableDocumentItemText) : (beginning.Length > 0 ? " " : string.Empty) + printableDocumentItemText;
            // The quantity keeps at most two decimals and has group separators under the current
            // culture. For example, 1234.5 becomes " 1,234.5".
            var quantityData = $" {printableDocumentItem.Quantity:#,0.##}";
            var unitOfMeasurementShort = this.GetUnitOfMeasurementShortAsTextWithBlankSpacePrefix(maxLengthUnitOfMeasurement, printableDocumentItem.UnitOfMeasurementShort);

           

            // A beginning that is only the one-space complet prefix trims to empty, so no colon is
            // added.
            string textPart = beginning.Trim().Length > 0 ? beginning + ":" + text : text;
            string textLine = string.Empty;

            // Notes join with ", " unless the text is blank or ends with ": ". For example, code
            // "A1" with empty text gives "A1: ", and note "x" then yields "A1: x".
            if (textPart.IsNullOrWhiteSpace())
            {
                textLine = textPart + notes;
            }
            else if (textPart.EndsWith(": "))
            {
                textLine = textPart + notes;
            }
            else
            {
                textLine = textPart + (notes.IsNullOrEmpty() ? string.Empty : ", " + notes);
            }

            string rightData = quantityData + " " + unitOfMeasurementShort;
            // The quantity column is left empty for text items with zero quantity and for
            // documents flagged IsCompletOrSuite. IsCompletOrSuite is a different flag from
            // IsCompletOrSuiteItem.
            if ((printableDocumentItem.IsTextItem && printableDocumentItem.Quantity == decimal.Zero) || printableDocumentItem.IsCompletOrSuite)
            {
                rightData = string.Empty;
            }

            var textLineWithLeftAndRightText = GetLineWithLeftAndRightText(textLine, rightData, true);
            // Only the left text is bold, and only for items that are not complet/suite items.
            if (!printableDocumentItem.IsCompletOrSuiteItem)
            {
                returnValue.AddRange(Printer.BoldOn);
            }
            returnValue.AddRange(textLineWithLeftAndRightText.LeftTextInBytes);
            if (!printableDocumentItem.IsCompletOrSuiteItem)
            {
                returnValue.AddRange(Printer.BoldOff);
            }
            returnValue.AddRange(textLineWithLeftAndRightText.BlankSpaceSizeBetweenTextsInBytes);
            returnValue.AddRange(textLineWithLeftAndRightText.RightTextInBytes);
            returnValue.AddRange(Printer.LineFeed);

            return returnValue;
        }

        private string GetUnitOfMeasurementShortAsTextWithBlankSpacePrefix(int maxLengthUnitOfMeasurement, string unitOfMeasurementShort)
        {
            var printedData = (unitOfMeasurementShort as string).EmptyIfNull();
            // Left-pads to the shared width. With a width of 3, "kg" gets one space, so the right
            // side reads " 5  kg".
            return Printer.BlankSpace((maxLengthUnitOfMeasurement - printedData.Length), ' ') + printedData;
        }

        protected override IEnumerable<byte> GetRoundingData(TPrintableDocumentBillOfDelivery document)
        {
            return Enumerable.Empty<byte>();
        }

        protected override IEnumerable<byte> GetTotalPriceData(TPrintableDocumentBillOfDelivery document)
        {
            return Enumerable.Empty<byte>();
        }

        protected override IEnumerable<byte> GetRecapitulationData(TPrintableDocumentBillOfDelivery document)
        {
            return Enumerable.Empty<byte>();
        }

        protected override IEnumerable<byte> GetExchangeRateAndExchangeRateQuantityData(TPrintableDocumentBillOfDelivery document)
        {
            return Enumerable.Empty<byte>();
        }
    }
}
