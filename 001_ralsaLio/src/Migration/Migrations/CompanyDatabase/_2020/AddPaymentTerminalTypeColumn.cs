/*
 * Adds a NOT NULL integer PaymentTerminalType column to Settings with default 1, so every existing
 * Settings row gets that value.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2020
{
    [DatabaseMigration(2020051200)]
    public class AddPaymentTerminalTypeColumn : CompanyDatabaseMigrationBase
    {
        private const string SettingsTable = "Settings";
        private const string PaymentTerminalTypeColumnName = "PaymentTerminalType";
        private const int IngenicoCsobPaymentTerminalTypeValue = 1;

        public override void Up()
        {
            AddColumn(SettingsTable, PaymentTerminalTypeColumnName, $"int NOT NULL Default {IngenicoCsobPaymentTerminalTypeValue}");
        }
    }
}
