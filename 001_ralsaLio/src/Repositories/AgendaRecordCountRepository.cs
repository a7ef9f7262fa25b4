/*
 * Keeps one row of current and maximum record counts per agenda type. The whole set can be
 * replaced in one transaction, a row can be looked up by type, and a row's two counts can be
 * rewritten in place with raw SQL.
 */
using System.Collections.Generic;
using System.Linq;
using ralsaLio.Api;
using ralsaLio.Models;

namespace ralsaLio.Repositories
{
    public class AgendaRecordCountRepository : RepositoryBase<AgendaRecordCount>
    {
        public void DeleteOldAndSaveNewAgendaRecordCounts(List<AgendaRecordCount> newAgendaRecordCounts)
        {
            // The delete and the insert share one transaction, so a failed insert does not leave
            // the table emptied. The insert passes runInTransaction false because it already runs
            // inside the transaction opened here.
            DoInTransaction(() =>
            {
                DeleteAll();
                InsertAll(newAgendaRecordCounts, runInTransaction: false);
            });
        }

        public AgendaRecordCount Get(RecordCountAgendaType recordCountAgendaType)
        {
            // Returns null when no row has the type, and throws when more than one row has it.
            return GetQuery().SingleOrDefault(r => r.AgendaType == recordCountAgendaType);
        }

        public void Update(RecordCountAgendaType recordCountAgendaType, int currentCount, int maxCount)
        {
            // Table and column names come from nameof, so renaming the model or its properties
            // changes this SQL. The D format writes the enum as its integer, so an agenda type
            // whose value is 3 gives "WHERE AgendaType = 3".
            Connection.Execute($"UPDATE {nameof(AgendaRecordCount)} " +
                               $"SET {nameof(AgendaRecordCount.CurrentCount)} = {currentCount}, " +
                               $"{nameof(AgendaRecordCount.MaxCount)} = {maxCount} " +
                               $"WHERE {nameof(AgendaRecordCount.AgendaType)} = {recordCountAgendaType:D}");
        }
    }
}
