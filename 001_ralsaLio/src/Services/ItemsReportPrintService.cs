/*
 * Builds a stock item report for a date range. LoadData runs a repository query on a background
 * task, filtered by the period bounds given to the constructor, and stores the resulting history
 * items. Printable then wraps those items in a StockItemReport on first access. That means
 * LoadData must finish before Printable is read.
 */
using ralsaLio.Constants;
using ralsaLio.Models;
using ralsaLio.Models.DocumentFilters;
using ralsaLio.Models.GridRows.GridRowEntities;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase.Documents;
using ralsaLio.Resources;
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace ralsaLio.Services
{
    class ItemsReportPrintService : IPrintReportService
    {
        private StockItemReport stockItemReport;

        public PeriodType PeriodType { get; private set; }
        public DateTime StartOfPeriod { get; private set; }
        public DateTime EndOfPeriod { get; private set; }
        public Settings Settings { get; private set; }
        public DocumentOrderType OrderType { get; set; }

        public CultureInfo CultureInfo { get; }

        public System.Collections.Generic.List<ItemReportGridRowEntity> HistoryDocumentItems { get; private set; }

        public IPrintable Printable
        {
            get
            {
                // The report is created once and cached. If it is built before LoadData completes,
                // it gets a null item list. Later changes to OrderType or reloaded data do not
                // reach a report that already exists.
                return stockItemReport ?? (stockItemReport = new StockItemReport(HistoryDocumentItems, StartOfPeriod, EndOfPeriod, CultureInfo, OrderType));
            }
        }

        public string PrintBusyMessage => Strings.ItemsReportPrint;

        public Task LoadData()
        {
            return LoadItemsAsync();
        }

        public string ShowParagonPrintPreview()
        {
            throw new NotImplementedException();
        }

        private Task LoadItemsAsync()
        {
            // Runs on the thread pool, and the property is assigned only after ToList has pulled
            // every row.
            return Task.Run(() =>
            {
                SaleVoucherRepository saleVoucherRepository = ContainerProvider.Resolve<SaleVoucherRepository>();

                var reportsFilter = new ReportsFilter();
                // Initialize runs before the dates are set, so the period bounds given here
                // override whatever defaults it applies.
                reportsFilter.Initialize();
                reportsFilter.DateFrom = StartOfPeriod;
                reportsFilter.DateTo = EndOfPeriod;

                HistoryDocumentItems = saleVoucherRepository.GetHistoryDocumentItems(reportsFilter).ToList();
            });
        }

        public ItemsReportPrintService(PeriodType periodType, DateTime startOfPeriod, DateTime endOfPeriod, Settings settings, CultureInfo cultureInfo, DocumentOrderType orderType)
        {
            PeriodType = periodType;
            StartOfPeriod = startOfPeriod;
            EndOfPeriod = endOfPeriod;
            Settings = settings;
            OrderType = orderType;
            CultureInfo = cultureInfo;
        }
    }
}
