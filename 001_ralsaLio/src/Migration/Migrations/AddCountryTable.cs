/*
 * Creates the Country table, then fills it by executing the insert statement exposed by
 * CountryRepository, so the table has to exist before that second call.
 */
using Velsara.Common.Migration;
using ralsaLio.Repositories;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2019061900)]
    public class AddCountryTable : DatabaseMigrationBase
    {
        public override void Up()
        {
            Connection.Execute("CREATE TABLE \"Country\" (\"NumericCode\" integer,\"Code\" varchar(2),\"Name\" varchar,\"Id\" varchar(36) primary key not null);");
            Connection.Execute(CountryRepository.CountryInsertStatement);
        }
    }
}
