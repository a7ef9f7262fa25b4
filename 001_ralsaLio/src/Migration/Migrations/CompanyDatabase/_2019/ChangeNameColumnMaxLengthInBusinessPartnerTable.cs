/*
 * Widens the Name and NameNormalized columns of BusinessPartner from 32 to 64 by rebuilding the
 * table. It reads the table's CREATE TABLE script and column list, renames the table aside,
 * recreates it from the edited script, and copies the rows back by column name. It then drops the
 * renamed copy and clears the cached table info, so later migrations read the new schema.
 */
using System.Collections.Generic;
using System.Linq;
using ralsaLio.Migration.Metadata;
using Velsara.Common.Extensions;
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2019
{
    /// <summary>
    /// Change max lenghts of Name and NameNormalized columns from 32 to 64
    /// </summary>
    [DatabaseMigration(2019050700)]
    public class ChangeNameColumnMaxLengthInBusinessPartnerTable : CompanyDatabaseMigrationBase
    {
        private const string TableName = "BusinessPartner";

        /// <summary>
        /// Each pair maps a definition as it may appear in the stored script to its replacement;
        /// the third pair covers an unquoted nvarchar form of NameNormalized, and Replace leaves
        /// text that isn't found unchanged.
        /// </summary>
        private List<(string Current, string Changed)> ChangedColumnDefinitions =>
            new List<(string Current, string Changed)>
            {
                ("\"Name\" varchar(32)", "\"Name\" varchar(64)"),
                ("\"NameNormalized\" varchar(32)", "\"NameNormalized\" varchar(64)"),
                ("NameNormalized nvarchar(32)", "\"NameNormalized\" varchar(64)")
            };

        /// <inheritdoc />
        public override void Up()
        {
            var originalCreateTableScript = Connection.GetCreateTableScript(TableName);
            // The column list is read before the rename, while the table still has its original
            // name.
            var businessPartnerResult = GetTableInfo(TableName);
            var tmpTableName = GetTmpTableName(TableName);

            // Renaming first frees the name, so the edited script can create the new table under
            // it.
            Connection.RenameTable(TableName, tmpTableName);

            var changedCreateTableScript = originalCreateTableScript;
            foreach (var (Current, Changed) in ChangedColumnDefinitions)
            {
                changedCreateTableScript = changedCreateTableScript.Replace(Current, Changed);
            }

            Connection.Execute(changedCreateTableScript);

            // The columns are named on both sides of INSERT ... SELECT, so the copy stays correct
            // even if the rebuilt table orders its columns differently.
            var columnNames = businessPartnerResult.Columns.Select(c => c.Name).JoinStringsWith(", ");
            var insertStatement = $"INSERT INTO {TableName}({columnNames}) SELECT {columnNames} FROM {tmpTableName}";
            Connection.Execute(insertStatement);

            Connection.DropTable(tmpTableName);

            // Drops the cached column info for BusinessPartner because the table was rebuilt.
            ClearTableInfoCacheForTable(TableName);
        }
    }
}
