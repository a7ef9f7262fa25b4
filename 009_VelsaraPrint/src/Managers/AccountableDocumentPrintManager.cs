/*
 * Builds the byte data for two sections of an accountable document, the VAT date line and the EET
 * block, overriding hooks of DocumentPrintManager. Each method fills a local byte list with
 * localized labels joined to values by one space, encoded by Printer.GetBytes or FormatLongString
 * and ended with Printer.LineFeed. Each returns an empty sequence rather than null when its
 * section does not apply.
 */
using System.Collections.Generic;
using System.Linq;

using Velsara.Print.Models;
using Velsara.Print.Models.Documents;

namespace Velsara.Print.Managers
{
    public class AccountableDocumentPrintManager<TDataContainer> : DocumentPrintManager<TDataContainer> where TDataContainer : PrintableAccountableDocument
    {
        protected override IEnumerable<byte> GetDateTaxData(TDataContainer document)
        {
            var lineData = new List<byte>();

            // Documents not in the VAT payer print version get no tax date line.
            if (!IsVatPayerPrintVersion(document))
            {
                return lineData;
            }

            // The DateTimeOffset overload prints only day, month and year.
            lineData.AddRange(Printer.GetBytes(GetLocalizedString("PrintVatDate") + Printer.BlankSpace(1, ' ') + ConvertDateTimeAsPrintableStringString(document.Date)));
            lineData.AddRange(Printer.LineFeed);

            return lineData;
        }
        protected override IEnumerable<byte> GetEetData(TDataContainer document)
        {
            var lineData = new List<byte>();
            // Without EET data no EET block is printed at all.
            if (document.EetData == null)
            {
                return Enumerable.Empty<byte>();
            }

            lineData.AddRange(Printer.GetBytes(GetLocalizedString("PrintEETSaleMode") + Printer.BlankSpace(1, ' ')));
            lineData.AddRange(Printer.GetBytes(GetEetSaleMode(document.EetData)));
            lineData.AddRange(Printer.LineFeed);

            if (document.EetData.SaleDate.HasValue) {
                lineData.AddRange(Printer.GetBytes(GetLocalizedString("PrintEETSaleDate") + Printer.BlankSpace(1, ' ')));
                // Unlike the VAT date, the sale date includes the time down to seconds.
                lineData.AddRange(Printer.GetBytes(document.EetData.SaleDate.Value.ToString("dd.MM.yyyy HH:mm:ss")));
                lineData.AddRange(Printer.LineFeed);
            }

            if (document.EetData.BusinessPremisesId.HasValue)
            {
                var eetBusPremData = GetLocalizedString("PrintEETBusinessPremises") + Printer.BlankSpace(1, ' ') + document.EetData.BusinessPremisesId.ToString();
                // With a cash register id, the premises text ends in a space instead of a line
                // feed, so the cash register text below joins it on one line: premises 11 and
                // register R1 print as one line ending in 11, a space, the register label and R1.
                if (!string.IsNullOrEmpty(document.EetData.CashRegisterId))
                {
                    eetBusPremData += Printer.BlankSpace(1,' ');
                    lineData.AddRange(Printer.GetBytes(eetBusPremData));
                }
                else
                {
                    lineData.AddRange(Printer.GetBytes(eetBusPremData));
                    lineData.AddRange(Printer.LineFeed);
                }
            }

            if (!string.IsNullOrEmpty(document.EetData.CashRegisterId))
            {
                lineData.AddRange(Printer.GetBytes(GetLocalizedString("PrintEETCashRegister") + Printer.BlankSpace(1, ' ') + document.EetData.CashRegisterId));
                lineData.AddRange(Printer.LineFeed);
            }

            if (!string.IsNullOrEmpty(document.EetData.TaxPayerSecurityCode))
            {
                lineData.AddRange(Printer.FormatLongString(GetLocalizedString("PrintBKP") + Printer.BlankSpace(1, ' ') + document.EetData.TaxPayerSecurityCode, false));
                lineData.AddRange(Printer.LineFeed);
            }

            // Only one of the two codes is printed: the signature code appears only when the
            // fiscal identification code is empty.
            if (!string.IsNullOrEmpty(document.EetData.FiscalIdentificationCode))
            {
                lineData.AddRange(Printer.FormatLongString(GetLocalizedString("PrintFic") + Printer.BlankSpace(1, ' ') + document.EetData.FiscalIdentificationCode, false));
                lineData.AddRange(Printer.LineFeed);
            }
            else if (!string.IsNullOrEmpty(document.EetData.TaxPayerSignatureCode))
            {
                lineData.AddRange(Printer.FormatLongString(GetLocalizedString("PrintPKP") + Printer.BlankSpace(1, ' ') + document.EetData.TaxPayerSignatureCode, false));
                lineData.AddRange(Printer.LineFeed);
            }

            return lineData;
        }
        /// <summary>
        /// Picks the localized simplified or common sale mode text.
        /// </summary>
        protected string GetEetSaleMode(PrintableEetData eetData)
        {
            return eetData.IsSimplifiedSaleMode ? GetLocalizedString("SimplifiedSaleMode") : GetLocalizedString("CommonSaleMode");
        }
    }
}
