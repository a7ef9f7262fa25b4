using System;
using System.Collections.Generic;
using System.Linq;
using Velsara.Common.Constants.Enums;
using Velsara.Common.Extensions;
using ralsaLio.Models.Documents.IssueSlip;

namespace ralsaLio.Repositories.CompanyDatabase.Documents
{
    public class IssueSlipRepository : DocumentRepositoryBase<IssueSlip, IssueSlipItem>
    {
        public override void Initialize()
        {
            Connection.CreateTable<IssueSlip>();
            Connection.CreateTable<IssueSlipItem>();
        }

        public override IEnumerable<IssueSlip> GetAllWithItems()
        {
            IssueSlip AddItemsToIssueSlip(IssueSlip issueSlip, IEnumerable<IssueSlipItem> issueSlipItems)
            {
                issueSlip.Items.AddRange(issueSlipItems);
                return issueSlip;
            }

            // Each slip is paired with the items whose MasterId equals its Id, and the items are
            // appended to its Items list; a slip with no items still comes back, with no items
            // added.
            return GetQuery().GroupJoin(Connection.Table<IssueSlipItem>(),
                 slip => slip.Id,
                 item => item.MasterId,
                 AddItemsToIssueSlip);
        }

        /// <summary>
        /// Export uses the same filtered set, so a slip is exported exactly when it qualifies for
        /// desktop sync.
        /// </summary>
        public override IEnumerable<IssueSlip> GetAllForPhSync()
        {
            return GetAllWithItems().Where(PhSyncStatusPhSynchronizationFilter);
        }

        public override IEnumerable<IssueSlip> GetAllForMphSync()
        {
            return GetAllWithItems().Where(PhSyncStatusMPhSynchronizationFilter);
        }

        public override IEnumerable<IssueSlip> GetAllWithItemsForPackageExport()
        {
            return GetAllForPhSync();
        }

        protected override List<IssueSlip> GetDocumentsForPackageExportCounts()
        {
            // We need this magic activity due to usage of PhSyncStatus column in query below.
            // GetAllWithItems() uses fluent expression (linq) which supports types mapping from reflection
            // but we need to set selected column value to right place. Querry is based on SQL -> Table name taken from class name (case-sensitive) etc.
            return Connection.Query<IssueSlip>(@"SELECT PhSyncStatus FROM IssueSlip");
        }

        /// <summary>
        /// Left empty, so deleting slips by id removes no other rows here.
        /// </summary>
        protected override void DeleteDocumentRelatedEntitiesByDocumentIds(List<Guid> documentIdsToDelete) { }

        protected override string GetDocumentTypeColumnExpression()
        {
            // The "D" format yields the enum's numeric value as a string, not its name.
            return DocumentTypeEnum.IssueSlip.ToString("D");
        }
    }
}
