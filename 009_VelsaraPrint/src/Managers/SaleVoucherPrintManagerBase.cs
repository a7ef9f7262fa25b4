/*
 * Prints sale vouchers. The shared base adds the tax date line only for VAT payer print versions.
 * The concrete manager picks the document title the same way and prints a full payment block with
 * the totals received and returned. That block converts every amount to home currency, sums the
 * amounts, and derives the change through CalculateReturnedAmount, which treats ticket payments
 * specially. The currency label after the paid and returned titles depends on the application
 * locale, and the code throws for any locale other than Czech or English.
 */
using System.Collections.Generic;
using System.Linq;

using Velsara.Common.Extensions;
using Velsara.Print.DataTypes;
using Velsara.Print.Extensions;
using Velsara.Print.Models.Documents;

namespace Velsara.Print.Managers
{
    ///<summary>
    /// Common class for printing sale vouchers.
    ///</summary>
    public abstract class SaleVoucherPrintManagerBase<TPrintableSaleVoucher> : AccountableDocumentPrintManager<TPrintableSaleVoucher>
        where TPrintableSaleVoucher : PrintableSaleVoucher
    {
        protected override IEnumerable<byte> GetDateTaxData(TPrintableSaleVoucher document)
        {
            var retVal = new List<byte>();

            // Non-VAT payer versions omit the tax date entirely by returning an empty sequence.
            if (!IsVatPayerPrintVersion(document))
            {
                return retVal;
            }

            // Prints the label, one space and the formatted tax date on a single line, followed by
            // a line feed.
            retVal.AddRange(Printer.GetBytes(this.GetLocalizedString("PrintVatDate") + Printer.BlankSpace(1, ' ') + ConvertDateTimeAsPrintableStringString(document.DateTax)));
            retVal.AddRange(Printer.LineFeed);
            
            return retVal;
        }
    }

    public class SaleVoucherSaleVoucherPrintManager<TPrintableSaleVoucher> : SaleVoucherPrintManagerBase<TPrintableSaleVoucher>
        where TPrintableSaleVoucher : PrintableSaleVoucher, Models.Interfaces.IPrintableSaleVoucher
    {
        protected override string GetDocumentName(TPrintableSaleVoucher document)
        {
            // The VAT payer print version is titled as a tax document; all others are titled as a
            // plain sale voucher.
            return !IsVatPayerPrintVersion(document) 
                ? this.GetLocalizedString("SaleVoucherNumber")
                : this.GetLocalizedString("PrintTaxDocumentNumber");
        }

        protected override IEnumerable<byte> GetIssuedByUserExpandedData(TPrintableSaleVoucher document)
        {
            // The expanded issuer line is left out of sale vouchers.
            return Enumerable.Empty<byte>();
        }

        protected override IEnumerable<byte> GetPaymentMethodsFullVersionData(TPrintableSaleVoucher printableSaleVoucher)
        {
            var retVal = new List<byte>();

            // Checks for both null and empty, so a voucher without payments prints no totals and
            // no payment rows.
            if (printableSaleVoucher.PaymentTypePrintInfos.IsNullOrEmpty())
            {
                return retVal;
            }

            // All payments are summed in home currency, so foreign currency payments count at
            // their converted value.
            var totalReceivedAmount = printableSaleVoucher.PaymentTypePrintInfos.Sum(x => x.ReceivedAmountInHomeCurrency);

            var titleReceivedAmount = this.GetLocalizedString("Paid") + " " + this.GetHomeCurrencyShortcutByAppLocaleAndPrinterLocale();
            var titleReturnedAmount = this.GetLocalizedString("Returned") + " " + this.GetHomeCurrencyShortcutByAppLocaleAndPrinterLocale();

            // Example: a price of 80 paid with 100 in cash gives 20 returned.
            var returnedAmount = CalculateReturnedAmount(printableSaleVoucher, totalReceivedAmount);

            // Celkem přijato, vráceno
            retVal.AddRange(this.GetLineWithLeftAndRightText(titleReceivedAmount, this.FormatAsNumber(totalReceivedAmount), showRightText: true).GetData());
            retVal.AddRange(Printer.LineFeed);

            retVal.AddRange(this.GetLineWithLeftAndRightText(titleReturnedAmount, this.FormatAsNumber(returnedAmount), showRightText: true).GetData());
            retVal.AddRange(Printer.LineFeed);

            retVal.AddRange(this.PrintLineAndLineFeed());

            // Platební způsob
            retVal.AddRange(this.GetLineWithLeftAndRightText(this.GetLocalizedString("PaymentTitle"), this.GetLocalizedString("AcceptedAmountInCzk"), showRightText: true).GetData());
            retVal.AddRange(Printer.LineFeed);

            // Each row shows the converted home currency amount, not the amount received in the
            // original currency.
            foreach (var paymentAndValue in printableSaleVoucher.PaymentTypePrintInfos)
            {
                var paymentTypeName = this.GetPaymentMethodName(paymentAndValue);
                var formattedReceivedAmount = this.FormatAsNumber(paymentAndValue.ReceivedAmountInHomeCurrency);

                retVal.AddRange(this.GetLineWithLeftAndRightText(paymentTypeName, formattedReceivedAmount, showRightText: true).GetData());
                retVal.AddRange(Printer.LineFeed);
            }

            retVal.AddRange(this.PrintLineAndLineFeed());

            return retVal;
        }

        /// <summary>
        /// Starts from received minus price, which is negative when less than the price was
        /// received. If the voucher flags that change comes from ticket payments, that difference
        /// is returned as is. Otherwise the result is 0 when every payment is a ticket. When
        /// tickets alone exceed the price, the result becomes the sum of the non-ticket payments:
        /// price 100, tickets 120 and cash 50 return 50 rather than 70.
        /// </summary>
        private static decimal CalculateReturnedAmount(TPrintableSaleVoucher printableSaleVoucher, decimal totalAmountReceived)
        {
            var retVal = totalAmountReceived - printableSaleVoucher.TotalPrice;

            if (printableSaleVoucher.IsReturnedAmountCalculatedFromTicketPaymentType)
            {
                return retVal;
            }

            if (printableSaleVoucher.PaymentTypePrintInfos.All(x => x.IsTicketPaymentType()))
            {
                retVal = 0;
            }
            else if (printableSaleVoucher.PaymentTypePrintInfos.Where(x => x.IsTicketPaymentType()).Sum(x => x.ReceivedAmountInHomeCurrency) > printableSaleVoucher.TotalPrice)
            {
                retVal = printableSaleVoucher.PaymentTypePrintInfos.Where(x => !x.IsTicketPaymentType()).Sum(x => x.ReceivedAmountInHomeCurrency);
            }

            return retVal;
        }

        private string GetHomeCurrencyShortcutByAppLocaleAndPrinterLocale()
        {
            // Only two locales are mapped. Any other value throws, so the payment block cannot be
            // produced for that locale.
            switch (this.AlredorApplicationLocaleEnum)
            {
                case Common.Constants.Enums.AlredorApplicationLocaleEnum.Czech:
                    return this.GetLocalizedString("CzechCurrencySymbol");
                case Common.Constants.Enums.AlredorApplicationLocaleEnum.English:
                    return this.GetLocalizedString("CurrencySymbol");
                default:
                    throw new System.Exception($"Cannot map alredor application locale {this.AlredorApplicationLocaleEnum:G} and get home currency shortcut.");
            }
        }
    }
}
