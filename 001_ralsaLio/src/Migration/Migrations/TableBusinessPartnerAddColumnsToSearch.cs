/*
 * Adds three normalized search columns to BusinessPartner and fills them for every existing row.
 * The nested BusinessPartnerSearch class maps onto the same table to read each row's Id,
 * CompanyName, Name and City. Each value is passed through NormalizeForSearch and written back by
 * Id.
 */
using System;
using System.Linq;
using SQLite;
using Velsara.Common.Extensions;
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2017041900)]
    public class TableBusinessPartnerAddColumnsToSearch : DatabaseMigrationBase
    {
        public override void Up()
        {
            Connection.Execute("ALTER TABLE BusinessPartner ADD COLUMN CompanyNameNormalized nvarchar(255);");
            Connection.Execute("ALTER TABLE BusinessPartner ADD COLUMN NameNormalized nvarchar(32);");
            Connection.Execute("ALTER TABLE BusinessPartner ADD COLUMN CityNormalized nvarchar(45);");
            
            // ToList reads all rows into memory before any update runs, so no query is still open
            // over the table while it is being written.
            foreach (var bp in Connection.Table<BusinessPartnerSearch>().ToList())
            {
                // A fresh parameterised command is built per row; the Id is bound as the Guid's
                // string form to match the WHERE clause.
                var cmd = Connection.CreateCommand("UPDATE BusinessPartner SET CompanyNameNormalized = $companNameNormalized, NameNormalized = $nameNormalized, CityNormalized = $cityNormalized WHERE Id = $guid");
                cmd.Bind("$companNameNormalized", bp.CompanyName.NormalizeForSearch());
                cmd.Bind("$nameNormalized", bp.Name.NormalizeForSearch());
                cmd.Bind("$cityNormalized", bp.City.NormalizeForSearch());
                cmd.Bind("$guid", bp.Id.ToString());
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The Table attribute points this class at BusinessPartner, so Connection.Table reads only
        /// these four mapped columns.
        /// </summary>
        [Table("BusinessPartner")]
        class BusinessPartnerSearch
        {
            public Guid Id { get; set; }

            public string CompanyName { get; set; }

            public string Name { get; set; }

            public string City { get; set; }
        }
    }
}
