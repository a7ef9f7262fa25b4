/*
 * Keeps the history of synchronization runs and derives from it the next run number and the most
 * recent run date. The public methods choose a combination of sync type, package type and agenda.
 * The private GetQuery narrows the table with one Where for each filter that is given. The private
 * helpers then take the highest Number plus one, or the newest Date, from the rows that remain.
 * Numbering is therefore separate for each filter combination.
 */
using ralsaLio.Constants;
using ralsaLio.Constants.Xml;
using ralsaLio.Database.Connections;
using ralsaLio.Models;
using SQLite;
using System;
using System.Linq;
using System.Linq.Expressions;
using Unity;

namespace ralsaLio.Repositories.CompanyDatabase
{
    public class SynchronizationHistoryRepository : CompanyDatabaseRepositoryBase<SynchronizationHistory>
    {
        [InjectionConstructor]
        public SynchronizationHistoryRepository()
        { }

        public SynchronizationHistoryRepository(DatabaseConnection connection)
            : base(connection)
        { }

        /// <summary>
        /// A null agenda means no agenda filter, so the number counts runs of that sync type across
        /// all agendas.
        /// </summary>
        public int GetNextNumber(SyncTypeEnum syncType, AgendaType? agendaType)
        {
            var synchronizationHistoryTableQuery = GetQuery(syncType, null, agendaType);
            return GetNextNumber(synchronizationHistoryTableQuery);
        }

        public int GetNextNumber(SyncTypeEnum syncType)
        {
            var synchronizationHistoryTableQuery = GetQuery(syncType, null, null);
            return GetNextNumber(synchronizationHistoryTableQuery);
        }

        /// <summary>
        /// Export packages are numbered across all sync types and agendas.
        /// </summary>
        public int GetNextExportPackageNumber()
        {
            var synchronizationHistoryTableQuery = GetQuery(SyncTypeEnum.Package, SyncPackageType.Export, null);
            return GetNextNumber(synchronizationHistoryTableQuery);
        }

        /// <summary>
        /// With no filter, this returns the newest Date of any run, or null when the table is
        /// empty.
        /// </summary>
        public DateTimeOffset? GetLastSyncDate()
        {
            return GetLastSyncDate(GetQuery());
        }

        public DateTimeOffset? GetLastSyncDate(AgendaType agenda)
        {
            return GetLastSyncDate(GetQuery(null, null, agenda));
        }

        public DateTimeOffset? GetLastSyncDate(SyncPackageType syncPackageType)
        {
            return GetLastSyncDate(GetQuery(null, syncPackageType, null));
        }

        private TableQuery<SynchronizationHistory> GetQuery(SyncTypeEnum? syncType, SyncPackageType? syncPackageType, AgendaType? agendaType)
        {
            var synchronizationHistoryQuery = GetQuery();

            // Each filter is applied only when it has a value. A null parameter widens the result;
            // it does not match rows whose column is null.
            if (syncType.HasValue)
            {
                synchronizationHistoryQuery = synchronizationHistoryQuery.Where(sh => sh.SyncType == syncType.Value);
            }

            if (syncPackageType.HasValue)
            {
                synchronizationHistoryQuery = synchronizationHistoryQuery.Where(sh => sh.PackageType == syncPackageType.Value);
            }

            if (agendaType.HasValue)
            {
                synchronizationHistoryQuery = synchronizationHistoryQuery.Where(sh => sh.Agenda == agendaType.Value);
            }

            return synchronizationHistoryQuery;
        }

        private int GetNextNumber(TableQuery<SynchronizationHistory> synchronizationHistoryTableQuery)
        {
            // DefaultIfEmpty(0) makes numbering start at 1 when no rows match. For example, with
            // Numbers 3 and 7 the maximum is 7 and the result is 8.
            var maxNumber = synchronizationHistoryTableQuery
                .Select(sh => sh.Number)
                .DefaultIfEmpty(0)
                .Max();
            return maxNumber + 1;
        }

        private DateTimeOffset? GetLastSyncDate(TableQuery<SynchronizationHistory> tableQuery)
        {
            // Sorting by Date in descending order and taking the first row gives the newest run.
            // An empty query returns null through ?.
            return tableQuery
                .OrderByDescending(i => i.Date)
                .FirstOrDefault()?.Date;
        }

        public void DeleteLastSynchronizationDate(AgendaType agendaType, SyncTypeEnum syncTypeEnum)
        {
            // Deletes every history row for this agenda and sync type, not only the latest one, so
            // GetNextNumber for the same pair starts again at 1. Both enums are written into the
            // SQL as their integer values.
            this.Connection.Execute($"DELETE FROM {Constants.Entity.Tables.SynchronizationHistory} WHERE " +
                $"SyncType = {(int)syncTypeEnum:D} AND " +
                $"Agenda = {(int)agendaType:D};");
        }
    }
}
