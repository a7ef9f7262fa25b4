/*
 * Builds a printable report of sold items for a period by grouping history document items into
 * SaleByStockItem rows. Only the A4 PDF output is supported; the receipt and preview outputs
 * throw. The company, culture and sync type are read from CompanyCacheProvider when the report is
 * constructed.
 */
using ralsaLio.Constants;
using ralsaLio.Export;
using ralsaLio.Models.GridRows;
using ralsaLio.Models.GridRows.GridRowEntities;
using ralsaLio.Models.GridRowGroups.Factories.Reports;
using ralsaLio.Providers;
using ralsaLio.Resources;
using ralsaLio.Utils;
using Velsara.Common.Extensions;
using Velsara.Common.Interfaces;
using Velsara.Common.Models;
using Velsara.Pdf.PDF;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace ralsaLio.Models
{
    public class StockItemReport : StockItemReportBase, IPrintable
    {
        public StockItemReport(IEnumerable<ItemReportGridRowEntity> historyDocumentItems, DateTime startOfPeriod,
           DateTime endOfPeriod, CultureInfo cultureInfo, DocumentOrderType orderType) : base(CompanyCacheProvider.ActiveCompany, cultureInfo)
        {
            StartOfPeriod = startOfPeriod;
            EndOfPeriod = endOfPeriod;
            // Cash box names are shown only when the active sync type is MServer or Package.
            IsCashBoxNameVisible = CompanyCacheProvider.Settings.SyncType.In(SyncTypeEnum.MServer, SyncTypeEnum.Package);

            // The rows are built once, here, and are not rebuilt if the source items change later.
            ItemReportList = ConvertHistoryDocumentItemsToItemReportList(historyDocumentItems, orderType);
        }

        private List<SaleByStockItem> ConvertHistoryDocumentItemsToItemReportList(IEnumerable<ItemReportGridRowEntity> historyDocumentItems, DocumentOrderType documentOrder)
        {
            // Grouping and ordering are delegated to the IDocumentItemsGridRowGroupFactory from
            // the container. Each resulting group becomes one row, and its Amount becomes
            // TotalPrice.
            return ContainerProvider.Resolve<IDocumentItemsGridRowGroupFactory>().GroupAndOrderHistoryDocumentItems(historyDocumentItems, documentOrder)
                     .Select(i => new SaleByStockItem { Name = i.Name, Quantity = i.Quantity, UnitOfMeasurement = i.UnitOfMeasurement, Price = i.Price, TotalPrice = i.Amount }).ToList();
        }

        protected override string ReportTypeName => string.Empty;

        public string AppCenterSetName => "ItemsReport";

        /// <summary>
        /// Only the A4 PDF path is implemented. This method and the two after it throw
        /// NotSupportedException, so callers must not ask for receipt-printer, receipt-PDF or
        /// preview output.
        /// </summary>
        public IEnumerable<byte> GetParagonForParagonPrinter(Printer printer)
        {
            throw new NotSupportedException();
        }

        public string GetParagonForPdf()
        {
            throw new NotSupportedException();
        }

        public string GetParagonForPreview()
        {
            throw new NotSupportedException();
        }

        public PdfSet GetA4Pdf(Dictionary<string, object> context)
        {
            return new PdfStockItemReport(this, context, FormattedSharedStrings.GetLocalizedFooterCreatedInLabel(CultureInfo));
        }

        public string GetPdfFileName()
        {
            return PdfHelper.ItemsReportFileName;
        }

        CultureInfo IPrintable.CultureInfo => CultureInfo;

        /// <summary>
        /// Addresses the mail to the active company's own email, with the PDF file name without its
        /// extension as the subject.
        /// </summary>
        public EmailContainer GetSharePdfEmailContainer(string path)
        {
            return new EmailContainer
            {
                To = CompanyCacheProvider.ActiveCompany.Email,
                Subject = Path.GetFileNameWithoutExtension(path),
                Body = Strings.ItemsReportEmailSubject
            };
        }

        /// <summary>
        /// Identical to the share container except that Cc is set explicitly to an empty string.
        /// </summary>
        public EmailContainer GetSendPdfEmailContainer(string path)
        {
            return new EmailContainer
            {
                To = CompanyCacheProvider.ActiveCompany.Email,
                Cc = string.Empty,
                Subject = Path.GetFileNameWithoutExtension(path),
                Body = Strings.ItemsReportEmailSubject
            };
        }
    }
}
