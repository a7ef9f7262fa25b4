using ralsaLio.Models.Documents.IssueSlip;
using ralsaLio.Resources;

namespace ralsaLio.Services.XmlFileNameProviders
{
    /// <summary>
    /// Provides the name of file for exported xml files from Issue slip documents export.
    /// </summary>
    public class IssueSlipXmlFileNameProvider : DocumentXmlFileNameProviderBase<IssueSlip, IssueSlipItem>
    {
        /// <summary>
        /// Gets the prefix for file for a single document.
        /// </summary>
        /// <value>Issue slip</value>
        protected override string SingleDocumentFileNamePrefix => Strings.IssueSlip;

        /// <summary>
        /// Gets the prefix for file for the list of documents.
        /// </summary>
        /// <value>Issue slips</value>
        protected override string MultipleDocumentsFileNamePrefix => Strings.IssueSlips;
    }
}
