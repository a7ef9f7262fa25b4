/*
 * Drops the CompanyId column from fifteen model tables. Each table is named through nameof, so the
 * table name follows the model class name.
 */
using ralsaLio.Model;
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2020_10_26_01)]
    public class DeleteCompanyIdFromAllCompanyDependentTables : DatabaseMigrationBase
    {
        private const string CompanyId = "CompanyId";

        public override void Up()
        {
            // Each call passes a single column, and the same constant names it in every table,
            // including RegistrationNumber, whose creating migration defined CompanyId.
            DropColumns(nameof(BankAccount), CompanyId);
            DropColumns(nameof(BusinessPartner), CompanyId);
            DropColumns(nameof(CostCenter), CompanyId);
            DropColumns(nameof(NumericalSeries), CompanyId);
            DropColumns(nameof(NumericalSeriesMph), CompanyId);
            DropColumns(nameof(Operation), CompanyId);
            DropColumns(nameof(PaymentMethod), CompanyId);
            DropColumns(nameof(PaymentMethodAccounting), CompanyId);
            DropColumns(nameof(RegistrationNumber), CompanyId);
            DropColumns(nameof(SellingPrice), CompanyId);
            DropColumns(nameof(Model.Settings), CompanyId);
            DropColumns(nameof(StockItem), CompanyId);
            DropColumns(nameof(SynchronizationHistory), CompanyId);
            DropColumns(nameof(WarehouseCategory), CompanyId);
            DropColumns(nameof(WarehouseDivision), CompanyId);
        }
    }
}
