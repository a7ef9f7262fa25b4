/*
 * Makes the Company LicenseHash column NOT NULL by editing the CREATE TABLE text that SQLite keeps
 * in sqlite_master, since SQLite's ALTER TABLE cannot change a column constraint. Up reads that
 * text and returns if the NOT NULL form is already there. Otherwise it blanks NULL hashes, swaps
 * the column definition and writes the text back with writable_schema on. The database is vacuumed
 * afterwards.
 */
using Velsara.Common.Migration;
using System.Linq;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2018090700)]
    class AddNotNullConstraintToLicenseHashColumn : DatabaseMigrationBase
    {
        private const string CompanyTable = "Company";
        private const string SqliteMasterTable = "sqlite_master";
        private const string LicenseHashColumn = "LicenseHash";
        private const string ValidLicesneHashDef = "LicenseHash varchar NOT NULL";
        private const string InvalidLicenseHashDef = "\"LicenseHash\" varchar";

        public override void Up()
        {
            var whereClause = $"WHERE tbl_name = '{CompanyTable}' AND type = 'table'";
            var createTableCommand = Connection.ExecuteScalar<string>($"SELECT sql FROM {SqliteMasterTable} {whereClause};");

            if(createTableCommand.Contains(ValidLicesneHashDef))
            {
                return;
            }

            // This runs before the schema edit, so no existing row still holds NULL once the
            // column is declared NOT NULL.
            Connection.Execute($"UPDATE {CompanyTable} SET {LicenseHashColumn} = '' WHERE {LicenseHashColumn} IS NULL;");

            createTableCommand = createTableCommand.Replace(InvalidLicenseHashDef, ValidLicesneHashDef);

            Connection.Execute($"PRAGMA writable_schema=1;");
            Connection.Execute($"UPDATE {SqliteMasterTable} SET sql = ? {whereClause};", createTableCommand);
            Connection.Execute($"PRAGMA writable_schema=0;");
        }

        public override void DoAfterMigration()
        {
            Connection.Vacuum();
        }
    }
}
