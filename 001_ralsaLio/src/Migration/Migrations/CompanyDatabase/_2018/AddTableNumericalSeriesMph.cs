/*
 * Creates the NumericalSeriesMph table with a text primary key Id and columns for document-number
 * formatting, ordering, validity range and flags.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2018
{
    [DatabaseMigration(2018062901)]
    public class AddTableNumericalSeriesMph : CompanyDatabaseMigrationBase
    {
        public override void Up()
        {
            // CompanyId and the other columns have no NOT NULL or default, so inserts that omit
            // them store NULL.
            Connection.Execute(@"CREATE TABLE NumericalSeriesMph (
                Id varchar(36) primary key not null,
                CompanyId varchar(36),
                IsDeleted integer,
                DocumentNumberOrderFormat varchar,
                DocumentNumberOrderLength integer,
                UserOrder integer,
                DeviceOrder integer,
                DocumentNumberOrder integer,
                Number integer,
                MinimalDocumentNumber integer,
                DocumentNumber varchar,
                PrefixNumber varchar,
                SuffixNumber varchar,
                SuffixNumberWithoutDocumentNumberOrder varchar,
                ValidFrom datetime,
                ValidTo datetime,
                IsOnline integer,
                IsFixed integer);");
        }
    }
}
