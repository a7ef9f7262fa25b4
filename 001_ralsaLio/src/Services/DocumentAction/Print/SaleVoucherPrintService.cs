/*
 * Supplies two sale voucher report variants, Czech and English, and builds a
 * SaleVoucherPrintContainer from the document and the chosen culture. The base class handles
 * selection and export.
 */
using System.Collections.Generic;
using ralsaLio.Models;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Models.PrintContainers.Documents;
using ralsaLio.Resources;
using ralsaLio.Utils;

namespace ralsaLio.Services.DocumentAction.Print
{
    public class SaleVoucherPrintService : DocumentPrintServiceBase<Document, DocumentItem, SaleVoucherPrintConfiguration>
    {
        /// <summary>
        /// Only the culture is taken from the configuration.
        /// </summary>
        protected override IPrintable GetPrintable(SaleVoucherPrintConfiguration printConfiguration, Document document)
        {
            return new SaleVoucherPrintContainer(document, 
                printConfiguration.CultureInfo);
        }

        /// <summary>
        /// The yield order, Czech first, sets the button order in the report action sheet.
        /// </summary>
        protected override IEnumerable<SaleVoucherPrintConfiguration> GetPrintReport()
        {
            yield return new SaleVoucherPrintConfiguration
            {
                PrintSetName = Strings.SaleVoucher,
                CultureInfo = CultureInfoHelper.CzechCultureInfo,
            };

            yield return new SaleVoucherPrintConfiguration
            {
                PrintSetName = Strings.SaleVoucherInEnglish,
                CultureInfo = CultureInfoHelper.EnglishCultureInfo,
            };
        }
    }
}
