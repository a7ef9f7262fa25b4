using ralsaLio.Constants.Xml;
using ralsaLio.Models.Documents.IssueSlip;
using ralsaLio.Repositories.CompanyDatabase.Documents;
using ralsaLio.Resources;
using ralsaLio.Xml.ResponseManagers.Documents;

namespace ralsaLio.Xml.ExportManagers.Documents
{
    /// <inheritdoc />
    public class IssueSlipExportManager : DocumentExportManagerBase<IssueSlip, IssueSlipItem, IssueSlipRepository, IssueSlipResponseManager>
    {
        // Properties
        #region Properties

        /// <inheritdoc />
        protected override AgendaType AgendaType => AgendaType.IssueSlip;

        /// <inheritdoc />
        protected override string ProgressMessage => Strings.SynchronizationOfIssueSlips;

        #endregion
    }
}
