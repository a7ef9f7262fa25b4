/*
 * Builds a sales report for a period from payment rows and sale documents, and exposes it for
 * printing, PDF export and e-mail through IPrintable. The constructor runs three steps in a fixed
 * order. First the payment rows are grouped into partial reports, one for each sub-period. Those
 * partial reports are then merged into a whole-period report. Last, VAT totals are summed from the
 * documents. The printing members send this same instance to a SalesReportPrintManager, which
 * turns it into paragon text, bytes or a PDF set.
 */
using Velsara.Common.Extensions;
using Velsara.Common.Models;
using Velsara.Pdf.PDF;
using Velsara.Print.Managers;
using ralsaLio.Constants;
using ralsaLio.Converters;
using ralsaLio.Export;
using ralsaLio.Models.GridRowGroups.Factories;
using ralsaLio.Models.GridRows.GridRowEntities;
using ralsaLio.Providers;
using ralsaLio.Resources;
using ralsaLio.Utils;
using PrintableVat = Velsara.Common.Models.PrintableVat;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace ralsaLio.Models
{
    public class SalesReport : SalesReportBase, IPrintable
    {
        public PeriodType PeriodType { get; set; }

        public SalesReport()
        { }

        /// <summary>
        /// The order of the calls below matters: SetWholePeriodReport reads the PartialReports that
        /// SetPartialReports assigns, so swapping them would merge stale or unset data.
        /// </summary>
        public SalesReport(
            Settings settings,
            PeriodType periodType,
            DateTime startOfPeriod,
            DateTime endOfPeriod,
            List<PaymentReportGridRowEntity> historyPaymentMethods,
            List<Models.Documents.SaleVoucher.Document> documents,
            CultureInfo cultureInfo)
            : base(CompanyCacheProvider.ActiveCompany, cultureInfo)
        {
            StartOfPeriod = startOfPeriod;
            EndOfPeriod = endOfPeriod;
            // The cash box name is shown only when the sync type is MServer or Package; for every
            // other sync type it stays hidden.
            IsCashBoxNameVisible = settings.SyncType.In(SyncTypeEnum.MServer, SyncTypeEnum.Package);

            PeriodType = periodType;

            SetPartialReports(historyPaymentMethods);

            SetWholePeriodReport(PartialReports);

            SetVatReport(CompanyCacheProvider.ActiveCompany, documents);
        }

        /// <summary>
        /// Runs PeriodType through PeriodTypeConverter and lowercases the result;
        /// GetPartialPeriodSumName puts this text in brackets after each partial total.
        /// </summary>
        protected override string ReportTypeName => new PeriodTypeConverter().Convert(PeriodType, null, null, null).ToString().ToLower();

        private void SetPartialReports(IEnumerable<PaymentReportGridRowEntity> payments)
        {
            var salesByPaymentMethodsPartialReports = new List<SalesByPaymentMethodsPartialReport>();
            // The factory resolved from the container splits the payment rows into groups by
            // PeriodType, and each group becomes one partial report.
            var gridRowGroupFactory = ContainerProvider
                .Resolve<IGridRowGroupFactory<PaymentReportGridRowEntity, GridRowGroups.DataContainers.GridRowGroupsDataContainer<PaymentReportGridRowEntity>>>();

            var gridRowGroupsDataContainer = new GridRowGroups.DataContainers.GridRowGroupsDataContainer<PaymentReportGridRowEntity>
            {
                PeriodType = this.PeriodType,
                GridRowEntities = payments
            };

            foreach (var gridRowGroup in gridRowGroupFactory.GetGridRowGroups(gridRowGroupsDataContainer))
            {
                // The group's range is clamped to the report's own bounds. For example, a group
                // from 1 Jan to 31 Jan inside a report from 10 Jan to 20 Jan yields a partial
                // period from 10 Jan to 20 Jan.
                var report = new SalesByPaymentMethodsPartialReport
                {
                    StartOfPartialPeriod = new DateTime(Math.Max(gridRowGroup.StartOfPeriod.Ticks, StartOfPeriod.Ticks)),
                    EndOfPartialPeriod = new DateTime(Math.Min(gridRowGroup.EndOfPeriod.Ticks, EndOfPeriod.Ticks)),
                    TotalSumLabel = GetPartialPeriodSumName(),
                    TotalSum = gridRowGroup.TotalAmount,
                    SalesByPaymentMethods = new List<SaleByPaymentMethod>()
                };

                foreach (GridRows.GridRowBase gridRow in gridRowGroup)
                {
                    // A row that is not a PaymentGridRow still adds its Amount, but its name and
                    // unit count are null.
                    var paymentMehtodGridRow = gridRow as GridRows.PaymentGridRow;
                    var saleByPaymentMethod = new SaleByPaymentMethod
                    {
                        PaymentMethodName = paymentMehtodGridRow?.Name,
                        Amount = gridRow.Amount,
                        NumberOfUnits = paymentMehtodGridRow?.NumberOfUnits
                    };
                    report.SalesByPaymentMethods.Add(saleByPaymentMethod);
                }

                salesByPaymentMethodsPartialReports.Add(report);
            }

            // The factory's output order is not relied on; partial reports are sorted by their
            // clamped start.
            PartialReports = salesByPaymentMethodsPartialReports.OrderBy(i => i.StartOfPartialPeriod).ToList();
        }

        /// <summary>
        /// The total of one partial period carries the period in brackets, e.g. "Celková tržba
        /// (den)".
        /// </summary>
        private string GetPartialPeriodSumName()
        {
            return $"{Velsara.Print.Resources.Strings.TotalSale} ({ReportTypeName})";
        }

        private void SetWholePeriodReport(List<SalesByPaymentMethodsPartialReport> partialReports)
        {
            // When a single partial report already spans the whole requested period, no separate
            // whole-period report is built and WholePeriodReport is left as it was.
            if (partialReports.Count == 1 &&
                StartOfPeriod >= partialReports[0].StartOfPartialPeriod &&
                EndOfPeriod <= partialReports[0].EndOfPartialPeriod)
            {
                return;
            }

            SalesByPaymentMethodsPartialReport report = new SalesByPaymentMethodsPartialReport{
                StartOfPartialPeriod = StartOfPeriod,
                EndOfPartialPeriod = EndOfPeriod
            };

            List<SaleByPaymentMethod> payments = new List<SaleByPaymentMethod>();

            foreach (SalesByPaymentMethodsPartialReport i in partialReports)
            {
                // Collects the lines of every partial report into one list so that the same
                // payment method from different sub-periods can be merged.
                payments = payments.Concat(i.SalesByPaymentMethods).ToList();
            }

            // Lines are grouped by method name, and lines with a null name fall into one group.
            // Units stay null only if every line in the group has null; otherwise nulls count as
            // 0, so units 2, null and 3 give 5.
            var group_by = from s in payments
                            group s by s.PaymentMethodName into grp
                            select new SaleByPaymentMethod{
                                PaymentMethodName = grp.Key,
                                Amount = grp.Sum(x => x.Amount),
                                NumberOfUnits = grp.Any(i => i.NumberOfUnits != null)
                                    ? (decimal?)grp.Sum(i => i.NumberOfUnits ?? 0)
                                    : null
                            };

            // Sorted by name in the current culture, ignoring case.
            List<SaleByPaymentMethod> orderByNameList = group_by.OrderBy(i => i.PaymentMethodName, StringComparer.CurrentCultureIgnoreCase).ToList();

            report.SalesByPaymentMethods = orderByNameList;
            report.TotalSumLabel = Velsara.Print.Resources.Strings.TotalSale;
            // The whole-period total is the sum of the merged amounts, not of the partial TotalSum
            // values.
            report.TotalSum = orderByNameList.Sum<SaleByPaymentMethod>(i => i.Amount);
            WholePeriodReport = report;
        }

        private void SetVatReport(
            Company company,
            IEnumerable<Models.Documents.SaleVoucher.Document> documents)
        {
            // For a company that is not a VAT payer, PrintableVats is not touched at all.
            if (company.PayerType != PayerType.VatPayer)
            {
                return;
            }

            decimal priceHigh = 0;
            decimal priceLow = 0;
            decimal priceThird = 0;
            decimal priceHigh0 = 0;
            decimal priceHighVat = 0;
            decimal priceLowVat = 0;
            decimal priceThirdVat = 0;

            foreach (var item in documents)
            {
                priceHigh += item.PriceHigh;
                priceLow += item.PriceLow;
                priceThird += item.PriceThird;
                // The rate-0 bucket takes each document's Price plus its RoundingAmount.
                priceHigh0 += (item.Price + item.RoundingAmount);
                priceHighVat += item.PriceHighVat;
                priceLowVat += item.PriceLowVat;
                priceThirdVat += item.PriceThirdVat;
            }
            
            // VatRate codes 1, 2, 3 and 0 pair with the high, low, third and zero sums. Each code
            // is passed to VatRateConverter to get the display name.
            var printableVatHigh = new PrintableVat()
            {
                VatRate = 1,
                Vat = priceHighVat,
                AmountWithoutVat = priceHigh
            };

            printableVatHigh.VatName = new VatRateConverter().Convert(printableVatHigh.VatRate, null, null, null).ToString();

            var printableVatLow = new PrintableVat()
            {
                VatRate = 2,
                Vat = priceLowVat,
                AmountWithoutVat = priceLow
            };

            printableVatLow.VatName = new VatRateConverter().Convert(printableVatLow.VatRate, null, null, null).ToString();

            var printableVatThird = new PrintableVat()
            {
                VatRate = 3,
                Vat = priceThirdVat,
                AmountWithoutVat = priceThird
            };

            printableVatThird.VatName = new VatRateConverter().Convert(printableVatThird.VatRate, null, null, null).ToString();

            var printableVatHigh0 = new PrintableVat()
            {
                VatRate = 0,
                Vat = 0,
                AmountWithoutVat = priceHigh0
            };
            printableVatHigh0.VatName = new VatRateConverter().Convert(printableVatHigh0.VatRate, null, null, null).ToString();

            // An existing list is cleared rather than replaced, so a repeated call does not add
            // entries. The list always ends with four entries in the order high, low, third, zero.
            if (PrintableVats == null)
            {
                PrintableVats = new List<PrintableVat>();
            }
            else
            {
                PrintableVats.Clear();
            }

            PrintableVats.Add(printableVatHigh);
            PrintableVats.Add(printableVatLow);
            PrintableVats.Add(printableVatThird);
            PrintableVats.Add(printableVatHigh0);
        }

        #region IPrintable

        public string AppCenterSetName => "SalesReport";

        /// <summary>
        /// Produces raw printer bytes through the shared helper, using SalesReportPrintManager and
        /// this report's culture.
        /// </summary>
        public IEnumerable<byte> GetParagonForParagonPrinter(Printer printer)
        {
            return RalsaLioPrintHelper
                .GetPrintableDataForParagon<SalesReportPrintManager, SalesReportBase>(this, printer, CultureInfo);
        }

        /// <summary>
        /// The PDF and preview paragons differ only in the printer handed to GetParagonData.
        /// </summary>
        public string GetParagonForPdf()
        {
            return GetParagonData(PrinterHelper.GetPdfPrinter());
        }

        public string GetParagonForPreview()
        {
            return this.GetParagonData(PrinterHelper.GetPreviewPrinter());
        }

        public PdfSet GetA4Pdf(Dictionary<string, object> context)
        {
            return new PdfSalesReport(this, context, FormattedSharedStrings.GetLocalizedFooterCreatedInLabel(CultureInfo));
        }

        public string GetPdfFileName()
        {
            return PdfHelper.SalesReportFileName;
        }

        /// <summary>
        /// Addressed to the active company's e-mail, with the file name, minus its extension, as
        /// the subject.
        /// </summary>
        public EmailContainer GetSharePdfEmailContainer(string path)
        {
            return new EmailContainer
            {
                To = CompanyCacheProvider.ActiveCompany.Email,
                Subject = Path.GetFileNameWithoutExtension(path),
                Body = Strings.SalesReportEmailSubject
            };
        }

        /// <summary>
        /// Same as the share container except that Cc is set explicitly to an empty string.
        /// </summary>
        public EmailContainer GetSendPdfEmailContainer(string path)
        {
            return new EmailContainer
            {
                To = CompanyCacheProvider.ActiveCompany.Email,
                Cc = string.Empty,
                Subject = Path.GetFileNameWithoutExtension(path),
                Body = Strings.SalesReportEmailSubject
            };
        }
        
        /// <summary>
        /// The printer is assigned before Init, which gets this report's culture and the default
        /// value of the locale enum; only then is the printable data built and turned into a
        /// string.
        /// </summary>
        private string GetParagonData(Velsara.Print.Printers.BasePrinter printer)
        {
            var salesReportPrintManager = new SalesReportPrintManager();
            salesReportPrintManager.Printer = printer;
            salesReportPrintManager.Init(this.CultureInfo, default(Velsara.Common.Constants.Enums.AlredorApplicationLocaleEnum));
            var printableData = salesReportPrintManager.GetPrintableData(this);

            return RalsaLioPrintHelper.PrintableDataToString(printableData);
        }

        /// <summary>
        /// The explicit interface member returns the culture held by the base class.
        /// </summary>
        CultureInfo IPrintable.CultureInfo => base.CultureInfo;

        #endregion IPrintable
    }
}
