/*
 * Creates the Country table and then fills it with the insert statement held by CountryRepository,
 * so the new table starts populated.
 */
using ralsaLio.Repositories.GlobalDatabase;
using Velsara.Common.Migration;


namespace ralsaLio.Migration.Migrations.CompanyDatabase._2019
{
    /// <summary>
    /// Add Country table
    /// </summary>
    [DatabaseMigration(2019061900)]
    public class AddCountryTable : CompanyDatabaseMigrationBase
    {
        /// <inheritdoc />
        public override void Up()
        {
            var commandText = "CREATE TABLE \"Country\" (\"NumericCode\" integer,\"Code\" varchar(2),\"Name\" varchar,\"Id\" varchar(36) primary key not null);";
            Connection.Execute(commandText);

            // Must run after the CREATE TABLE above, because the insert targets the table that
            // statement creates.
            Connection.Execute(CountryRepository.CountryInsertStatement);
        }
    }
}
