using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2020
{
    /// <summary>
    /// Drop unused Agenda column from NumericalSeries table
    /// </summary>
    [DatabaseMigration(2020061600)]
    public class DropAgendaColumnFromNumericalSeriesTable_2020061600 : CompanyDatabaseMigrationBase
    {
        /// <inheritdoc />
        public override void Up()
        {
            // Dropping a column that other code still maps would fail at query time, so this must
            // stay after its last use.
            DropColumns("NumericalSeries", "Agenda");
        }
    }
}
