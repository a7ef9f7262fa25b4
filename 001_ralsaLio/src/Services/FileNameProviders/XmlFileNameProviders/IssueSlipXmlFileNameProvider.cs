/*
 * Names issue slip XML exports, using the localized singular and plural issue slip strings as the
 * file name prefixes.
 */
using ralsaLio.Models.Documents.IssueSlip;
using ralsaLio.Resources;

namespace ralsaLio.Services.FileNameProviders.XmlFileNameProviders
{
	public class IssueSlipXmlFileNameProvider : DocumentXmlFileNameProviderBase<IssueSlip, IssueSlipItem>
	{
		protected override string SingleDocumentFileNamePrefix => Strings.IssueSlip;
		protected override string MultipleDocumentsFileNamePrefix => Strings.IssueSlips;
	}
}
