/*
 * Adds the text column EetCertificateThumbprint to Document, or does nothing when the table's
 * create script already contains that name.
 */
using ralsaLio.Migration.Migrations.CompanyDatabase;
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2017
{
    [DatabaseMigration(2017061300)]
    public class TableDocumentAddColumnEetCertificateThumbprint : CompanyDatabaseMigrationBase
    {
        public override void Up()
        {
            string ct = Connection.GetCreateTableScript("Document");
            if (ct.Contains("EetCertificateThumbprint"))
                return;

            Connection.Execute("ALTER TABLE Document ADD COLUMN EetCertificateThumbprint varchar;");
        }
    }
}
