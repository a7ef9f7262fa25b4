using System;
using ralsaLio.Models;
using ralsaLio.Models.Documents;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Services.XmlFileNameProviders
{
    /// <summary>
    /// Provides the name of file for exported files from Documents export.
    /// </summary>
    /// <typeparam name="TDocument">The type of the document.</typeparam>
    /// <typeparam name="TDocumentItem">The type of the document item.</typeparam>
    [IocRegisterIncludingInterfacesAsMultiInstance]
    public abstract class DocumentXmlFileNameProviderBase<TDocument, TDocumentItem> : IDocumentXmlFileNameProvider<TDocument, TDocumentItem>
        where TDocument : DocumentBase<TDocumentItem> where TDocumentItem : DocumentItemBase, new()
    {
        /// <summary>
        /// Gets the prefix for file for a single document.
        /// </summary>
        protected abstract string SingleDocumentFileNamePrefix { get; }

        /// <summary>
        /// Gets the prefix for file for the list of documents.
        /// </summary>
        protected abstract string MultipleDocumentsFileNamePrefix { get; }

        /// <summary>
        /// Returns the name of file for exporting the single document.
        /// </summary>
        public string GetDocumentExportXmlFileName()
        {
            // Example: prefix "Issue slip" at 14:05:09 on 3 March 2024 gives "Issue
            // slip-240303140509.xml".
            return GetExportXmlFileName(SingleDocumentFileNamePrefix);
        }

        /// <summary>
        /// Returns the name of file for exporting the list of documents.
        /// </summary>
        public string GetDocumentsExportXmlFileName()
        {
            return GetExportXmlFileName(MultipleDocumentsFileNamePrefix);
        }

        private string GetExportXmlFileName(string beginningOfFileName)
        {
            // Local time to the second; two exports with the same prefix in the same second get
            // the same name.
            return string.Format("{0}-{1:yyMMddHHmmss}.xml", beginningOfFileName, DateTime.Now);
        }
    }
}
