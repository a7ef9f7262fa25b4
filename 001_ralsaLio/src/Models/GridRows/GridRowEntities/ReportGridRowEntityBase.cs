/*
 * Common base for report entities: it holds the owning document's id and a date that is passed
 * through GetLocalTimeFromUtcDatabaseTime on every set.
 */
using System;

namespace ralsaLio.Models.GridRows.GridRowEntities
{
    public abstract class ReportGridRowEntityBase : EntityBase, IReportGridRowEntity
    {
        private DateTimeOffset date;

        public Guid DocumentId { get; set; }

        public DateTimeOffset Date { get => date; set => date = GetLocalTimeFromUtcDatabaseTime(value); }
    }
}
