using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2018
{
    [DatabaseMigration(2018_03_06_02)]
    internal class AddItemCounterToDelayedDocument : CompanyDatabaseMigrationBase
    {
        private const string DelayedDocumentTable = "DelayedDocument";

        private const string ItemCounterColumn = "ItemCounter";

        public override void Up()
        {
            // pridame pripadne posledni sloupec
            // zbyle pridame vzdy (staly problem s migracemi, pokud se v nejake nerovnalo neco konkretniho jako je napr. null)
            var tableScript = Connection.GetCreateTableScript(DelayedDocumentTable);
            // The text match also returns early if the name appears anywhere else in the table's
            // create script.
            if (tableScript.Contains(ItemCounterColumn))
            {
                return;
            }

            Connection.Execute($"ALTER TABLE DelayedDocument ADD COLUMN ItemCounter integer NOT NULL DEFAULT 1;");
        }
    }
}
