/*
 * Adds a non-null PaymentTerminalType integer column to Settings through the base's AddColumn
 * helper.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2020051200)]
    public class AddPaymentTerminalTypeColumn : DatabaseMigrationBase
    {
        private const string SettingsTable = "Settings";
        private const string PaymentTerminalTypeColumnName = "PaymentTerminalType";
        private const int IngenicoCsobPaymentTerminalTypeValue = 1;

        public override void Up()
        {
            // The type text becomes "int NOT NULL Default 1", so existing settings rows take
            // IngenicoCsobPaymentTerminalTypeValue.
            AddColumn(SettingsTable, PaymentTerminalTypeColumnName, $"int NOT NULL Default {IngenicoCsobPaymentTerminalTypeValue}");
        }
    }
}
