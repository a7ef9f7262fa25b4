/*
 * Produces XML export file names for one document or for several. Each name is a prefix supplied
 * by the derived document type, a hyphen and the local time as yyMMddHHmmss, so two exports
 * started within the same second get the same name.
 */
using System;
using ralsaLio.Models.Documents;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Services.FileNameProviders.XmlFileNameProviders
{
	[IocRegisterIncludingInterfacesAsMultiInstance]
	public abstract class DocumentXmlFileNameProviderBase<TDocument, TDocumentItem> : IDocumentXmlFileNameProvider<TDocument, TDocumentItem>
		where TDocument : DocumentBase<TDocumentItem>
		where TDocumentItem : DocumentItemBase, new()
	{
		protected abstract string SingleDocumentFileNamePrefix { get; }
		protected abstract string MultipleDocumentsFileNamePrefix { get; }

		public string GetDocumentExportXmlFileName() => GetExportXmlFileName(SingleDocumentFileNamePrefix);

		public string GetDocumentsExportXmlFileName() => GetExportXmlFileName(MultipleDocumentsFileNamePrefix);

		private string GetExportXmlFileName(string beginningOfFileName) =>
			$"{beginningOfFileName}-{DateTime.Now:yyMMddHHmmss}.xml";
	}
}
