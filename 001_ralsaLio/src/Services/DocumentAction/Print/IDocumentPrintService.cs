/*
 * Exports a document after the user picks a report, taking either a loaded document or its Guid
 * together with an export type. The two overloads let callers skip loading the document when they
 * hold only its id. Initialize receives a Prism navigation service.
 */
using ralsaLio.Constants;
using ralsaLio.Models.Documents;
using System;
using System.Threading.Tasks;
using Prism.Navigation;

namespace ralsaLio.Services.DocumentAction.Print
{
    public interface IDocumentPrintService<TDocument, TDocumentItem>
        where TDocument : DocumentBase<TDocumentItem>, new()
        where TDocumentItem : DocumentItemBase, new()
    {
        void Initialize(INavigationService navigationService);

        Task ShowReportSelectionAndExecuteExportAction(TDocument document, ExportTypeEnum exportType);

        Task ShowReportSelectionAndExecuteExportAction(Guid documentId, ExportTypeEnum exportType);
    }
}
