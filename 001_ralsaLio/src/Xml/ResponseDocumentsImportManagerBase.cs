/*
 * Reads response XML files from the imported-files path and applies each one to the documents
 * already stored. All documents with their items are loaded once. Each response is passed,
 * together with that list, the repository and the shared SynchronizationResult, to a resolved
 * IResponseManagerHelper. Processed responses are also appended to Xml.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ralsaLio.Constants.Xml;
using ralsaLio.Models;
using ralsaLio.Models.Documents;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase.Documents;

namespace ralsaLio.Xml
{
    public abstract class ResponseDocumentsImportManagerBase<TDocument, TDocumentItem, TDocumentRepository> : SynchronizationManagerBase<ResponseInfo>
        where TDocument : DocumentBase<TDocumentItem>, new()
        where TDocumentItem : DocumentItemBase, new()
        where TDocumentRepository : DocumentRepositoryBase<TDocument, TDocumentItem>
    {
        private TDocumentRepository documentRepository;

        protected override XName ResponsePackSubRootElementName
        {
            get
            {
                return CommonXmlName.RspResponsePackItem;
            }
        }

        protected TDocumentRepository DocumentRepository
        {
            get
            {
                // The repository is resolved on first access and cached in the field for later
                // calls.
                return documentRepository ?? (documentRepository = ContainerProvider.Resolve<TDocumentRepository>());
            }
        }

        public SynchronizationResultDetail ProcessImportResponse()
        {
            List<XDocument> xmlToProcessDocuments;
            try
            {
                xmlToProcessDocuments = FileService.LoadXmlsFromDir(GetImportedXmlPath());
            }
            catch (System.IO.DirectoryNotFoundException)
            {
                // A missing directory or file is not an error here: the current result is returned
                // and no response is processed.
                return SynchronizationResult;
            }
            catch (System.IO.FileNotFoundException)
            {
                return SynchronizationResult;
            }

            // Loaded once and shared by every response file, so all files match against the same
            // in-memory documents.
            var existingDocumentList = DocumentRepository.GetAllWithItems().ToList();
            var responseManagerHelper = ContainerProvider.Resolve<IResponseManagerHelper<TDocument, TDocumentRepository>>();

            foreach (var xResponse in xmlToProcessDocuments)
            {
                // Runs for each response before the helper processes it.
                GetCompanyKey(xResponse);
                DoUnitIdentification(xResponse);
                responseManagerHelper.ProcessResponse(xResponse, existingDocumentList, DocumentRepository, SynchronizationResult);
                // Responses are concatenated with no separator, so two files produce one
                // continuous string.
                Xml += xResponse.ToString();
            }

            return SynchronizationResult;
        }

        public string Xml { get; set; } = string.Empty;
    }
}
