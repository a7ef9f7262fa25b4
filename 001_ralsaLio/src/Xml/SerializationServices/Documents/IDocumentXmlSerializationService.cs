/*
 * Turns documents into lists of XDocuments and names a folder for them.
 */
using ralsaLio.Models.Documents;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace ralsaLio.Xml.SerializationServices.Documents
{
    public interface IDocumentXmlSerializationService<TDocument, TDocumentItem>
        where TDocument : DocumentBase<TDocumentItem>
        where TDocumentItem : DocumentItemBase, new()
    {
        string FolderName { get; }

        /// <summary>
        /// This overload takes a package number; the next takes item lists keyed by document Guid
        /// instead, and both take a flag for older versions.
        /// </summary>
        List<XDocument> GetXmlDocuments(IEnumerable<TDocument> documents, int packageNumber, bool isForOlderPohoda);

        List<XDocument> GetXmlDocuments(IEnumerable<TDocument> documents,
            Dictionary<Guid, List<TDocumentItem>> documentItems, bool isForOlderPohoda);
    }
}
