/*
 * Builds a sales report for a period. The constructor fixes one ReportsFilter with the period
 * bounds and with deposits and withdrawals turned off. LoadData uses that filter to load documents
 * and then payment rows, one after the other, on background tasks. Printable and the paragon
 * preview both read the SalesReport property, which builds the report on first access from the
 * loaded lists and then caches it. LoadData must therefore finish before either one is used, or
 * the report receives null lists.
 */
using ralsaLio.Constants;
using ralsaLio.Models;
using ralsaLio.Models.DocumentFilters;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Models.GridRows.GridRowEntities;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase.Documents;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using ralsaLio.Resources;
using ralsaLio.Utils;

namespace ralsaLio.Services
{
    public class SalesReportPrintService : IPrintReportService
    {
        private SalesReport salesReport;

        public PeriodType PeriodType { get; private set; }
        public DateTime StartOfPeriod { get; private set; }
        public DateTime EndOfPeriod { get; private set; }
        public Settings Settings { get; private set; }
        /// <summary>
        /// Created once in the constructor and shared by both loaders, so the documents and
        /// payments come from the same date range.
        /// </summary>
        private ReportsFilter ReportsFilter { get; set; }
        private CultureInfo CultureInfo { get; }
        public Printer Printer { get; }

        private SalesReport SalesReport
        {
            get
            {
                // Built once and cached. Data loaded again after this point does not reach the
                // report.
                return salesReport
                    ?? (
                        salesReport = new SalesReport(Settings, PeriodType, StartOfPeriod, EndOfPeriod, HistoryPaymentMethods, Documents, CultureInfo)
                    );
            }
        }
        public IPrintable Printable
        {
            get
            {
                return SalesReport;
            }
        }
        
        private List<Document> Documents { get; set; }

        private List<PaymentReportGridRowEntity> HistoryPaymentMethods { get; set; }

        public string PrintBusyMessage => Strings.SalesReportPrint;

        public async Task LoadData()
        {
            // The loads run one after the other. The second one starts only after the documents
            // have been stored.
            await LoadDocumentsAsync();
            await LoadPaymentsAsync();
        }

        public string ShowParagonPrintPreview()
        {
            // Reading SalesReport here creates the report if it is not there yet, using whatever
            // data has been loaded so far.
            return RalsaLioPrintHelper.GetParagonForPreview(SalesReport, Printer);
        }

        private Task LoadDocumentsAsync()
        {
            return Task.Run(() =>
            {
                SaleVoucherRepository saleVoucherRepository = ContainerProvider.Resolve<SaleVoucherRepository>();
                Documents = saleVoucherRepository.GetDocuments(ReportsFilter).ToList();
            });
        }

        private Task LoadPaymentsAsync()
        {
            return Task.Run(() =>
            {
                SaleVoucherRepository saleVoucherRepository = ContainerProvider.Resolve<SaleVoucherRepository>();
                HistoryPaymentMethods = saleVoucherRepository.GetHistoryPaymentMethods(ReportsFilter).ToList();
            });
        }

        public SalesReportPrintService(PeriodType periodType, DateTime startOfPeriod, DateTime endOfPeriod, Settings settings, CultureInfo cultureInfo, Printer printer)
        {
            PeriodType = periodType;
            StartOfPeriod = startOfPeriod;
            EndOfPeriod = endOfPeriod;
            Settings = settings;
            CultureInfo = cultureInfo;
            Printer = printer;

            ReportsFilter = new ReportsFilter();
            // Initialize runs first, so the period dates and flags set below override whatever
            // defaults it applies.
            ReportsFilter.Initialize();
            ReportsFilter.DateFrom = startOfPeriod;
            ReportsFilter.DateTo = endOfPeriod;
            ReportsFilter.IsWithdrawal = false; // false intentionally - we don't want to display withdrawal data in sales report
            ReportsFilter.IsDeposit = false; // false intentionally - we don't want to display deposit data in sales report
        }
    }
}
