/*
 * Builds the byte stream for a printed sales document on a fixed-width character printer.
 * GetPrintableData joins a header, an items section and a footer. Each section is made from many
 * small builders that mix control sequences from the inherited Printer (bold, line feed, cut,
 * drawer) with encoded text. Most builders are virtual, and many return nothing here, so derived
 * managers choose content by overriding them. Padding and wrapping depend on
 * Printer.NumberOfCharsPrintedOnRow. Building the header and item lines changes the document: its
 * name, item visibility flags and zero quantities.
 */
using Velsara.Print.DataTypes;
using Velsara.Print.Extensions;
using Velsara.Print.Models;
using Velsara.Print.Models.Documents;
using Velsara.Print.Models.Interfaces;
using Velsara.Print.Resources;
using Velsara.Print.TextFormatting.Tables;
using Velsara.Print.TextFormatting.Tables.Constants;
using Velsara.Print.TextFormatting.Tables.DataModels;
using System;
using System.Collections.Generic;
using System.Linq;
using Velsara.Common.Extensions;
using Velsara.Common.Util;

namespace Velsara.Print.Managers
{
    /// <summary>
    /// Generic over the concrete document type, so overrides can read type-specific fields without
    /// casting. All layout work happens by appending bytes to per-section lists that are
    /// concatenated in call order.
    /// </summary>
    public abstract class DocumentPrintManager<TDataContainer> : BasePrintManager<TDataContainer> where TDataContainer : PrintableDocument
    {
        /// <summary>
        /// Get document print data
        /// </summary>
        /// <returns> Document print data </returns>
        public override IEnumerable<byte> GetPrintableData(TDataContainer document)
        {
            var printableData = new List<byte>();
            printableData.AddRange(GetHeaderSection(document));
            printableData.AddRange(GetItemsSection(document));
            printableData.AddRange(GetFooterSection(document));
            return printableData;
        }

        /// <summary>
        /// Initialization comes first so its commands precede every text byte. The title, dates,
        /// issuer, supplier and partner blocks follow, then the free document text. The
        /// order-number, due, tax and registration date, symbols and final-customer steps produce
        /// nothing here and gain content only through overrides.
        /// </summary>
        protected virtual IEnumerable<byte> GetHeaderSection(TDataContainer document)
        {
            var printableData = new List<byte>();
            printableData.AddRange(GetPrinterInitialization());
            printableData.AddRange(GetHeadLineWithDocumentNameAndDocumentNumber(document));
            printableData.AddRange(GetNumberOrder(document));
            printableData.AddRange(GetDateData(document));
            printableData.AddRange(GetDateDueData(document));
            printableData.AddRange(GetDateTaxData(document));
            printableData.AddRange(GetDateRegistrationData(document));
            printableData.AddRange(GetIssuedByUserData(document));
            printableData.AddRange(GetSymbolsAndReceivedOrderInfoData(document));
            printableData.AddRange(GetCompanyTextData(document));
            printableData.AddRange(GetCompanyInfo(document));
            printableData.AddRange(GetBusinessPartnerInfo(document));
            printableData.AddRange(GetFinalCustomer(document));
            printableData.AddRange(GetDocumentText(document));
            return printableData;
        }

        /// <summary>
        /// Lays out the item table, then rounding and total, a separator rule, then payment, note,
        /// recapitulation, the optional exchange-rate table, the expanded issuer block and
        /// take-over data.
        /// </summary>
        protected virtual IEnumerable<byte> GetItemsSection(TDataContainer document)
        {
            var printableData = new List<byte>();
            printableData.AddRange(GetDocumentItemInfos(document));
            printableData.AddRange(GetRoundingData(document));
            printableData.AddRange(GetTotalPriceData(document));
            printableData.AddRange(PrintLineAndLineFeed());
            printableData.AddRange(GetPaymentMethodsFullVersionData(document));
            printableData.AddRange(GetNoteData(document));
            printableData.AddRange(GetRecapitulationData(document));
            printableData.AddRange(GetQuantificationVatInfoData());

            // Only foreign-currency documents get the rate table. The called method also returns
            // nothing when ExchangeRate has no value.
            if (document.IsDocumentInForeignCurrency)
            {
                printableData.AddRange(GetExchangeRateAndExchangeRateQuantityData(document));
            }

            printableData.AddRange(GetIssuedByUserExpandedData(document));
            printableData.AddRange(GetTakeOverData(document));

            return printableData;
        }

        /// <summary>
        /// Document-related footer blocks come first. They are followed by NumberOfAppendedLines
        /// blank lines and then the optional cut and cash drawer commands, in that order, at the
        /// very end of the stream.
        /// </summary>
        protected virtual IEnumerable<byte> GetFooterSection(TDataContainer document)
        {
            var printableData = new List<byte>();
            printableData.AddRange(GetReverseChargeData(document));
            printableData.AddRange(GetPaymentMethodShortVersionData(document));
            printableData.AddRange(GetBankAccountData(document));
            printableData.AddRange(GetCashRegisterData(document));
            printableData.AddRange(GetEetData(document));
            printableData.AddRange(GetRegisterData(document));
            printableData.AddRange(GetNoticeData(document));

            // document.Company is dereferenced without a check, as in the header builders. A null
            // or empty footer prints nothing; otherwise the footer gets one line feed before it
            // and two after it.
            if (!string.IsNullOrEmpty(document.Company.Footer))
            {
                printableData.AddRange(Printer.LineFeed);
                printableData.AddRange(Printer.FormatLongString(document.Company.Footer));
                printableData.AddRange(Printer.LineFeed);
                printableData.AddRange(Printer.LineFeed);
            }

            printableData.AddRange(GetCashierSignatureData());

            // A count of zero or less adds no lines.
            for (int i = 0; i < Printer.NumberOfAppendedLines; i++)
            {
                printableData.AddRange(Printer.LineFeed);
            }

            if (Printer.IsPaperCut)
            {
                printableData.AddRange(Printer.CutPaper);
            }

            if (Printer.IsCashDrawerOpened)
            {
                printableData.AddRange(Printer.OpenCashDrawer);
            }

            return printableData;
        }

        /// <summary>
        /// Chooses the VAT layout. It is true for a VAT-paying company, and also for a non-payer
        /// when at least one item has a nonzero VatRate. Example: a non-payer with one item at rate
        /// 1 gets true. The caption, item header, item VAT column and recapitulation all call this
        /// method, so they switch together.
        /// </summary>
        protected static bool IsVatPayerPrintVersion(TDataContainer document)
        {
            return document.Company.IsVatPayer || document.Items.Any(x => x.VatRate != 0);
        }

        /// <summary>
        /// PrinterInit followed by CharSet. GetHeaderSection calls this first so both precede any
        /// text.
        /// </summary>
        protected IEnumerable<byte> GetPrinterInitialization()
        {
            var printableData = new List<byte>();
            printableData.AddRange(Printer.PrinterInit);
            printableData.AddRange(Printer.CharSet);
            return printableData;
        }

        /// <summary>
        /// Computes the title and writes it back into document.DocumentName before measuring it, so
        /// code running later sees the resolved name. Name and number share one bold line when they
        /// fit in a row; otherwise each gets its own line.
        /// </summary>
        protected IEnumerable<byte> GetHeadLineWithDocumentNameAndDocumentNumber(TDataContainer document)
        {
            var printableData = new List<byte>();
            document.DocumentName = GetDocumentName(document);

            // A null or empty number counts as length zero, so only the name and separating space
            // are measured.
            var documentNumberLength = string.IsNullOrEmpty(document.DocumentNumber) ? 0 : document.DocumentNumber.Length;
            // Example with a 32-char row: name 7 + space 1 + number 8 = 16 fits on one row. A
            // 25-char name with the same number needs 34 characters and goes on two rows.
            var printOnTwoRows = Printer.NumberOfCharsPrintedOnRow < (document.DocumentName.Length + 1 + documentNumberLength);

            printableData.AddRange(Printer.LineFeed);
            printableData.AddRange(Printer.BoldOn);

            if (printOnTwoRows)
            {
                printableData.AddRange(Printer.FormatLongString(document.DocumentName));
                printableData.AddRange(Printer.LineFeed);
                printableData.AddRange(Printer.FormatLongString(document.DocumentNumber));
            }
            else
            {
                printableData.AddRange(Printer.FormatLongString(document.DocumentName + Printer.BlankSpace(1) + document.DocumentNumber));
            }

            printableData.AddRange(Printer.BoldOff);
            printableData.AddRange(Printer.LineFeed);

            return printableData;
        }

        /// <summary>
        /// Default title is the resource under "DocumentNumber"; overrides supply document-specific
        /// titles used by the headline.
        /// </summary>
        protected virtual string GetDocumentName(TDataContainer document)
        {
            return GetLocalizedString("DocumentNumber");
        }

        protected virtual IEnumerable<byte> GetNumberOrder(TDataContainer document)
        {
            return Enumerable.Empty<byte>();
        }

        /// <summary>
        /// Label, one space, then the date as converted by ConvertDateTimeAsPrintableStringString.
        /// The text is written with GetBytes rather than FormatLongString.
        /// </summary>
        protected virtual IEnumerable<byte> GetDateData(TDataContainer document)
        {
            var printableData = new List<byte>();
            printableData.AddRange(Printer.GetBytes(GetLocalizedString("Date") + Printer.BlankSpace(1) + ConvertDateTimeAsPrintableStringString(document.Date)));
            printableData.AddRange(Printer.LineFeed);
            return printableData;
        }

        protected virtual IEnumerable<byte> GetDateTaxData(TDataContainer document)
        {
            return Enumerable.Empty<byte>();
        }

        protected virtual IEnumerable<byte> GetDateDueData(TDataContainer document)
        {
            return Enumerable.Empty<byte>();
        }

        protected virtual IEnumerable<byte> GetDateRegistrationData(TDataContainer document)
        {
            return Enumerable.Empty<byte>();
        }

        /// <summary>
        /// Nothing is printed when Issuer is null, empty or whitespace. The "Issuer" resource acts
        /// as a format string whose {0} receives the issuer. IssuerUserName follows on its own line
        /// only when IsEmailOnInvoicePrinted is set.
        /// </summary>
        protected virtual IEnumerable<byte> GetIssuedByUserData(TDataContainer document)
        {
            var printableData = new List<byte>();

            if (document.Issuer.IsNullOrWhiteSpace())
            {
                return printableData;
            }

            printableData.AddRange(Printer.FormatLongString(string.Format(GetLocalizedString("Issuer"), document.Issuer)));
            printableData.AddRange(Printer.LineFeed);

            if (document.IsEmailOnInvoicePrinted)
            {
                printableData.AddRange(Printer.FormatLongString(document.IssuerUserName));
                printableData.AddRange(Printer.LineFeed);
            }

            return printableData;
        }

        protected virtual IEnumerable<byte> GetSymbolsAndReceivedOrderInfoData(TDataContainer document)
        {
            return Enumerable.Empty<byte>();
        }

        /// <summary>
        /// Consulted by GetRecapitulationData. Returning false suppresses the
        /// "CompanyIsNotVatPayer" notice for documents that do not use the VAT layout.
        /// </summary>
        protected virtual bool IsCompanyIsNotVatPayerPrintAllowed()
        {
            return true;
        }

        /// <summary>
        /// Company text followed by two line feeds, which leaves a blank line. A null or empty text
        /// is skipped entirely.
        /// </summary>
        protected IEnumerable<byte> GetCompanyTextData(TDataContainer document)
        {
            var printableData = new List<byte>();

            if (string.IsNullOrEmpty(document.Company.Text))
            {
                return printableData;
            }

            printableData.AddRange(Printer.FormatLongString(document.Company.Text));
            printableData.AddRange(Printer.LineFeed);
            printableData.AddRange(Printer.LineFeed);

            return printableData;
        }

        /// <summary>
        /// The whole supplier block depends on Company.Name. Without a name, no other company field
        /// is printed. Each optional field gets its own line only when it is non-empty, and the
        /// block ends with an extra line feed.
        /// </summary>
        protected IEnumerable<byte> GetCompanyInfo(TDataContainer document)
        {
            var printableData = new List<byte>();

            if (!string.IsNullOrEmpty(document.Company.Name))
            {
                printableData.AddRange(Printer.LineFeed);
                printableData.AddRange(Printer.GetBytes(GetLocalizedString("PrintSupplier")));
                printableData.AddRange(Printer.LineFeed);
                printableData.AddRange(Printer.BoldOn);
                printableData.AddRange(Printer.FormatLongString(document.Company.Name));
                printableData.AddRange(Printer.BoldOff);
                printableData.AddRange(Printer.LineFeed);
                // Argument order is tax number first, identification number second, matching the
                // callee's signature.
                printableData.AddRange(GetIdentificationAndTaxIdentificationData(document.Company.TaxIdentificationNumber, document.Company.IdentificationNumber));

                if (!string.IsNullOrEmpty(document.Company.Street))
                {
                    // Street and number are joined by one space; an empty Number leaves a trailing
                    // space.
                    printableData.AddRange(Printer.FormatLongString(document.Company.Street + Printer.BlankSpace(1) + document.Company.Number));
                    printableData.AddRange(Printer.LineFeed);
                }

                // Either part triggers the line. Example: zip "12345" with empty city prints
                // "12345 " with a trailing space.
                if (!string.IsNullOrEmpty(document.Company.Zip) || !string.IsNullOrEmpty(document.Company.City))
                {
                    printableData.AddRange(Printer.FormatLongString(document.Company.Zip + Printer.BlankSpace(1) + document.Company.City));
                    printableData.AddRange(Printer.LineFeed);
                }

                if (!string.IsNullOrEmpty(document.Company.Phone))
                {
                    printableData.AddRange(Printer.FormatLongString(GetLocalizedString("PrintSupplierPhone") + Printer.BlankSpace(1) + document.Company.Phone));
                    printableData.AddRange(Printer.LineFeed);
                }

                if (!string.IsNullOrEmpty(document.Company.MobilePhone))
                {
                    printableData.AddRange(Printer.FormatLongString(GetLocalizedString("PrintSupplierMobile") + Printer.BlankSpace(1) + document.Company.MobilePhone));
                    printableData.AddRange(Printer.LineFeed);
                }

                if (!string.IsNullOrEmpty(document.Company.Fax))
                {
                    printableData.AddRange(Printer.FormatLongString(GetLocalizedString("PrintSupplierFax") + Printer.BlankSpace(1) + document.Company.Fax));
                    printableData.AddRange(Printer.LineFeed);
                }

                if (!string.IsNullOrEmpty(document.Company.Email))
                {
                    printableData.AddRange(Printer.FormatLongString(document.Company.Email));
                    printableData.AddRange(Printer.LineFeed);
                }

                if (!string.IsNullOrEmpty(document.Company.Web))
                {
                    printableData.AddRange(Printer.FormatLongString(document.Company.Web));
                    printableData.AddRange(Printer.LineFeed);
                }

                // The cash box address and contacts are printed only inside the business-premises
                // block, so they are skipped when BusinessPremises is empty.
                if (!string.IsNullOrEmpty(document.Company.BusinessPremises))
                {
                    printableData.AddRange(Printer.LineFeed);
                    printableData.AddRange(Printer.GetBytes(GetLocalizedString("PrintSupplierBusinessPremises")));
                    printableData.AddRange(Printer.LineFeed);
                    printableData.AddRange(Printer.FormatLongString(document.Company.BusinessPremises));
                    printableData.AddRange(Printer.LineFeed);

                    if (!string.IsNullOrEmpty(document.Company.CashBoxStreet))
                    {
                        printableData.AddRange(Printer.FormatLongString(document.Company.CashBoxStreet));
                        printableData.AddRange(Printer.LineFeed);
                    }

                    // Built piecewise so a missing zip leaves no leading space. Zip "12345" with
                    // city "Town" gives "12345 Town", city alone gives "Town", and zip alone gives
                    // "12345 ".
                    var cashBoxZipAndCity = string.Empty;

                    if (!string.IsNullOrEmpty(document.Company.CashBoxZip))
                    {
                        cashBoxZipAndCity = cashBoxZipAndCity + document.Company.CashBoxZip + Printer.BlankSpace(1);
                    }

                    if (!string.IsNullOrEmpty(document.Company.CashBoxCity))
                    {
                        cashBoxZipAndCity += document.Company.CashBoxCity;
                    }

                    if (!string.IsNullOrEmpty(cashBoxZipAndCity))
                    {
                        printableData.AddRange(Printer.FormatLongString(cashBoxZipAndCity));
                        printableData.AddRange(Printer.LineFeed);
                    }

                    if (!string.IsNullOrEmpty(document.Company.CashBoxPhone))
                    {
                        printableData.AddRange(Printer.FormatLongString(GetLocalizedString("PrintSupplierPhone") + Printer.BlankSpace(1) + document.Company.CashBoxPhone));
                        printableData.AddRange(Printer.LineFeed);
                    }

                    if (!string.IsNullOrEmpty(document.Company.CashBoxMobilPhone))
                    {
                        printableData.AddRange(Printer.FormatLongString(GetLocalizedString("PrintSupplierMobile") + Printer.BlankSpace(1) + document.Company.CashBoxMobilPhone));
                        printableData.AddRange(Printer.LineFeed);
                    }

                    if (!string.IsNullOrEmpty(document.Company.CashBoxEmail))
                    {
                        printableData.AddRange(Printer.FormatLongString(document.Company.CashBoxEmail));
                        printableData.AddRange(Printer.LineFeed);
                    }
                }

                printableData.AddRange(Printer.LineFeed);
            }

            return printableData;
        }

        /// <summary>
        /// The partner block is printed only when BusinessPartnerId is not null; all its text
        /// fields are then optional. The block ends with a blank line.
        /// </summary>
        protected IEnumerable<byte> GetBusinessPartnerInfo(TDataContainer document)
        {
            var printableData = new List<byte>();

            if (document.BusinessPartnerId == null)
            {
                return Enumerable.Empty<byte>();
            }

            printableData.AddRange(Printer.GetBytes(GetLocalizedString("PrintBusinessPartner")));
            printableData.AddRange(Printer.LineFeed);

            if (!string.IsNullOrEmpty(document.CompanyName))
            {
                printableData.AddRange(Printer.BoldOn);
                printableData.AddRange(Printer.FormatLongString(document.CompanyName));
                printableData.AddRange(Printer.BoldOff);
                printableData.AddRange(Printer.LineFeed);
            }

            printableData.AddRange(GetIdentificationAndTaxIdentificationData(document.TaxIdentificationNumber, document.IdentificationNumber));

            if (!string.IsNullOrEmpty(document.Division))
            {
                // Division is written with GetBytes, unlike the neighbouring fields, which go
                // through FormatLongString.
                printableData.AddRange(Printer.GetBytes(document.Division));
                printableData.AddRange(Printer.LineFeed);
            }

            if (!string.IsNullOrEmpty(document.Name))
            {
                printableData.AddRange(Printer.FormatLongString(document.Name));
                printableData.AddRange(Printer.LineFeed);
            }

            if (!string.IsNullOrEmpty(document.Street))
            {
                printableData.AddRange(Printer.FormatLongString(document.Street));
                printableData.AddRange(Printer.LineFeed);
            }

            if (!string.IsNullOrEmpty(document.Zip) || !string.IsNullOrEmpty(document.City))
            {
                printableData.AddRange(Printer.FormatLongString(document.Zip + Printer.BlankSpace(1) + document.City));
                printableData.AddRange(Printer.LineFeed);
            }

            printableData.AddRange(Printer.LineFeed);
            return printableData;
        }

        protected virtual IEnumerable<byte> GetFinalCustomer(TDataContainer document)
        {
            return Enumerable.Empty<byte>();
        }

        /// <summary>
        /// Whitespace-only text counts as absent here (IsNullOrWhiteSpace), whereas company text,
        /// note and footer use IsNullOrEmpty.
        /// </summary>
        protected virtual IEnumerable<byte> GetDocumentText(TDataContainer document)
        {
            var printableData = new List<byte>();

            if (!string.IsNullOrWhiteSpace(document.DocumentText))
            {
                printableData.AddRange(Printer.FormatLongString(document.DocumentText));
                printableData.AddRange(Printer.LineFeed);
                printableData.AddRange(Printer.LineFeed);
            }

            return printableData;
        }

        /// <summary>
        /// Caption row: the bold goods label on the left and the total-column caption padded to end
        /// at the row width. Example with a 32-char row: label 5 and caption 14 give 13 spaces. The
        /// caption key depends on IsVatPayerPrintVersion.
        /// </summary>
        protected virtual IEnumerable<byte> GetDocumentItemCaptionData(TDataContainer document)
        {
            var printableData = new List<byte>();
            printableData.AddRange(Printer.BoldOn);
            var goods = GetLocalizedString("Goods");
            printableData.AddRange(Printer.GetBytes(goods));
            printableData.AddRange(Printer.BoldOff);

            if (IsVatPayerPrintVersion(document))
            {
                printableData.AddRange(Printer.GetBytes(Printer.BlankSpace(
                    Printer.NumberOfCharsPrintedOnRow - goods.Length - GetLocalizedString("TotalInCZKWithVat").Length) + GetLocalizedString("TotalInCZKWithVat")));
            }
            else
            {
                printableData.AddRange(Printer.GetBytes(Printer.BlankSpace(
                    Printer.NumberOfCharsPrintedOnRow - goods.Length - GetLocalizedString("TotalPriceWithoutVat").Length) + GetLocalizedString("TotalPriceWithoutVat")));
            }

            printableData.AddRange(Printer.LineFeed);
            return printableData;
        }

        /// <summary>
        /// Returns nothing only when both numbers are null or empty. Otherwise it writes two lines,
        /// identification first, and an absent tax number leaves the second line empty but still
        /// followed by a line feed.
        /// </summary>
        protected virtual IEnumerable<byte> GetIdentificationAndTaxIdentificationData(string taxIdentificationNumber, string identificationNumber)
        {
            var printableData = new List<byte>();

            if (identificationNumber.IsNullOrEmpty() && taxIdentificationNumber.IsNullOrEmpty())
            {
                return printableData;
            }

            var identificationNumberText = GetLocalizedString("PrintIdentificationNumber") + Printer.BlankSpace(1) + identificationNumber;

            var taxIdentificationNumberText = string.IsNullOrEmpty(taxIdentificationNumber)
                ? string.Empty
                : GetLocalizedString("PrintBusinessPartnerTaxIdentificationNumber") + Printer.BlankSpace(1) + taxIdentificationNumber;

            printableData.AddRange(Printer.GetBytes(identificationNumberText));
            printableData.AddRange(Printer.LineFeed);
            printableData.AddRange(Printer.GetBytes(taxIdentificationNumberText));
            printableData.AddRange(Printer.LineFeed);

            return printableData;
        }

        /// <summary>
        /// Caption, column header, separator rule, then one entry per shown item.
        /// </summary>
        protected virtual IEnumerable<byte> GetDocumentItemInfos(TDataContainer document)
        {
            var printableData = new List<byte>();
            printableData.AddRange(GetDocumentItemCaptionData(document));
            printableData.AddRange(GetDocumentItemHeaderData(document));
            printableData.AddRange(PrintLineAndLineFeed());
            printableData.AddRange(GetDocumentItemsData(document));
            return printableData;
        }

        /// <summary>
        /// Labels follow the order of each item's detail line: quantity, the multiplication mark,
        /// price, VAT and discount. Outside the VAT layout the VAT title is empty, which leaves two
        /// adjacent spaces before the discount label.
        /// </summary>
        protected virtual IEnumerable<byte> GetDocumentItemHeaderData(TDataContainer document)
        {
            var result = new List<byte>();
            var headerVatTitle = IsVatPayerPrintVersion(document) ? GetLocalizedString("PrintVatWithPercentage") : string.Empty;
            var itemHeader = GetLocalizedString("Quantity") + Printer.BlankSpace(1) + Strings.PrintX + Printer.BlankSpace(1) + GetLocalizedString("Price") + Printer.BlankSpace(1)
                             + headerVatTitle + Printer.BlankSpace(1) + GetLocalizedString("Discount");

            result.AddRange(Printer.GetBytes(itemHeader));
            result.AddRange(Printer.LineFeed);

            return result;
        }

        /// <summary>
        /// Works in two passes. The first fills string arrays parallel to document.Items and sets
        /// each item's ShowItem and ShowPriceAndVat flags. The second measures column widths over
        /// those arrays and prints each shown item: a title line with the right-aligned price, then
        /// a detail line. The arrays are read by position, so Items must index in the same order it
        /// enumerates.
        /// </summary>
        protected virtual IEnumerable<byte> GetDocumentItemsData(TDataContainer document)
        {
            var printableData = new List<byte>();

            // Maps VatRate codes to the localized rate names shown in the VAT column. A rate
            // missing from the map leaves the VAT cell empty.
            var vatRateMap = new Dictionary<int, string>
            {
                {1, GetLocalizedString("NameForHighVatRateItem") },
                {2, GetLocalizedString("NameForLowVatRateItem")},
                {3, GetLocalizedString("NameForThirdVatRateItem") },
                {0, GetLocalizedString("NameForZeroVatRateItem")}
            };

            int numberOfItems = document.Items.Count;
            var itemTitles = new string[numberOfItems];
            var quantities = new string[numberOfItems];
            var units = new string[numberOfItems];
            var unitPricesWithVat = new string[numberOfItems];
            var unitPrices = new string[numberOfItems];
            var pricesWithVat = new string[numberOfItems];
            var discounts = new string[numberOfItems];
            var isCompletOrSuites = new bool[numberOfItems];
            var isCompletOrSuiteItems = new bool[numberOfItems];

            int index = 0;

            foreach (var item in document.Items)
            {
                var vatTitleName = string.Empty;

                // Items whose ParentItemId equals this item's Id are treated as its children.
                if (item.IsCompletOrSuite)
                {
                    var children = document.Items.Where(i => i.ParentItemId.HasValue && i.ParentItemId.Value == item.Id).ToList();
                    var vatRates = children.Select(i => i.VatRate).Distinct().ToList();
                    // Fewer than two distinct values means the children agree, or that there are
                    // no children.
                    var haveSameVatRate = vatRates.Count < 2;
                    var haveSameIsVatIncluded = children.Select(i => i.IsVatIncluded).Distinct().Count() < 2;

                    // The children are listed individually, and the parent's combined price is
                    // hidden, when child printing is allowed or when the children differ in VAT
                    // rate or VAT-included flag. In the last two cases one combined price and VAT
                    // title would not fit all children.
                    if (document.IsStockItemChildPrintingAllowed || !haveSameVatRate || !haveSameIsVatIncluded)
                    {
                        children.ForEach(i => i.ShowItem = true);
                        item.ShowPriceAndVat = false;
                    }

                    // Exactly one shared child rate labels the parent. With no children or mixed
                    // rates the parent's own rate is used.
                    var itemVatRate = vatRates.Count == 1 ? vatRates[0] : item.VatRate;

                    if (vatRateMap.ContainsKey(itemVatRate))
                    {
                        vatTitleName = vatRateMap[itemVatRate];
                    }

                    if (item.ShowPriceAndVat)
                    {
                        // A zero quantity is set to 1 on the document item itself. This keeps the
                        // per-unit division below from dividing by zero, and the detail line then
                        // shows 1.
                        if (item.Quantity == 0)
                        {
                            item.Quantity = 1;
                        }

                        var priceWithVat = FormatAsNumber(children.Sum(i => i.PriceWithVat) + item.PriceWithVat);
                        // Per-unit price of the whole set is the child line totals divided by the
                        // parent quantity, plus the parent's own unit price. Example: children 2 ×
                        // 10 and 4 × 5 sum to 40; with parent quantity 2 and unit price 3, the
                        // result is 40 / 2 + 3 = 23.
                        var unitPrice = FormatAsNumber((children.Sum(i => i.UnitPrice * i.Quantity) / item.Quantity) + item.UnitPrice);
                        var priceWithVatInForeignCurrency = FormatAsNumber(children.Sum(i => i.TotalPriceInForeignCurrency) + item.TotalPriceInForeignCurrency);
                        var unitPriceInForeignCurrency = FormatAsNumber(children.Sum(i => i.UnitPriceInForeignCurrency * i.Quantity) / item.Quantity + item.UnitPriceInForeignCurrency);

                        // Both currency variants are computed above; these helpers only pick one
                        // by the document's currency flag.
                        unitPricesWithVat[index] = DetermineItemPriceWithVatForCompleteOrSuite(document.IsDocumentInForeignCurrency, priceWithVatInForeignCurrency, priceWithVat);
                        unitPrices[index] = DetermineItemUnitPriceForCompleteOrSuite(document.IsDocumentInForeignCurrency, unitPriceInForeignCurrency, unitPrice);
                    }
                    else
                    {
                        // When the children are listed, the parent still shows its own price if it
                        // has one: a nonzero Price turns ShowPriceAndVat back on.
                        if (item.Price != 0)
                        {
                            item.ShowPriceAndVat = true;
                        }

                        unitPricesWithVat[index] = DetermineItemPriceWithVat(document.IsDocumentInForeignCurrency, item);
                        unitPrices[index] = DetermineItemUnitPrice(document.IsDocumentInForeignCurrency, item);
                    }
                }
                else
                {
                    unitPrices[index] = DetermineItemUnitPrice(document.IsDocumentInForeignCurrency, item);
                    unitPricesWithVat[index] = DetermineItemPriceWithVat(document.IsDocumentInForeignCurrency, item);

                    if (vatRateMap.ContainsKey(item.VatRate))
                    {
                        vatTitleName = vatRateMap[item.VatRate];
                    }
                }

                // Title is an optional "code: " prefix, the text, then the optional note. Example:
                // code "A1", text "Pen", note "blue" gives "A1: Pen, blue". Empty text gives "A1:
                // blue". No code and no text gives just "blue".
                var itemCodeName = document.IsItemTemplateCodePrinted ? item.Code.EmptyIfNull() : string.Empty;
                var itemNote = document.IsDocumentItemNotePrinted ? item.Note.EmptyIfNull() : string.Empty;
                var itemText = item.Text ?? string.Empty;
                itemText = (itemCodeName.IsNullOrEmpty() ? string.Empty : itemCodeName + ": ") + itemText;

                if (itemText.IsNullOrEmpty())
                {
                    itemText = itemNote;
                }
                else if (itemText.EndsWith(": "))
                {
                    itemText += itemNote;
                }
                else
                {
                    itemText += itemNote.IsNullOrEmpty() ? string.Empty : ", " + itemNote;
                }

                // Children of a set are rechunked so every row gets a one-space indent.
                itemTitles[index] = item.IsCompletOrSuiteItem ? GetCompleteOrSuitItemText(itemText) : itemText;
                // Leading space, group separators and up to four decimals, using the current
                // culture's separators. Example: 1234.5 becomes " 1,234.5" under an English
                // culture, and 2 becomes " 2".
                quantities[index] = string.Format(" {0:#,0.####}", item.Quantity);
                units[index] = string.IsNullOrEmpty(item.UnitOfMeasurementShort) ? string.Empty : item.UnitOfMeasurementShort;
                pricesWithVat[index] = vatTitleName;
                // Up to two decimals with a percent sign. Example: 12.5 gives " 12.5%"; a zero
                // discount leaves the cell empty.
                discounts[index] = item.DiscountPercentage != 0 ? string.Format(" {0:#,0.##}%", item.DiscountPercentage) : string.Empty;
                isCompletOrSuites[index] = item.IsCompletOrSuite;
                isCompletOrSuiteItems[index] = item.IsCompletOrSuiteItem;

                // Ordinary items and set parents are always shown. A set child is shown when child
                // printing is allowed, or when its parent turned ShowItem on earlier in this loop.
                if (item.IsCompletOrSuiteItem)
                {
                    if (document.IsStockItemChildPrintingAllowed)
                    {
                        document.Items[index].ShowItem = true;
                    }
                }
                else
                {
                    document.Items[index].ShowItem = true;
                }

                index++;
            }

            // Column widths are measured only when items exist, because Max over empty arrays
            // throws.
            if (document.Items.Any())
            {
                // These widths right-align the unit price, VAT and discount columns across all
                // items, whether shown or not.
                int unitMaxLength = unitPrices.Max(i => i.Length);
                int priceWithVatMaxLength = pricesWithVat.Max(i => i.Length);
                int discountMaxLength = discounts.Max(i => i.Length);
                // Width of the quantity-plus-unit column, counting only shown items. A unit adds
                // its length plus one separating space, and a set child adds one space for its
                // indent. Example: " 10" with "kg" gives 3 + 3 = 6, and the same on a set child
                // gives 7.
                var haveSecondIdx = quantities.Zip(units, (x, y) => x.Length + (y.Length > 0 ? y.Length + 1 : 0))
                    .Zip(isCompletOrSuiteItems, (x, y) => x + (y ? 1 : 0))
                    .Zip(document.Items, (x, y) => new { ItemQuantityAndUnitLength = x, DocumentItem = y })
                    .Where(x => x.DocumentItem.ShowItem)
                    .Select(x => x.ItemQuantityAndUnitLength)
                    .Max(); //IsCompletOrSuiteItem add one more space at line start

                for (int i = 0; i < numberOfItems; i++)
                {
                    // Hidden items emit nothing at all, not even a line feed.
                    if (!document.Items[i].ShowItem)
                    {
                        continue;
                    }

                    // Splits the title into row-sized pieces and computes the padding that
                    // right-aligns the line total after the last piece.
                    var itemInfoLine = GetLineWithLeftAndRightText(itemTitles[i], unitPricesWithVat[i], document.Items[i].ShowPriceAndVat);

                    // Set children print in normal weight; every other item's title is bold.
                    if (isCompletOrSuiteItems[i])
                    {
                        printableData.AddRange(itemInfoLine.LeftTextInBytes);
                    }
                    else
                    {
                        printableData.AddRange(Printer.BoldOn);
                        printableData.AddRange(itemInfoLine.LeftTextInBytes);
                        printableData.AddRange(Printer.BoldOff);
                    }

                    // Without a shown price only the title and the closing line feed are printed;
                    // the padding, total and detail line are skipped.
                    if (document.Items[i].ShowPriceAndVat)
                    {
                        printableData.AddRange(itemInfoLine.BlankSpaceSizeBetweenTextsInBytes);
                        printableData.AddRange(itemInfoLine.RightTextInBytes);
                        printableData.AddRange(Printer.LineFeed);
                        // The detail line is accumulated in Printer's internal item string, which
                        // persists between calls. GetInternalString and ClearInternalItemString
                        // below must run for every item, or the next item's line would start with
                        // this one.
                        if (isCompletOrSuiteItems[i])
                        {
                            Printer.AddToInternalItemString(Printer.BlankSpace(1));
                        }

                        Printer.AddToInternalItemString(quantities[i]);

                        int blankSpaceBetweenQuantityAndUnit;

                        if (units[i].Length > 0)
                        {
                            Printer.AddToInternalItemString(Printer.BlankSpace(1));
                            Printer.AddToInternalItemString(units[i]);
                            // Pads the quantity-and-unit pair to the common column width. Example:
                            // width 7, quantity " 10" (3) and unit "kg" (2) on an ordinary item
                            // give 7 - 2 - 1 - 3 = 1 space.
                            blankSpaceBetweenQuantityAndUnit = haveSecondIdx - units[i].Length - 1 - quantities[i].Length - (isCompletOrSuiteItems[i] ? 1 : 0);
                        }
                        else
                        {
                            // Without a unit, only the quantity length and any indent are
                            // subtracted. Example: width 7 and " 5" (2) give 5 spaces.
                            blankSpaceBetweenQuantityAndUnit = haveSecondIdx - quantities[i].Length - (isCompletOrSuiteItems[i] ? 1 : 0);
                        }

                        Printer.AddToInternalItemString(Printer.BlankSpace(blankSpaceBetweenQuantityAndUnit));
                        Printer.AddToInternalItemString(Printer.BlankSpace(1) + Strings.PrintX + Printer.BlankSpace(1));

                        // Right-aligns the unit price. Example: widest price 8 characters, "12.50"
                        // is 5, so 3 spaces are added.
                        int blankSpaceBetweenUnitAndPrice = unitMaxLength - unitPrices[i].Length;
                        Printer.AddToInternalItemString(Printer.BlankSpace(blankSpaceBetweenUnitAndPrice));
                        Printer.AddToInternalItemString(unitPrices[i]);

                        Printer.AddToInternalItemString(Printer.BlankSpace(1));

                        // The VAT column appears only in the VAT layout, matching the header and
                        // caption. It is right-aligned to the longest rate name.
                        if (IsVatPayerPrintVersion(document))
                        {
                            var blankSpaceBetweenPriceAndVat = priceWithVatMaxLength - pricesWithVat[i].Length;
                            Printer.AddToInternalItemString(Printer.BlankSpace(blankSpaceBetweenPriceAndVat));
                            Printer.AddToInternalItemString(pricesWithVat[i]);

                            Printer.AddToInternalItemString(Printer.BlankSpace(1));
                        }

                        // The discount is right-aligned; an item without a discount gets blank
                        // padding of the full column width.
                        var blankSpaceBetweenVatAndDiscount = discountMaxLength - discounts[i].Length;
                        Printer.AddToInternalItemString(Printer.BlankSpace(blankSpaceBetweenVatAndDiscount));
                        Printer.AddToInternalItemString(discounts[i]);

                        printableData.AddRange(Printer.GetInternalString());
                        Printer.ClearInternalItemString();
                    }

                    // Ends either the title line (no price shown) or the detail line.
                    printableData.AddRange(Printer.LineFeed);
                }
            }

            return printableData;
        }

        /// <summary>
        /// Picks the foreign or home preformatted unit price of a set by the document's currency
        /// flag.
        /// </summary>
        protected virtual string DetermineItemUnitPriceForCompleteOrSuite(bool isDocumentInForeignCurrency, string foreignCurrencyUnitPrice, string homeCurrencyUnitPrice)
        {
            if (!isDocumentInForeignCurrency)
            {
                return homeCurrencyUnitPrice;
            }

            return foreignCurrencyUnitPrice;
        }

        /// <summary>
        /// Same choice for a set's combined price with VAT.
        /// </summary>
        protected virtual string DetermineItemPriceWithVatForCompleteOrSuite(bool isDocumentInForeignCurrency, string foreignCurrencyPriceWithVat, string homeCurrencyPriceWithVat)
        {
            if (!isDocumentInForeignCurrency)
            {
                return homeCurrencyPriceWithVat;
            }

            return foreignCurrencyPriceWithVat;
        }

        /// <summary>
        /// Home currency uses PriceWithVat; foreign currency uses TotalPriceInForeignCurrency. Both
        /// are line totals, shown at the right of the title line.
        /// </summary>
        protected virtual string DetermineItemPriceWithVat(bool isDocumentInForeignCurrency, PrintableDocumentItem item)
        {
            if (!isDocumentInForeignCurrency)
            {
                return FormatAsNumber(item.PriceWithVat);
            }

            return FormatAsNumber(item.TotalPriceInForeignCurrency);
        }

        /// <summary>
        /// Home currency uses UnitPrice; foreign currency uses UnitPriceInForeignCurrency. Both are
        /// shown in the detail line's price column.
        /// </summary>
        protected virtual string DetermineItemUnitPrice(bool isDocumentInForeignCurrency, PrintableDocumentItem item)
        {
            if (!isDocumentInForeignCurrency)
            {
                return FormatAsNumber(item.UnitPrice);
            }

            return FormatAsNumber(item.UnitPriceInForeignCurrency);
        }

        /// <summary>
        /// Splits leftText into row-width pieces separated by line feeds and returns them with the
        /// padding and right-text bytes. When the caller appends padding then right text, the right
        /// text ends at the row edge. Example with row 32, right text 6 and left text 40: the first
        /// 32 characters plus a line feed, then 8 characters, 18 spaces and the price.
        /// </summary>
        protected LineWithLeftAndRightText GetLineWithLeftAndRightText(string leftText, string rightText, bool showRightText)
        {
            var leftPartInBytes = new List<byte>();
            var rightTextInBytes = Printer.GetBytes(rightText);
            var totalCharsStringLength = leftText.Length;
            int currentStartOfSubstring = 0;
            int numberOfCharsInPrintableRow = Printer.NumberOfCharsPrintedOnRow;
            int blankSpaceSizeBetweenTextsInPrintableRow = 0;

            // Each pass tests whether the rest of the text, plus the right text when shown, fits
            // in one row.
            while (currentStartOfSubstring < totalCharsStringLength)
            {
                string toTestString = leftText.Substring(currentStartOfSubstring);

                if (!showRightText)
                {
                    blankSpaceSizeBetweenTextsInPrintableRow = numberOfCharsInPrintableRow - toTestString.Length;
                }
                else
                {
                    blankSpaceSizeBetweenTextsInPrintableRow = numberOfCharsInPrintableRow - (toTestString.Length + rightText.Length);
                }

                // The remainder does not fit. A remainder longer than a row is cut at the row
                // width. A shorter remainder is printed alone with a line feed, and the right text
                // then gets its own row. Example: a 30-char remainder with a 6-char price gives 30
                // characters, a line feed, then 26 spaces and the price.
                if (blankSpaceSizeBetweenTextsInPrintableRow < 0)
                {
                    int partStringCanBePrinted;
                    if (totalCharsStringLength - currentStartOfSubstring > numberOfCharsInPrintableRow)
                    {
                        partStringCanBePrinted = numberOfCharsInPrintableRow;
                    }
                    else
                    {
                        partStringCanBePrinted = totalCharsStringLength - currentStartOfSubstring;
                        blankSpaceSizeBetweenTextsInPrintableRow = numberOfCharsInPrintableRow - rightText.Length;
                    }

                    var toPrintSubstring = leftText.Substring(currentStartOfSubstring, partStringCanBePrinted);
                    byte[] toPrintStringInBytes = Printer.GetBytes(toPrintSubstring);
                    leftPartInBytes.AddRange(toPrintStringInBytes);
                    leftPartInBytes.AddRange(Printer.LineFeed);
                    // Always advances by a full row. In the short-remainder branch this moves past
                    // the end and ends the loop.
                    currentStartOfSubstring += numberOfCharsInPrintableRow;
                    continue;
                }

                // The remainder fits next to the right text, so it is printed whole and the
                // padding computed above is kept.
                int sizeOfSubstringToPrint = totalCharsStringLength - currentStartOfSubstring;
                var toPrintString = leftText.Substring(currentStartOfSubstring, sizeOfSubstringToPrint);
                byte[] toPrintStringBytes = Printer.GetBytes(toPrintString);
                leftPartInBytes.AddRange(toPrintStringBytes);
                currentStartOfSubstring += sizeOfSubstringToPrint;
            }

            // An empty left text skips the loop, so the padding is set here to place the right
            // text at the row end.
            if (totalCharsStringLength == 0)
            {
                blankSpaceSizeBetweenTextsInPrintableRow = numberOfCharsInPrintableRow - rightText.Length;
            }

            return new LineWithLeftAndRightText(leftPartInBytes, Printer.GetBytes(Printer.BlankSpace(blankSpaceSizeBetweenTextsInPrintableRow)), rightTextInBytes);
        }

        /// <summary>
        /// Printed only for home-currency documents with a nonzero rounding amount. The bold label
        /// sits on the left and the value is right-aligned.
        /// </summary>
        protected virtual IEnumerable<byte> GetRoundingData(TDataContainer document)
        {
            var printableData = new List<byte>();

            if (document.IsDocumentInForeignCurrency)
            {
                return printableData;
            }

            if (document.Rounding == decimal.Zero)
            {
                return printableData;
            }

            string roundingValue = FormatAsNumber(document.Rounding);
            int blankSpaceSize = Printer.NumberOfCharsPrintedOnRow - GetLocalizedString("Rounding").Length - roundingValue.Length;

            printableData.AddRange(Printer.BoldOn);
            printableData.AddRange(Printer.GetBytes(GetLocalizedString("Rounding")));
            printableData.AddRange(Printer.BoldOff);
            printableData.AddRange(Printer.GetBytes(Printer.BlankSpace(blankSpaceSize) + roundingValue));
            printableData.AddRange(Printer.LineFeed);

            return printableData;
        }

        /// <summary>
        /// Total line in bold: the label on the left, and the amount with one space and the
        /// currency symbol ending at the row edge. Example: "1,250.00 EUR" is 12 characters; with a
        /// 6-char label on a 32-char row, 14 spaces go between them.
        /// </summary>
        protected virtual IEnumerable<byte> GetTotalPriceData(TDataContainer document)
        {
            var printableData = new List<byte>();
            var total = DetermineTotalPrice(document);
            total = total + Printer.BlankSpace(1) + DetermineCurrencySymbol(document.Currency);
            int blankSpaceSize = Printer.NumberOfCharsPrintedOnRow - GetLocalizedString("TotalWithUpperCase").Length - total.Length;

            printableData.AddRange(Printer.BoldOn);
            printableData.AddRange(Printer.GetBytes(GetLocalizedString("TotalWithUpperCase") + Printer.BlankSpace(blankSpaceSize) + total));
            printableData.AddRange(Printer.BoldOff);
            printableData.AddRange(Printer.LineFeed);

            return printableData;
        }

        /// <summary>
        /// A null or whitespace currency falls back to the localized default symbol.
        /// </summary>
        protected string DetermineCurrencySymbol(string currencySymbol)
        {
            if (!currencySymbol.IsNullOrWhiteSpace())
            {
                return currencySymbol;
            }

            return GetLocalizedString("CurrencySymbol");
        }

        /// <summary>
        /// Home-currency documents print TotalPrice; foreign-currency documents print
        /// TotalPriceInForeignCurrency.
        /// </summary>
        protected virtual string DetermineTotalPrice(TDataContainer document)
        {
            if (!document.IsDocumentInForeignCurrency)
            {
                return FormatAsNumber(document.TotalPrice);
            }

            return FormatAsNumber(document.TotalPriceInForeignCurrency);
        }

        /// <summary>
        /// Second issuer block, near the end of the items section. It has a label line, the issuer,
        /// and the optional user name, then a separator rule. Nothing is printed, including the
        /// rule, when Issuer is blank.
        /// </summary>
        protected virtual IEnumerable<byte> GetIssuedByUserExpandedData(TDataContainer document)
        {
            var printableData = new List<byte>();

            if (document.Issuer.IsNullOrWhiteSpace())
            {
                return printableData;
            }

            printableData.AddRange(Printer.FormatLongString(GetLocalizedString("IssuerShortVersion")));
            printableData.AddRange(Printer.LineFeed);
            printableData.AddRange(Printer.FormatLongString(document.Issuer));
            printableData.AddRange(Printer.LineFeed);

            if (document.IsEmailOnInvoicePrinted)
            {
                printableData.AddRange(Printer.FormatLongString(document.IssuerUserName));
                printableData.AddRange(Printer.LineFeed);
            }

            printableData.AddRange(PrintLineAndLineFeed());

            return printableData;
        }

        protected virtual IEnumerable<byte> GetTakeOverData(TDataContainer document)
        {
            return Enumerable.Empty<byte>();
        }

        protected virtual IEnumerable<byte> GetNoteData(TDataContainer document)
        {
            var printableData = new List<byte>();

            if (string.IsNullOrEmpty(document.Note))
            {
                return printableData;
            }

            printableData.AddRange(Printer.FormatLongString(document.Note));
            printableData.AddRange(Printer.LineFeed);
            printableData.AddRange(Printer.LineFeed);

            return printableData;
        }

        /// <summary>
        /// VAT recapitulation table with one row per rate. Each row carries base, rate name, VAT
        /// amount, and their sum as total; for example, base 100.00 with VAT 21.00 gives 121.00.
        /// The zero-rate row carries only the base.
        /// </summary>
        protected IEnumerable<byte> GetRecapitulationInfo(TDataContainer document)
        {
            var printableData = new List<byte>();
            printableData.AddRange(Printer.GetBytes(GetLocalizedString("PrintRecapitulationInCZK")));
            printableData.AddRange(Printer.LineFeed);

            // Stretches columns across the row. The base column has a left-aligned header and
            // right-aligned numbers.
            var table = PrintableTable.Create()
                .WithFillAvailableWidth(true);
            table.AddColumn(GetLocalizedString("Base"), PrintableTableCellAlignmentEnum.Left)
                .WithHeaderCellAlignment(PrintableTableCellAlignmentEnum.Left)
                .WithDataCellAlignment(PrintableTableCellAlignmentEnum.Right);
            table.AddColumn(GetLocalizedString("PrintVatWithPercentage"), PrintableTableCellAlignmentEnum.Right);
            table.AddColumn(GetLocalizedString("Vat"), PrintableTableCellAlignmentEnum.Right);
            table.AddColumn(GetLocalizedString("Total"), PrintableTableCellAlignmentEnum.Right);

            table.AddRow(new[] { FormatAsNumber(document.PriceHigh), GetLocalizedString("NameForHighVatRateItem"),
                FormatAsNumber(document.PriceHighVat), FormatAsNumber(document.PriceHigh + document.PriceHighVat) });
            table.AddRow(new[] { FormatAsNumber(document.PriceLow), GetLocalizedString("NameForLowVatRateItem"),
                FormatAsNumber(document.PriceLowVat), FormatAsNumber(document.PriceLow + document.PriceLowVat) });
            table.AddRow(new[] { FormatAsNumber(document.PriceThird), GetLocalizedString("NameForThirdVatRateItem"),
                FormatAsNumber(document.PriceThirdVat), FormatAsNumber(document.PriceThird + document.PriceThirdVat) });
            table.AddRow(new[] { FormatAsNumber(document.Price), GetLocalizedString("NameForZeroVatRateItem"), string.Empty, string.Empty });

            // The table generator is resolved from the dependency container on every call and
            // initialized with this manager's Printer before rendering.
            var tablePrintData = AlredorDependencyContainerProvider.Container.Resolve<PrintableTablePrintDataGenerator>().Initialize(Printer).GeneratePrintData(table);

            printableData.AddRange(tablePrintData.RawData);
            printableData.AddRange(Printer.LineFeed);

            // Override hook for extra text below the table; empty here.
            printableData.AddRange(GetRecapitulationAdditionalInfoText());
            return printableData;
        }
        
        protected virtual IEnumerable<byte> GetRecapitulationAdditionalInfoText()
        {
            return Enumerable.Empty<byte>();
        }

        /// <summary>
        /// Empty by default; overrides add the detailed payment block after the note position in
        /// the items section.
        /// </summary>
        protected virtual IEnumerable<byte> GetPaymentMethodsFullVersionData(TDataContainer document)
        {
            return new List<byte>();
        }

        /// <summary>
        /// Uses the stored name when ReceiptReportCultureInfo equals the thread's current culture;
        /// otherwise uses the English name from GetPaymentTypeNameInEnglish.
        /// </summary>
        protected string GetPaymentMethodName(PaymentTypePrintInfo documentPaymentMethod)
        {
            if (Equals(ReceiptReportCultureInfo, System.Globalization.CultureInfo.CurrentCulture))
            {
                return documentPaymentMethod.Name;
            }

            return documentPaymentMethod.GetPaymentTypeNameInEnglish();
        }

        /// <summary>
        /// A null PaymentMethod prints nothing. Otherwise it prints the label, a space and the
        /// method name, followed by a blank line.
        /// </summary>
        protected IEnumerable<byte> GetPaymentMethodShortVersionDataLine(TDataContainer document)
        {
            var printableData = new List<byte>();

            if (document.PaymentMethod == null)
            {
                return printableData;
            }

            var paymentMethodName = GetPaymentMethodName(document.PaymentMethod);

            printableData.AddRange(Printer.GetBytes(GetLocalizedString("FormOfPayment") + " " + paymentMethodName));
            printableData.AddRange(Printer.LineFeed);
            printableData.AddRange(Printer.LineFeed);

            return printableData;
        }

        /// <summary>
        /// Cuts text into chunks one shorter than the row and prefixes each with a space, with no
        /// line feeds. Each chunk plus its space fills exactly one row, so the later row-width
        /// split in GetLineWithLeftAndRightText keeps the indent on every row. Example with row 32:
        /// 40 characters give " " + 31 + " " + 9. Empty text returns an empty string.
        /// </summary>
        protected string GetCompleteOrSuitItemText(string text)
        {
            string itemText = string.Empty;
            int totalCharsStringLength = text.Length;
            int currentStartOfSubstring = 0;
            int numberOfCharsInPrintableRow = Printer.NumberOfCharsPrintedOnRow - 1;

            while (currentStartOfSubstring < totalCharsStringLength)
            {
                int partStringCanBePrinted;

                if (totalCharsStringLength - currentStartOfSubstring > numberOfCharsInPrintableRow)
                {
                    partStringCanBePrinted = numberOfCharsInPrintableRow;
                }
                else
                {
                    partStringCanBePrinted = totalCharsStringLength - currentStartOfSubstring;
                }

                itemText = itemText + Printer.BlankSpace(1) + text.Substring(currentStartOfSubstring, partStringCanBePrinted);
                currentStartOfSubstring += partStringCanBePrinted;
            }

            return itemText;
        }

        /// <summary>
        /// Nothing is printed for cash transactions with liquidation. Otherwise the VAT layout gets
        /// the recapitulation table, and a non-payer layout gets the "CompanyIsNotVatPayer" notice
        /// when the hook allows it.
        /// </summary>
        protected virtual IEnumerable<byte> GetRecapitulationData(TDataContainer document)
        {
            var printableData = new List<byte>();

            if (!document.IsCashTransactionWithLiquidation)
            {
                if (IsVatPayerPrintVersion(document))
                {
                    printableData.AddRange(GetRecapitulationInfo(document));
                }
                else if (IsCompanyIsNotVatPayerPrintAllowed())
                {
                    printableData.AddRange(Printer.GetBytes(GetLocalizedString("CompanyIsNotVatPayer")));
                    printableData.AddRange(Printer.LineFeed);
                    printableData.AddRange(Printer.LineFeed);
                }
            }

            return printableData;
        }

        protected virtual IEnumerable<byte> GetQuantificationVatInfoData()
        {
            return Enumerable.Empty<byte>();
        }

        /// <summary>
        /// Private and non-virtual, so the footer always runs it. It prints only when the document
        /// allows reverse-charge printing, implements IPrintableDocumentReverseChargeSupport, and
        /// its summed item is flagged ReverseCharge.
        /// </summary>
        private IEnumerable<byte> GetReverseChargeData(TDataContainer document)
        {
            var printableData = new List<byte>();

            if (!document.IsReverseChargePrintAllowed || !(document is IPrintableDocumentReverseChargeSupport reverseChargeSupport) || !reverseChargeSupport.SumItemWithReverseCharge.ReverseCharge)
            {
                return printableData;
            }

            printableData.AddRange(Printer.FormatLongString(GetLocalizedString("BasicFoTaxTransferMode")));
            printableData.AddRange(Printer.LineFeed);

            // Two columns of base amount and rate name for the three nonzero rates. Unlike the
            // recapitulation, this table does not request full width.
            var table = PrintableTable.Create();
            table.AddColumn(GetLocalizedString("Base"), PrintableTableCellAlignmentEnum.Left)
                .WithHeaderCellAlignment(PrintableTableCellAlignmentEnum.Left)
                .WithDataCellAlignment(PrintableTableCellAlignmentEnum.Right);
            table.AddColumn(GetLocalizedString("PrintVatWithPercentage"), PrintableTableCellAlignmentEnum.Right);
            table.AddRow(new[] { FormatAsNumber(reverseChargeSupport.SumItemWithReverseCharge.PriceHigh), GetLocalizedString("NameForHighVatRateItem") });
            table.AddRow(new[] { FormatAsNumber(reverseChargeSupport.SumItemWithReverseCharge.PriceLow), GetLocalizedString("NameForLowVatRateItem") });
            table.AddRow(new[] { FormatAsNumber(reverseChargeSupport.SumItemWithReverseCharge.PriceThird), GetLocalizedString("NameForThirdVatRateItem") });

            var tablePrintDataGenerator = AlredorDependencyContainerProvider.Container.Resolve<PrintableTablePrintDataGenerator>().Initialize(Printer);

            var tablePrintData = tablePrintDataGenerator.GeneratePrintData(table);

            printableData.AddRange(tablePrintData.RawData);
            printableData.AddRange(Printer.LineFeed);
            printableData.AddRange(Printer.FormatLongString(GetLocalizedString("TaxWillBePaiedByCustomer")));
            printableData.AddRange(GetEmptyLinesData(2));

            return printableData;
        }

        protected virtual IEnumerable<byte> GetPaymentMethodShortVersionData(TDataContainer document)
        {
            return Enumerable.Empty<byte>();
        }

        protected virtual IEnumerable<byte> GetBankAccountData(TDataContainer document)
        {
            return Enumerable.Empty<byte>();
        }

        protected virtual IEnumerable<byte> GetCashRegisterData(TDataContainer document)
        {
            return Enumerable.Empty<byte>();
        }

        protected virtual IEnumerable<byte> GetNoticeData(TDataContainer document)
        {
            return Enumerable.Empty<byte>();
        }

        protected virtual IEnumerable<byte> GetEetData(TDataContainer document)
        {
            return Enumerable.Empty<byte>();
        }

        /// <summary>
        /// Company register text, followed by a blank line; skipped when null, empty or whitespace.
        /// </summary>
        protected virtual IEnumerable<byte> GetRegisterData(TDataContainer document)
        {
            var printableData = new List<byte>();

            if (document.Company.Register.IsNullOrWhiteSpace())
            {
                return printableData;
            }

            printableData.AddRange(Printer.FormatLongString(document.Company.Register));
            printableData.AddRange(Printer.LineFeed);
            printableData.AddRange(Printer.LineFeed);

            return printableData;
        }

        protected virtual IEnumerable<byte> GetCashierSignatureData()
        {
            return Enumerable.Empty<byte>();
        }

        /// <summary>
        /// Returns nothing without an exchange rate. Otherwise it builds a one-row table of
        /// currency, rate and rate quantity.
        /// </summary>
        protected virtual IEnumerable<byte> GetExchangeRateAndExchangeRateQuantityData(TDataContainer document)
        {
            var result = new List<byte>();

            if (!document.ExchangeRate.HasValue)
            {
                return result;
            }

            var currency = document.Currency;
            // Formats with at least three and up to five decimals in the current culture. Example:
            // 25.5 gives "25.500" and 1.234567 gives "1.23457".
            var exchangeRate = document.ExchangeRate.Value.ToString("0.000##");
            var exchangeRateQuantity = document.ExchangeRateQuantity.ToString();

            var table = PrintableTable.Create()
                .WithFillAvailableWidth(true);
            table.AddColumn(GetLocalizedString("Currency"), PrintableTableCellAlignmentEnum.Left);
            table.AddColumn(GetLocalizedString("ExchangeRate"), PrintableTableCellAlignmentEnum.Right);
            table.AddColumn(GetLocalizedString("ExchangeRateQuantity"), PrintableTableCellAlignmentEnum.Right);
            table.AddRow(new[] { currency, exchangeRate, exchangeRateQuantity });
            
            var tablePrintDataGenerator = AlredorDependencyContainerProvider.Container.Resolve<PrintableTablePrintDataGenerator>().Initialize(Printer);
            
            var tablePrintData = tablePrintDataGenerator.GeneratePrintData(table);

            result.AddRange(tablePrintData.RawData);
            result.AddRange(Printer.LineFeed);

            return result;
        }
    }
}
