/*
 * Adds CodeNormalized to WarehouseDivision and fills it for existing rows. Each row's Id and Code
 * are read, the normalized code is computed in C# with NormalizeForSearch, and the value is
 * written back with one parameterised UPDATE per row.
 */
using System;
using Velsara.Common.Extensions;
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2020
{
    /// <summary>
    /// Adds CodeNormalized to WarehouseDivision table
    /// </summary>
    [DatabaseMigration(2020110900)]
    internal class AddCodeNormalizedToWarehouseDivision : CompanyDatabaseMigrationBase
    {
        /// <summary>
        /// A private row shape used only for this backfill; CodeNormalized is computed from Code,
        /// not read from the database.
        /// </summary>
        private class WarehouseDivision
        {
            public Guid Id { get; set; }

            public string Code { get; set; }

            public string CodeNormalized => Code.NormalizeForSearch();
        }

        /// <inheritdoc />
        public override void Up()
        {
            AddColumn("WarehouseDivision", nameof(WarehouseDivision.CodeNormalized), "varchar(32)");

            Connection.Query<WarehouseDivision>("SELECT Id, Code FROM WarehouseDivision;")
                .ForEach(wd =>
                {
                    // The values are passed as ? parameters rather than spliced into the SQL, and
                    // the Id is matched with LIKE against its string form.
                    Connection.Execute(
                        $"UPDATE WarehouseDivision SET {nameof(WarehouseDivision.CodeNormalized)} = ? WHERE {nameof(WarehouseDivision.Id)} LIKE ?;",
                        wd.CodeNormalized,
                        wd.Id.ToString());
                });
        }
    }
}
