/*
 * Adds a nullable SellingPriceType column to BusinessPartner, skipping the ALTER when the table's
 * CREATE script text already contains that name.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2017
{
	[DatabaseMigration(2017040600)]
	public class TableBusinessPartnerAddColumnSellingPriceType : CompanyDatabaseMigrationBase
	{
		public override void Up() 
		{
			if(Connection.GetCreateTableScript("BusinessPartner").Contains("SellingPriceType")){
				return;
			}
			Connection.Execute("ALTER TABLE BusinessPartner ADD COLUMN SellingPriceType varchar(10);");
		}
	}
}
