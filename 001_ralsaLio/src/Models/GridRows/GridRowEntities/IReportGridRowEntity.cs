/*
 * Read-only report row data: a DocumentId Guid and a DateTimeOffset date.
 */
using System;

namespace ralsaLio.Models.GridRows.GridRowEntities
{
    public interface IReportGridRowEntity
    {
        Guid DocumentId { get; }
        DateTimeOffset Date { get; }
    }
}
