/*
 * Deletes the last synchronization date stored for the pair named by the NumericalSeriesAgendaType
 * and MPohodaSyncType constants, using DeleteLastSynchronizationDate.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2020
{
    /// <summary>
    /// Enforce import of IssueSlips by numerical series
    /// </summary>
    [DatabaseMigration(2020063000)]
    public class EnforceImportOfIssueSlipsByNumericalSeries_2020063000 : CompanyDatabaseMigrationBase
    {
        private const byte MPohodaSyncType = 2;
        private const byte NumericalSeriesAgendaType = 7;

        /// <inheritdoc />
        public override void Up()
        {
            // Only the stored date for this agenda and sync type pair is targeted.
            DeleteLastSynchronizationDate(NumericalSeriesAgendaType, MPohodaSyncType);
        }
    }
}
