/*
 * Collects per-agenda synchronization details in a list that starts empty;
 * GetDocumentSynchronizationResultDetail returns a new list holding only the Document and
 * IssueSlip entries.
 */
using System.Collections.Generic;
using System.Linq;
using ralsaLio.Constants.Xml;

namespace ralsaLio.Xml
{
    public class SynchronizationResult
    {
        public IList<SynchronizationResultDetail> Items { get; set; }

        public SynchronizationResult()
        {
            Items = new List<SynchronizationResultDetail>();
        }

        public List<SynchronizationResultDetail> GetDocumentSynchronizationResultDetail()
        {
            return Items.Where(i => i.AgendaType == AgendaType.Document || i.AgendaType == AgendaType.IssueSlip).ToList();
        }
    }
}
