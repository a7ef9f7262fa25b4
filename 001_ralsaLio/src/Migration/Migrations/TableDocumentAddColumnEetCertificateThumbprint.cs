/*
 * Adds a varchar EetCertificateThumbprint column to the Document table, skipping the ALTER when
 * the table's create script already mentions that name.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2017061300)]
    public class TableDocumentAddColumnEetCertificateThumbprint : DatabaseMigrationBase
    {
        public override void Up()
        {
            var tableSchema = Connection.GetCreateTableScript("Document");

            if (tableSchema.Contains("EetCertificateThumbprint"))
            {
                return;
            }

            Connection.Execute("ALTER TABLE Document ADD COLUMN EetCertificateThumbprint varchar;");
        }      
    }
}
