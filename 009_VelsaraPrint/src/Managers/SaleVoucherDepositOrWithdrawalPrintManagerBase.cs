/*
 * Builds the printer bytes for cash deposit and withdrawal vouchers by overriding sections of the
 * sale voucher layout. The tax date, issuer, item details, recapitulation and register sections
 * return empty sequences, so the base layout simply drops them. The items section is replaced by a
 * payment table, a bold total, the note and the expanded issuer line. The payment table is
 * rendered through a resolved table generator bound to the current printer, while the other
 * sections use the printer's line helpers directly. The deposit subclass changes only the document
 * title.
 */
using System.Collections.Generic;
using System.Linq;
using Velsara.Common.Util;
using Velsara.Print.DataTypes;
using Velsara.Print.Models;
using Velsara.Print.Models.Documents;
using Velsara.Print.Models.Interfaces;
using Velsara.Print.TextFormatting.Tables;
using Velsara.Print.TextFormatting.Tables.Constants;
using Velsara.Print.TextFormatting.Tables.DataModels;

namespace Velsara.Print.Managers
{
    ///<summary>
    /// Common class for printing deposit or withdrawal <see cref="PrintableSaleVoucher"/> documents.
    ///</summary>
    public abstract class SaleVoucherDepositOrWithdrawalPrintManagerBase<TPrintableSaleVoucher> : SaleVoucherPrintManagerBase<TPrintableSaleVoucher>
        where TPrintableSaleVoucher : PrintableSaleVoucher, IPrintableSaleVoucher
    {
        /// <summary>
        /// Do not print tax date for deposit/withdrawal types of documents.
        /// </summary>
        protected override IEnumerable<byte> GetDateTaxData(TPrintableSaleVoucher document)
        {
            // Overrides the base version, which would otherwise print the tax date for VAT payer
            // documents.
            return Enumerable.Empty<byte>();
        }

        /// <summary>
        /// Do not print issued by user for deposit/withdrawal types of documents.
        /// </summary>
        protected override IEnumerable<byte> GetIssuedByUserData(TPrintableSaleVoucher document)
        {
            // The issuer still appears, through the expanded variant appended at the end of the
            // items section.
            return Enumerable.Empty<byte>();
        }

        /// <summary>
        /// The order here is the printed order: payment rows first, then the total, the note, and
        /// the expanded issuer line last.
        /// </summary>
        protected override IEnumerable<byte> GetItemsSection(TPrintableSaleVoucher document)
        {
            var retVal = new List<byte>();

            retVal.AddRange(this.GetPaymentMethodData(document));
            retVal.AddRange(this.GetTotalPriceData(document));
            retVal.AddRange(this.GetNoteData(document));
            retVal.AddRange(this.GetIssuedByUserExpandedData(document));
            return retVal;
        }
        
        /// <summary>
        /// Item details are not printed, so these vouchers show only payments and a total.
        /// </summary>
        protected override IEnumerable<byte> GetDocumentItemInfos(TPrintableSaleVoucher document)
        {
            return Enumerable.Empty<byte>();
        }

        protected override IEnumerable<byte> GetTotalPriceData(TPrintableSaleVoucher document)
        {
            var retVal = new List<byte>();

            // The localized label sits on the left and the total, formatted by FormatAsNumber, on
            // the right of the same line.
            var totalPriceLine = this.GetLineWithLeftAndRightText(this.GetLocalizedString("TotalPriceInCzk"), this.FormatAsNumber(document.TotalPrice), showRightText: true);

            // Bold wraps only the total line, so the feed and separator that follow print in
            // normal weight.
            retVal.AddRange(Printer.BoldOn);
            retVal.AddRange(totalPriceLine.GetData());
            retVal.AddRange(Printer.BoldOff);

            retVal.AddRange(Printer.LineFeed);
            retVal.AddRange(this.PrintLineAndLineFeed());

            return retVal;
        }

        protected override IEnumerable<byte> GetRecapitulationData(TPrintableSaleVoucher document)
        {
            return Enumerable.Empty<byte>();
        }

        protected override IEnumerable<byte> GetCashierSignatureData()
        {
            var retVal = new List<byte>();

            // Prints the label and then four empty lines beneath it, leaving blank space under the
            // signature label.
            retVal.AddRange(Printer.FormatLongString(this.GetLocalizedString("CashierSignature"), false));
            retVal.AddRange(this.GetEmptyLinesData(4));

            return retVal;
        }

        /// <summary>
        /// Prints one table row per payment with its received amount, and an exchange rate row
        /// beneath it when a foreign rate applies. An empty payment list produces no bytes at all,
        /// not even the header or the separators.
        /// </summary>
        private IEnumerable<byte> GetPaymentMethodData(TPrintableSaleVoucher printableSaleVoucher)
        {
            // Kurz s hodnotou 1 znamená, že nebyla použita žádná cizí měna
            int relativeExchangeRateFaceValue = 1;

            var retVal = new List<byte>();

            // Platební způsob
            if (printableSaleVoucher.PaymentTypePrintInfos.Count == 0)
            {
                return retVal;
            }

            // The generator is initialized with this manager's printer, so table widths follow
            // that printer's row width.
            var tablePrintDataGenerator = AlredorDependencyContainerProvider.Container.Resolve<PrintableTablePrintDataGenerator>().Initialize(this.Printer);

            var tableHeader = PrintableTable.Create().WithFillAvailableWidth(true);
            tableHeader.AddColumn(this.GetLocalizedString("PaymentTitle"), PrintableTableCellAlignmentEnum.Left);
            tableHeader.AddColumn(this.GetLocalizedString("Accepted"), PrintableTableCellAlignmentEnum.Right);

            // The header table keeps the default header row formatting, which the value rows below
            // switch off.
            retVal.AddRange(tablePrintDataGenerator.GeneratePrintData(tableHeader).RawData);

            retVal.AddRange(this.PrintLineAndLineFeed());

            foreach (var paymentAndValue in printableSaleVoucher.PaymentTypePrintInfos)
            {
                var paymentTypeNameAndValueRow = PrintableTable.Create().WithFillAvailableWidth(true);
                paymentTypeNameAndValueRow.IsHeaderRowFormattingUsed = false;
                paymentTypeNameAndValueRow.AddColumn(this.GetPaymentMethodName(paymentAndValue), PrintableTableCellAlignmentEnum.Left);
                // The format "0.00##" keeps two to four decimals: 12.5 prints as 12.50 and 1.23456
                // as 1.2346.
                paymentTypeNameAndValueRow.AddColumn($"{paymentAndValue.ReceivedAmount.ToString("0.00##")}", PrintableTableCellAlignmentEnum.Right);

                retVal.AddRange(tablePrintDataGenerator.GeneratePrintData(paymentTypeNameAndValueRow).RawData);


                // Kurz a množství se vypisuje jen, pokud je kurz zadán a zároveň kurz nemá hodnotu 1 nebo je zadáno množství
                if (paymentAndValue.ExchangeRate.HasValue && (paymentAndValue.ExchangeRate.Value != relativeExchangeRateFaceValue || paymentAndValue.ExchangeRateQuantity != null))
                {
                    var exchangeRateSection = PrintableTable.Create().WithFillAvailableWidth(true);
                    exchangeRateSection.IsHeaderRowFormattingUsed = false;
                    exchangeRateSection.AddColumn(this.GetLocalizedString("ExchangeRateShortVersion"), PrintableTableCellAlignmentEnum.Left);
                    exchangeRateSection.AddColumn($"{paymentAndValue.ExchangeRate.Value:0.000##}", PrintableTableCellAlignmentEnum.Left);
                    exchangeRateSection.AddColumn(this.GetLocalizedString("ExchangeRateQuantityShortVersion"), PrintableTableCellAlignmentEnum.Left);
                    exchangeRateSection.AddColumn($"{paymentAndValue.ExchangeRateQuantity}", PrintableTableCellAlignmentEnum.Right);

                    retVal.AddRange(tablePrintDataGenerator.GeneratePrintData(exchangeRateSection).RawData);
                }
            }

            // Closes the table after the last payment row. The other separator sits under the
            // header.
            retVal.AddRange(this.PrintLineAndLineFeed());

            return retVal;
        }

        protected override IEnumerable<byte> GetRegisterData(TPrintableSaleVoucher document)
        {
            return Enumerable.Empty<byte>();
        }
    }

    /// <summary>
    /// Deposit variant: it keeps all the shared layout and only supplies the document title.
    /// </summary>
    public class SaleVoucherDepositPrintManager<TPrintableSaleVoucher> : SaleVoucherDepositOrWithdrawalPrintManagerBase<TPrintableSaleVoucher>
        where TPrintableSaleVoucher : PrintableSaleVoucher, IPrintableSaleVoucher
    {
        protected override string GetDocumentName(TPrintableSaleVoucher document)
        {
            return this.GetLocalizedString("CashDepositNumber");
        }
    }
}
