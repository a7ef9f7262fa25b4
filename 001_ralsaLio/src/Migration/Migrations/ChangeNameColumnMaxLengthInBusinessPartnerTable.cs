/*
 * Widens the Name and NameNormalized columns of BusinessPartner from 32 to 64 characters. It
 * rewrites the CREATE TABLE text in sqlite_master with writable_schema enabled, then vacuums
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2019050700)]
    public class ChangeNameColumnMaxLengthInBusinessPartnerTable : DatabaseMigrationBase
    {
        private const string SqliteMasterTable = "sqlite_master";

        /// <summary>
        /// A new list is built on each access. Replacements are literal, and the Name pattern ends
        /// with a quote, so it cannot match inside "NameNormalized".
        /// </summary>
        private List<(string from, string to)> ChangedColumnDefinitions => new List<(string from, string to)>()
        {
            ("\"Name\" varchar(32)", "\"Name\" varchar(64)"),
            ("\"NameNormalized\" varchar(32)", "\"NameNormalized\" varchar(64)"),
            // Old versions created the NameNormalized column with "nvarchar" data type instead of "varchar".
            // This statement fixes it.
            ("NameNormalized nvarchar(32)", "\"NameNormalized\" varchar(64)")
        };

        public override void Up()
        {
            var whereClause = $"WHERE tbl_name = 'BusinessPartner' AND type = 'table'";
            var createTableCommand = Connection.ExecuteScalar<string>($"SELECT sql FROM {SqliteMasterTable} {whereClause};");

            foreach (var changedColumn in ChangedColumnDefinitions)
            {
                // Replace changes every occurrence and leaves the text as it is when a pattern is
                // absent, so entries that do not apply change nothing.
                createTableCommand = createTableCommand.Replace(changedColumn.from, changedColumn.to);
            }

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
