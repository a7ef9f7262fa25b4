/*
 * Handles issue slip responses with the shared document rules and reports every error or warning
 * note.
 */
using System.Xml.Linq;
using ralsaLio.Models.Documents.IssueSlip;
using ralsaLio.Repositories.CompanyDatabase.Documents;

namespace ralsaLio.Xml.ResponseManagers.Documents
{
    /// <inheritdoc />
    public class IssueSlipResponseManager : DocumentResponseManagerBase<IssueSlip, IssueSlipItem, IssueSlipRepository>
    {
        /// <summary>
        /// Always true, so no detail's note is kept out of the messages.
        /// </summary>
        protected override bool IgnoreError(XElement responseDetail, string errorNumber, bool addMessage)
        {
            return true;
        }
    }
}
