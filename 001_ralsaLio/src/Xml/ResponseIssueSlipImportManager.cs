/*
 * Binds the response import base to issue slips: it uses the issue slip repository, reads files
 * named by XmlFileName "SKPV", and reports issue-slip progress.
 */
using ralsaLio.Constants.Xml;
using ralsaLio.Models.Documents.IssueSlip;
using ralsaLio.Repositories.CompanyDatabase.Documents;
using ralsaLio.Resources;

namespace ralsaLio.Xml
{
    public class ResponseIssueSlipImportManager : ResponseDocumentsImportManagerBase<IssueSlip, IssueSlipItem, IssueSlipRepository>
    {
        protected override string XmlFileName => "SKPV";
        protected override AgendaType AgendaType => AgendaType.IssueSlip;
        protected override string ProgressMessage => Strings.SynchronizationOfIssueSlipsResponse;
    }
}
