/*
 * Adds three normalized search columns to BusinessPartner and fills them for every existing row.
 * Rows are read through a minimal mapping of the table, then one parameterized UPDATE per row
 * writes NormalizeForSearch of company name, name and city, matched on Id.
 */
using System;
using System.Linq;
using SQLite;
using Velsara.Common.Extensions;
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2017
{
	[DatabaseMigration(2017041900)]
	public class TableBusinessPartnerAddColumnsToSearch : CompanyDatabaseMigrationBase
	{
		public override void Up()
		{
			Connection.Execute("ALTER TABLE BusinessPartner ADD COLUMN CompanyNameNormalized nvarchar(255);");
			Connection.Execute("ALTER TABLE BusinessPartner ADD COLUMN NameNormalized nvarchar(32);");
			Connection.Execute("ALTER TABLE BusinessPartner ADD COLUMN CityNormalized nvarchar(45);");

			// ToList reads every row before any update runs, so the loop never reads from the
			// table while writing to it.
			var businessPartners = Connection.Table<BusinessPartnerSearch>().ToList();
			foreach (var businessPartner in businessPartners)
			{
				var command = Connection.CreateCommand("UPDATE BusinessPartner SET CompanyNameNormalized = $companNameNormalized, NameNormalized = $nameNormalized, CityNormalized = $cityNormalized WHERE Id = $guid");
				command.Bind("$companNameNormalized", businessPartner.CompanyName.NormalizeForSearch());
				command.Bind("$nameNormalized", businessPartner.Name.NormalizeForSearch());
				command.Bind("$cityNormalized", businessPartner.City.NormalizeForSearch());
				// The Guid is bound in its 36-character string form and compared as text with the
				// varchar(36) Id column.
				command.Bind("$guid", businessPartner.Id.ToString());
			    
				command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Maps just four BusinessPartner columns, so no other column is read.
		/// </summary>
		[Table("BusinessPartner")]
		private class BusinessPartnerSearch
		{
			public Guid Id { get; set; }

			public String CompanyName { get; set; }

			public String Name { get; set; }

			public String City { get; set; }
		}
	}
}
