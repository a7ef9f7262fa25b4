/*
 * Offers a document's report variants in an action sheet, then previews, shares, prints or exports
 * the chosen variant as PDF. Subclasses supply the variants and turn a variant plus a document
 * into a printable; all other steps are shared here. Printer settings come from the company cache
 * and the repository from the container, both fetched on first use. Initialize must supply a
 * navigation service before any preview that navigates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ralsaLio.Constants;
using ralsaLio.Models;
using ralsaLio.Models.Documents;
using ralsaLio.Models.PrintContainers.Documents;
using ralsaLio.Navigation;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase.Documents;
using ralsaLio.Resources;
using ralsaLio.Utils;
using ralsaLio.Utils.Attributes;
using Newtonsoft.Json;
using Prism.Navigation;
using Prism.Services;
using Velsara.Common.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using PrinterPort = Velsara.Print.Constants.PrinterPort;
using PrintHelper = Velsara.Print.Utils.PrintHelper;

namespace ralsaLio.Services.DocumentAction.Print
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    public abstract class DocumentPrintServiceBase<TDocument, TDocumentItem, TPrintReportConfiguration> : IDocumentPrintService<TDocument, TDocumentItem>
        where TDocument : DocumentBase<TDocumentItem>, new()
        where TDocumentItem : DocumentItemBase, new()
        where TPrintReportConfiguration : DocumentPrintConfigurationBase
    {
        private Printer printer;
        private IDocumentRepository<TDocument, TDocumentItem> documentRepository;
        
        protected abstract IPrintable GetPrintable(TPrintReportConfiguration printConfiguration, TDocument document);
        
        protected abstract IEnumerable<TPrintReportConfiguration> GetPrintReport();

        protected INavigationService NavigationService { get; private set; }

        /// <summary>
        /// A copy made by serializing and deserializing the cached printer with Json.NET, so this
        /// instance works on its own object. It is taken only once, so later changes to the cached
        /// printer are not seen here.
        /// </summary>
        private Printer Printer =>
            printer ?? (printer = JsonConvert.DeserializeObject<Printer>(JsonConvert.SerializeObject(CompanyCacheProvider.Printer)));

        protected IDocumentRepository<TDocument,TDocumentItem> DocumentRepository =>
            documentRepository ?? (documentRepository = ContainerProvider.Resolve<IDocumentRepository<TDocument, TDocumentItem>>());

        /// <summary>
        /// Loads the document by id and continues with the overload below.
        /// </summary>
        public async Task ShowReportSelectionAndExecuteExportAction(Guid documentId, ExportTypeEnum exportType)
        {
            var document = DocumentRepository.Get(documentId);
            await ShowReportSelectionAndExecuteExportAction(document, exportType);
        }
        
        /// <summary>
        /// Builds one button per configuration, labelled with its PrintSetName, plus a cancel
        /// button. Each button's task wraps a call to SelectOperationByExportType that captures the
        /// document, that button's configuration and the export type. applyIsBusy is passed as
        /// true.
        /// </summary>
        public async Task ShowReportSelectionAndExecuteExportAction(TDocument document, ExportTypeEnum exportType)
        {
            var configurations = GetPrintReport();
            var actionSheetFactories = new List<ActionSheetButtonFactory>();
            foreach (var config in configurations)
            {
                var actionSheetFactory = new ActionSheetButtonFactory(config.PrintSetName, () => new Task(async () =>
                {
                    await SelectOperationByExportType(document, config, exportType);
                }), applyIsBusy: true);

                actionSheetFactories.Add(actionSheetFactory);
            }

            var actionSheetButtons = actionSheetFactories
                .Select(a => a.ToActionSheetButton())
                .ToList();

            actionSheetButtons.Add(ActionSheetButton.CreateCancelButton(Strings.Cancel, CancelActionSheet));

            await DependencyService.Get<IDialogService>().DisplayActionSheetAsync(Strings.Report, actionSheetButtons.ToArray());
        }

        /// <summary>
        /// Any export type other than the four handled here throws ArgumentOutOfRangeException.
        /// </summary>
        private async Task SelectOperationByExportType(TDocument document, TPrintReportConfiguration printReportConfiguration, ExportTypeEnum exportType)
        {
            switch (exportType)
            {
                case ExportTypeEnum.Preview:
                    await DocumentPrintPreview(printReportConfiguration, document);
                    break;
                case ExportTypeEnum.Share:
                    await Share(document, printReportConfiguration);
                    break;
                case ExportTypeEnum.Print:
                    await PrintWithSelectedReportConfiguration(printReportConfiguration, document);
                    break;
                case ExportTypeEnum.PdfExport:
                    await ExportToPdf(document, printReportConfiguration);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(exportType), exportType, null);
            }
        }

        /// <summary>
        /// The cancel button's action has nothing to do.
        /// </summary>
        private void CancelActionSheet()
        {
        }

        /// <summary>
        /// Print failures are logged and their message is shown as a notification instead of being
        /// passed up to the caller.
        /// </summary>
        private async Task PrintWithSelectedReportConfiguration(TPrintReportConfiguration printReportConfiguration, TDocument document)
        {
            try
            {
                await RalsaLioPrintHelper.Print(GetPrintable(printReportConfiguration, document), Printer);
            }
            catch (Exception e)
            {
                ExceptionService.LogException(e);
                DependencyService.Get<IDialogService>().ShowNotification(e.Message);
            }
        }

        /// <summary>
        /// Must be called before any non-PDF preview, because DocumentPrintPreview navigates with
        /// this service.
        /// </summary>
        public void Initialize(INavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        private async Task DocumentPrintPreview(TPrintReportConfiguration printReportConfiguration, TDocument document)
        {
            // With a PDF port and receipt (Paragon) format, the preview is a PDF in the
            // temp directory. Otherwise the receipt text is shown on the print preview page.
            if (Printer.Port == PrinterPort.PDF
                && Printer.Format == PrintFormat.Paragon)
            {
                // Here useTempDir is true, unlike a plain PDF export; ExportToPdf also swaps the
                // Paragon format for A4.
                await ExportToPdf(document, true, printReportConfiguration);
            }
            else
            {
                var printContainer = GetPrintable(printReportConfiguration, document);
                // The printable is rendered to receipt text for the current printer and passed to
                // PrintPreviewPage under the key "PrintPreview".
                var paragon = RalsaLioPrintHelper.GetParagonForPreview(printContainer, Printer);

                var navigationParameters = new NavigationParameters() { { "PrintPreview", paragon } };
                await NavigationService.NavigateToAsync("PrintPreviewPage", navigationParameters);
            }
        }

        private async Task ExportToPdf(TDocument document, TPrintReportConfiguration printReportConfiguration)
        {
            await ExportToPdf(document, false, printReportConfiguration);
        }

        /// <summary>
        /// Example: with the PDF port, Paragon format and a MAC address that PrintHelper does not
        /// treat as PDF, BeforePdfPrint returns Paragon and the check below swaps it for A4. With
        /// another port and the same MAC address, the format stays Paragon.
        /// </summary>
        private async Task ExportToPdf(TDocument document, bool useTempDir, TPrintReportConfiguration printReportConfiguration)
        {
            var (printContainer, format) = BeforePdfPrint(document, printReportConfiguration);

            // With a PDF port, receipt format is replaced by A4 for the PDF.
            if (Printer.Port == PrinterPort.PDF && Printer.Format == PrintFormat.Paragon)
            {
                format = PrintFormat.A4;
            }

            // A new PdfPrinter carries the chosen format, so the cached Printer copy is left
            // unchanged.
            var printer = new PdfPrinter { Port = Printer.Port, Format = format };

            await DependencyService.Get<IExportService>().ExportAsPdf(printContainer, useTempDir, false, printer);
        }

        /// <summary>
        /// Builds the printable and picks the PDF format. The printer's own format is kept only
        /// when PrintHelper treats its MAC address as PDF; otherwise Paragon is used.
        /// </summary>
        private (IPrintable, PrintFormat) BeforePdfPrint(TDocument document, TPrintReportConfiguration printReportConfiguration)
        {
            var printContainer = GetPrintable(printReportConfiguration, document);

            var format = Printer.Format;
            if (!PrintHelper.IsPdfMacAddress(Printer.MacAddress))
                format = PrintFormat.Paragon;

            return (printContainer, format);
        }
        
        /// <summary>
        /// Works like ExportToPdf but passes true as the third ExportAsPdf argument and skips the
        /// A4 swap, so a PDF-port Paragon printer shares in Paragon format.
        /// </summary>
        private async Task Share(TDocument document, TPrintReportConfiguration printReportConfiguration)
        {
            var (printContainer, format) = BeforePdfPrint(document, printReportConfiguration);
            var printer = new PdfPrinter { Port = Printer.Port, Format = format };

            await DependencyService.Get<IExportService>().ExportAsPdf(printContainer, false, true, printer);
        }
    }
}
