/*
 * Binds the generic document sync manager to issue slips, supplying the agenda type and the
 * progress and export messages it reports.
 */
using ralsaLio.Constants.Xml;
using ralsaLio.Api.Models.Documents.IssueSlip;
using ralsaLio.Models.Documents.IssueSlip;
using ralsaLio.Resources;

namespace ralsaLio.Api.Services.DocumentManagers
{
    public class IssueSlipMphSyncManager : DocumentMphSyncManagerBase<IssueSlip, IssueSlipItem, IssueSlipDto, IssueSlipItemDto>
    {
        protected override AgendaType AgendaType => AgendaType.IssueSlip;

        protected override string ProgressMessage => Strings.SynchronizationOfIssueSlips;

        protected override string ExportMessage => Strings.ExportIssueSlips;
    }
}
