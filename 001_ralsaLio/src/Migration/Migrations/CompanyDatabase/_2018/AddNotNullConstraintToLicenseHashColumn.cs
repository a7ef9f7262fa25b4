/*
 * Makes Company.LicenseHash NOT NULL by rebuilding the table, since SQLite cannot change a column
 * constraint in place. It reads the current create script and patches the column text. It then
 * renames the old table, recreates the table from the patched script and copies the rows back
 * before dropping the renamed copy.
 */
using ralsaLio.Migration.Metadata;
using Velsara.Common.Extensions;
using Velsara.Common.Migration;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2018
{
    [DatabaseMigration(2018090700)]
    class AddNotNullConstraintToLicenseHashColumn : CompanyDatabaseMigrationBase
    {
        const string TableName = "Company";
        const string LicenseHashColumn = "LicenseHash";

        private readonly string validLicesneHashDef = "\"LicenseHash\" varchar NOT NULL";
        private readonly string invalidLicenseHashDef = "\"LicenseHash\" varchar";

        /// <summary>
        /// Each pair is the exact text to find in the create script and its replacement; a new list
        /// is built on every read.
        /// </summary>
        private List<(string OldDefinition, string NewDefinition)> ChangedColumnDefinitions => new List<(string, string)>
        {
            (invalidLicenseHashDef, validLicesneHashDef)
        };

        public override void Up()
        {
            var oldCreateTableScript = Connection.GetCreateTableScript(TableName);

            // Returning here also stops Replace from turning the NOT NULL definition, which begins
            // with the bare one, into "varchar NOT NULL NOT NULL".
            if (oldCreateTableScript.Contains(validLicesneHashDef))
            {
                return;
            }

            // Nulls become empty strings first, because copying them into the NOT NULL column
            // would otherwise fail.
            Connection.Execute($"UPDATE {TableName} SET {LicenseHashColumn} = '' WHERE {LicenseHashColumn} IS NULL;");

            var tableInfo = GetTableInfo(TableName);
            var tmpTableName = GetTmpTableName(TableName);
            Connection.RenameTable(TableName, tmpTableName);

            var newCreateTableScript = oldCreateTableScript;
            foreach (var columnDef in ChangedColumnDefinitions)
            {
                newCreateTableScript = newCreateTableScript.Replace(columnDef.OldDefinition, columnDef.NewDefinition);
            }

            // The script was read before the rename, so it still names Company and creates a fresh
            // empty table under the original name.
            Connection.Execute(newCreateTableScript);

            var columns = tableInfo.Columns.Select(c => c.Name).JoinStringsWith(", ");
            var insertScript = $"INSERT INTO {TableName}({columns}) SELECT {columns} FROM {tmpTableName}";
            Connection.Execute(insertScript);

            Connection.DropTable(tmpTableName);
            this.ClearTableInfoCacheForTable(TableName);
        }
    }
}
