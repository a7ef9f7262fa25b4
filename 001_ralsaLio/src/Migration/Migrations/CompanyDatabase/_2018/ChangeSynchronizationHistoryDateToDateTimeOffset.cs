/*
 * Converts the Date column of SynchronizationHistory from DateTime to DateTimeOffset. Up reads all
 * rows through OldSynchronizationHistory, drops the table, recreates it from
 * NewSynchronizationHistory and inserts each converted row. The shared base class holds the
 * unchanged columns, so both row types map them the same way.
 */
using ralsaLio.Constants;
using ralsaLio.Constants.Xml;
using System;
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2018
{
    [DatabaseMigration(2018081700)]
    public class ChangeSynchronizationHistoryDateToDateTimeOffset : CompanyDatabaseMigrationBase
    {
        #region private constants

        private const string SynchronizationHistoryTable = "SynchronizationHistory";

        #endregion

        #region public methods

        public override void Up()
        {
            // All rows are loaded before the drop below; after the drop, the old data exists only
            // in this list.
            var oldSynchronizationHistory = Connection.Query<OldSynchronizationHistory>("SELECT * FROM SynchronizationHistory;");
            
            Connection.DropTable(SynchronizationHistoryTable);

            // The Table attribute makes this recreate the table under its old name, with the
            // inherited columns plus Date.
            Connection.CreateTable<NewSynchronizationHistory>();

            foreach (var history in oldSynchronizationHistory)
            {
                var newHistory = new NewSynchronizationHistory(history, history.Date);
                
                Connection.Insert(newHistory);
            }

        }

        #endregion

        /// <summary>
        /// Holds the columns common to the old and new layouts; it carries no Table attribute of
        /// its own.
        /// </summary>
        class SynchronizationHistory
        {
            [SQLite.PrimaryKey]
            public Guid Id { get; set; }

            public Guid CompanyId { get; set; }

            public int Number { get; set; }

            public SyncTypeEnum SyncType { get; set; }

            public SyncPackageType PackageType { get; set; }

            public AgendaType Agenda { get; set; }

            public string Log { get; set; }
        }

        class OldSynchronizationHistory : SynchronizationHistory
        {
            public DateTime Date { get; set; }
        }

        [SQLite.Table("SynchronizationHistory")]
        class NewSynchronizationHistory : SynchronizationHistory
        {
            private DateTimeOffset date;
            public DateTimeOffset Date
            {
                get => date;
                // Every assigned value is converted to local time before it is stored.
                set => date = value.ToLocalTime();
            }

            public NewSynchronizationHistory(SynchronizationHistory history, DateTime date)
            {
                Id = history.Id;
                CompanyId = history.CompanyId;
                Number = history.Number;
                SyncType = history.SyncType;
                PackageType = history.PackageType;
                Agenda = history.Agenda;
                Log = history.Log;
                // Treats the stored DateTime as local clock time and attaches the local zone's
                // offset for that moment, so rows on either side of a daylight-saving change get
                // different offsets.
                Date = new DateTimeOffset(date, TimeZoneInfo.Local.GetUtcOffset(date));
            }
        }
    }
}
