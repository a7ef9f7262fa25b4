/*
 * Adds weight-EAN flags to Settings and StockItem, then sets them from the existing EAN values.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2020061700)]
    public class AddWeightEanColumns : DatabaseMigrationBase
    {
        private const string SettingsTableName = "Settings";
        private const string IsWeightEanUsedColumnName = "IsWeightEanUsed";
        
        private const string StockItemTableName = "StockItem";
        private const string IsWeightEanColumnName = "IsWeightEan";
        
        public override void Up()
        {
            // INSTR is 1-based, so this keeps rows whose first 'xH' starts at the seventh
            // character, for example the EAN "123456xH789". A NULL EAN gives NULL and is not
            // matched.
            string hasWeightEanFilter = "WHERE INSTR(EAN, 'xH') = 7";
            
            AddColumn(SettingsTableName, IsWeightEanUsedColumnName, "integer NOT NULL DEFAULT 0");
            AddColumn(StockItemTableName, IsWeightEanColumnName, "integer NOT NULL DEFAULT 0");
            
            // The subquery yields 1 when any stock item matches and no row otherwise, which IFNULL
            // turns into 0; every Settings row gets the same value.
            Connection.Execute($"UPDATE {SettingsTableName} " +
                               $"SET {IsWeightEanUsedColumnName} = IFNULL((SELECT 1 FROM {StockItemTableName} {hasWeightEanFilter}),0)");
            Connection.Execute($"UPDATE {StockItemTableName} SET {IsWeightEanColumnName} = 1 {hasWeightEanFilter}");
        }
    }
}
