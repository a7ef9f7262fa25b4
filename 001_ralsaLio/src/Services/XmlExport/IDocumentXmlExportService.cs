/*
 * Exports documents to an XML file; item lists keyed by document Guid are optional and default to
 * null.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ralsaLio.Services.XmlExport
{
    public interface IDocumentXmlExportService<TDocument, TDocumentItem>
    {
        Task ExportDocumentToXml(List<TDocument> documents,
            string fileName,
            Dictionary<Guid, List<TDocumentItem>> documentItems = null);
    }
}
