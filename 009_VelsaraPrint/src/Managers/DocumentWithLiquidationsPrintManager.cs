/*
 * Builds the printer byte streams for the sections of documents that carry liquidations: the bank
 * account, cash register, final customer, payment symbols and due date blocks, which replace the
 * generic document print manager's versions. Each override starts a fresh byte list and appends
 * localized labels and document values, encoded by Printer.GetBytes and separated by
 * Printer.LineFeed. A section without data returns either nothing or a single line feed, and the
 * issued-by user section is always empty. Derived managers, such as the invoice manager, inherit
 * these blocks and override only what differs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Velsara.Common.Extensions;
using Velsara.Print.Models;
using Velsara.Print.Models.Documents;

namespace Velsara.Print.Managers
{
    /// <summary>
    /// Represents base print manager for documents with liquidations.
    /// </summary>
    public abstract class DocumentWithLiquidationsPrintManager<TPrintableDocument> : DocumentPrintManager<TPrintableDocument>
        where TPrintableDocument : PrintableDocumentWithLiquidations
    {
        #region Protected methods

        /// <summary>
        /// Returns bank account data for printing.
        /// </summary>
        protected override IEnumerable<byte> GetBankAccountData(TPrintableDocument document)
        {
            var list = new List<byte>();

            // With no bank account the section still emits one line feed rather than nothing, so
            // it keeps a blank line in the layout, unlike the cash register and final customer
            // blocks, which vanish entirely.
            if (document.PrintableBankAccount == null)
            {
                list.AddRange(Printer.LineFeed);
                return list;
            }

            // Without an IBAN only the domestic account number is printed; if AccountNo or
            // BankCode is missing the helper returns an empty string, so the label is followed by
            // an empty line.
            if (document.PrintableBankAccount.Iban.IsNullOrEmpty())
            {
                list.AddRange(Printer.GetBytes(GetLocalizedString("AccountNumber")));
                list.AddRange(Printer.LineFeed);
                list.AddRange(Printer.GetBytes(GetBankAccountNumberWithBankCode(document.PrintableBankAccount)));
                list.AddRange(Printer.LineFeed);
            }
            else
            {
                // With an IBAN the domestic number is still printed first, followed by the IBAN,
                // bank name and SWIFT blocks.
                list.AddRange(Printer.GetBytes(GetLocalizedString("AccountNumber")));
                list.AddRange(Printer.LineFeed);
                list.AddRange(
                    Printer.GetBytes(GetBankAccountNumberWithBankCode(document.PrintableBankAccount)));
                list.AddRange(Printer.LineFeed);

                list.AddRange(Printer.GetBytes(GetLocalizedString("Iban")));
                list.AddRange(Printer.LineFeed);
                list.AddRange(Printer.GetBytes(document.PrintableBankAccount.Iban));
                list.AddRange(Printer.LineFeed);

                // Bank and SWIFT values follow their labels on the same line, whereas the account
                // number and IBAN values go on the line below their labels.
                list.AddRange(Printer.GetBytes(GetLocalizedString("Bank")));
                list.AddRange(Printer.GetBytes(document.PrintableBankAccount.BankName));
                list.AddRange(Printer.LineFeed);

                list.AddRange(Printer.GetBytes(GetLocalizedString("Swift")));
                list.AddRange(Printer.GetBytes(document.PrintableBankAccount.Swift));
                list.AddRange(Printer.LineFeed);
            }

            // This trailing line feed separates the block from the next section in both branches.
            list.AddRange(Printer.LineFeed);

            return list;
        }

        /// <summary>
        /// Returns cash register data for printing.
        /// </summary>
        protected override IEnumerable<byte> GetCashRegisterData(TPrintableDocument document)
        {
            var list = new List<byte>();

            // The block is left out completely when there is no cash register or its name is
            // empty.
            if (document.PrintableCashRegister == null || document.PrintableCashRegister.Name.IsNullOrEmpty())
            {
                return Enumerable.Empty<byte>();
            }

            list.AddRange(Printer.GetBytes(GetLocalizedString("CashRegister")));
            list.AddRange(Printer.LineFeed);
            list.AddRange(Printer.GetBytes(document.PrintableCashRegister.Name));
            list.AddRange(Printer.LineFeed);
            list.AddRange(Printer.LineFeed);

            return list;
        }

        /// <summary>
        /// Returns final customer data for printing.
        /// </summary>
        protected override IEnumerable<byte> GetFinalCustomer(TPrintableDocument document)
        {
            var list = new List<byte>();

            // No final customer means no block at all, not even a blank line.
            if (document.PrintableFinalCustomer == null)
            {
                return Enumerable.Empty<byte>();
            }

            list.AddRange(Printer.GetBytes(GetLocalizedString("FinalCustomer")));
            list.AddRange(Printer.LineFeed);

            // Each customer field is printed only when non-empty, so missing fields leave no blank
            // lines; the company name is printed in bold and wrapped by FormatLongString, as the
            // street is.
            if (!String.IsNullOrEmpty(document.PrintableFinalCustomer.CompanyName))
            {
                list.AddRange(Printer.BoldOn);
                list.AddRange(Printer.FormatLongString(document.PrintableFinalCustomer.CompanyName, false));
                list.AddRange(Printer.BoldOff);
                list.AddRange(Printer.LineFeed);
            }

            if (!String.IsNullOrEmpty(document.PrintableFinalCustomer.Division))
            {
                list.AddRange(Printer.GetBytes(document.PrintableFinalCustomer.Division));
                list.AddRange(Printer.LineFeed);
            }

            if (!String.IsNullOrEmpty(document.PrintableFinalCustomer.Name))
            {
                list.AddRange(Printer.GetBytes(document.PrintableFinalCustomer.Name));
                list.AddRange(Printer.LineFeed);
            }

            if (!String.IsNullOrEmpty(document.PrintableFinalCustomer.Street))
            {
                list.AddRange(Printer.FormatLongString(document.PrintableFinalCustomer.Street, false));
                list.AddRange(Printer.LineFeed);
            }

            // Zip and city share one line joined by a single space, printed when either is
            // present; with Zip "11000" and no city the line becomes "11000 ", with a trailing
            // space.
            if (!String.IsNullOrEmpty(document.PrintableFinalCustomer.Zip) ||
                !String.IsNullOrEmpty(document.PrintableFinalCustomer.City))
            {
                list.AddRange(
                    Printer.FormatLongString(
                        document.PrintableFinalCustomer.Zip + Printer.BlankSpace(1, ' ') + document.PrintableFinalCustomer.City, false));
                list.AddRange(Printer.LineFeed);
            }

            // A blank line closes the customer block.
            list.AddRange(Printer.LineFeed);

            return list;
        }

        /// <summary>
        /// Returns logged user data for printing.
        /// </summary>
        protected override IEnumerable<byte> GetIssuedByUserExpandedData(TPrintableDocument document)
        {
            // Overriding with an empty sequence removes the issued-by user block from these
            // documents.
            return Enumerable.Empty<byte>();
        }

        /// <summary>
        /// Returns payment method in shorter version for printing.
        /// </summary>
        protected override IEnumerable<byte> GetPaymentMethodShortVersionData(TPrintableDocument document)
        {
            // Delegates to GetPaymentMethodShortVersionDataLine for the short payment method line.
            return GetPaymentMethodShortVersionDataLine(document);
        }

        /// <summary>
        /// Returns symbols and form data in expanded version for printing.
        /// </summary>
        protected override IEnumerable<byte> GetSymbolsAndReceivedOrderInfoData(TPrintableDocument document)
        {
            // The localized strings are used as format strings that receive the value; EmptyIfNull
            // keeps each label printed with an empty value when a symbol or order number is
            // missing.
            var list = new List<byte>();

            // A leading line feed separates this block from the preceding section.
            list.AddRange(Printer.LineFeed);

            list.AddRange(
                Printer.FormatLongString(
                    String.Format(GetLocalizedString("VariableSymbol"), document.SymVar.EmptyIfNull()), false));
            list.AddRange(Printer.LineFeed);

            list.AddRange(
                Printer.FormatLongString(String.Format(GetLocalizedString("ConstantSymbol"), document.SymConst.EmptyIfNull()), false));
            list.AddRange(Printer.LineFeed);

            list.AddRange(
                Printer.FormatLongString(
                    String.Format(GetLocalizedString("ReceivedOrderNumber"), document.NumberOrder.EmptyIfNull()), false));
            list.AddRange(Printer.LineFeed);

            // The order date is converted by ConvertDateTimeAsPrintableStringString before it is
            // inserted into the format string.
            list.AddRange(
                Printer.FormatLongString(
                    String.Format(GetLocalizedString("ReceivedOrderDate"),
                        ConvertDateTimeAsPrintableStringString(document.DateOrder)), false));
            list.AddRange(Printer.LineFeed);

            return list;
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Joins account number and bank code with a slash, e.g. "123456" and "0800" give
        /// "123456/0800"; if the account or either part is missing it returns an empty string
        /// rather than a half-filled number.
        /// </summary>
        private string GetBankAccountNumberWithBankCode(PrintableBankAccount printableBankAccount)
        {
            if (printableBankAccount == null || printableBankAccount.AccountNo.IsNullOrEmpty() ||
                printableBankAccount.BankCode.IsNullOrEmpty())
            {
                return string.Empty;
            }

            return printableBankAccount.AccountNo + "/" + printableBankAccount.BankCode;

        }

        /// <summary>
        /// Returns due date data for printing.
        /// </summary>
        protected override IEnumerable<byte> GetDateDueData(TPrintableDocument document)
        {
            var list = new List<byte>();

            // Label, one space and formatted due date are written as a single line.
            list.AddRange(Printer.GetBytes(GetLocalizedString("DueDate") + Printer.BlankSpace(1, ' ') + ConvertDateTimeAsPrintableStringString(document.DateDue)));
            list.AddRange(Printer.LineFeed);

            return list;
        }

        #endregion

    }
}
