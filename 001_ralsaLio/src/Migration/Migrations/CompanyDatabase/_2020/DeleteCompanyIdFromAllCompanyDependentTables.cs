/*
 * Removes the CompanyId column from fifteen company tables, with one DropColumns call per table.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2020
{
    /// <summary>
    /// Deletes CompanyId column from all company dependent tables
    /// </summary>
    [DatabaseMigration(2020102601)]
    public class DeleteCompanyIdFromAllCompanyDependentTables : CompanyDatabaseMigrationBase
    {
        /// <summary>
        /// The column name shared by every call below.
        /// </summary>
        private const string CompanyId = "CompanyId";

        /// <inheritdoc />
        public override void Up()
        {
            // BankAccount, PaymentMethodAccounting and RegistrationNumber were created with
            // CompanyId by earlier migrations in this set.
            DropColumns("BankAccount", CompanyId);
            DropColumns("BusinessPartner", CompanyId);
            DropColumns("CostCenter", CompanyId);
            DropColumns("NumericalSeries", CompanyId);
            DropColumns("NumericalSeriesMph", CompanyId);
            DropColumns("Operation", CompanyId);
            DropColumns("PaymentMethod", CompanyId);
            DropColumns("PaymentMethodAccounting", CompanyId);
            DropColumns("RegistrationNumber", CompanyId);
            DropColumns("SellingPrice", CompanyId);
            DropColumns("Settings", CompanyId);
            DropColumns("StockItem", CompanyId);
            DropColumns("SynchronizationHistory", CompanyId);
            DropColumns("WarehouseCategory", CompanyId);
            DropColumns("WarehouseDivision", CompanyId);
        }
    }
}
