/*
 * Prints cash transactions on top of the accountable-document manager. It shows the VAT date only
 * for the VAT-payer print version of a transaction without liquidation, and it drops the expanded
 * issued-by section. The short payment-method section comes from the shared line helper, and the
 * title is either the cash-transaction or the tax-document name.
 */
using System.Linq;

namespace Velsara.Print.Managers
{
    using Velsara.Print.Models;
    using Models.Documents;
    using System.Collections.Generic;

    public class CashTransactionPrintManager : AccountableDocumentPrintManager<PrintableCashTransaction>
    {
        protected override IEnumerable<byte> GetDateTaxData(PrintableCashTransaction document)
        {
            var returnValue = new List<byte>();
            // Either condition returns an empty list, so no VAT date line is printed.
            if (!IsVatPayerPrintVersion(document) || document.IsCashTransactionWithLiquidation)
            {
                return returnValue;
            }

            returnValue.AddRange(Printer.GetBytes($"{GetLocalizedString("PrintVatDate")}{ Printer.BlankSpace(1, ' ')}{ConvertDateTimeAsPrintableStringString(document.DateTax)}"));
            returnValue.AddRange(Printer.LineFeed);

            return returnValue;
        }

        protected override IEnumerable<byte> GetIssuedByUserExpandedData(PrintableCashTransaction document)
        {
            return Enumerable.Empty<byte>();
        }

        protected override IEnumerable<byte> GetPaymentMethodShortVersionData(PrintableCashTransaction document)
        {
            return this.GetPaymentMethodShortVersionDataLine(document);
        }

        protected override string GetDocumentName(PrintableCashTransaction document)
        {
            // A transaction with liquidation always keeps the cash-transaction title, regardless
            // of VAT status.
            if (document.IsCashTransactionWithLiquidation)
            {
                return GetLocalizedString("CashTransactionNumber");
            }

            // The cash-transaction title is used when the company is not a VAT payer and every
            // item has a zero VAT rate; in all other cases the tax-document title is used.
            if (!document.Company.IsVatPayer && !document.Company.IsVatPayer && !document.Items.Any(i => i.VatRate != 0))
            {
                return GetLocalizedString("CashTransactionNumber");
            }

            return GetLocalizedString("PrintTaxDocumentNumber");
        }
    }
}
