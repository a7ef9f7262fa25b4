/*
 * Stores one row of current and maximum counts per agenda type, which can be replaced as a whole
 * list, fetched by type, or updated in place with a raw SQL statement.
 */
using System.Collections.Generic;
using System.Linq;
using ralsaLio.Api;
using ralsaLio.Models;

namespace ralsaLio.Repositories.CompanyDatabase
{
    public class AgendaRecordCountRepository : CompanyDatabaseRepositoryBase<AgendaRecordCount>
    {
        public void DeleteOldAndSaveNewAgendaRecordCounts(List<AgendaRecordCount> newAgendaRecordCounts)
        {
            DoInTransaction(() =>
            {
                DeleteAll();
                InsertAll(newAgendaRecordCounts, false);
            });
        }

        public AgendaRecordCount Get(RecordCountAgendaType recordCountAgendaType)
        {
            // SingleOrDefault returns default when no row has this agenda type and throws if more
            // than one row does.
            return GetQuery().SingleOrDefault(r => r.AgendaType == recordCountAgendaType);
        }

        public void Update(RecordCountAgendaType recordCountAgendaType, int currentCount, int maxCount)
        {
            // The :D format writes the enum as its underlying integer, so the WHERE clause
            // compares numbers; for example, an agenda type whose value is 2 becomes "= 2".
            var sqlCommand =
                $"UPDATE {nameof(AgendaRecordCount)} " +
                $"SET {nameof(AgendaRecordCount.CurrentCount)} = {currentCount}, {nameof(AgendaRecordCount.MaxCount)} = {maxCount} " +
                $"WHERE {nameof(AgendaRecordCount.AgendaType)} = {recordCountAgendaType:D}";

            Connection.Execute(sqlCommand);
        }
    }
}
