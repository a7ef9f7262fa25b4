/*
 * Creates the IssueSlip and IssueSlipItem tables from two constant CREATE TABLE scripts, each only
 * when its table is missing. IssueSlip holds header data such as dates, numbering, prices split by
 * VAT rate, partner address and sync status, and IssueSlipItem holds line data.
 */
using Velsara.Common.Migration;


namespace ralsaLio.Migration.Migrations.CompanyDatabase._2020
{
    /// <summary>
    /// Add IssueSlip and IssueSlipItem tables
    /// </summary>
    [DatabaseMigration(2020060400)]
    public class CreateIssueSlipTables_2020060400 : CompanyDatabaseMigrationBase
    {
        /// <summary>
        /// The header repeats columns added to Document by earlier migrations, such as
        /// VatCalculationMethod, CreatedBy, Centre and Operation; the date columns are stored as
        /// bigint.
        /// </summary>
        private const string IssueSlipCreateTableScript =
            @"CREATE TABLE ""IssueSlip"" (
""PaymentMethodPhId"" integer ,
""PaymentType"" integer ,
""IssueSlipStatus"" integer ,
""PaymentMethodId"" varchar(36) ,
""ReverseCharge"" integer ,
""DateOrder"" bigint ,
""NumberOrder"" varchar ,
""DocumentNumber"" varchar(10) ,
""ServerModifiedDate"" bigint ,
""Date"" bigint ,
""Text"" varchar(240) ,
""Note"" varchar(240) ,
""InternalNote"" varchar(240) ,
""Price"" float ,
""PriceHigh"" float ,
""PriceHighVat"" float ,
""PriceLow"" float ,
""PriceLowVat"" float ,
""PriceThird"" float ,
""PriceThirdVat"" float ,
""TotalPrice"" float ,
""VatCalculationMethod"" integer ,
""BusinessPartnerId"" varchar(36) ,
""CompanyName"" varchar(255) ,
""Name"" varchar(32) ,
""Division"" varchar(32) ,
""City"" varchar(45) ,
""Street"" varchar(64) ,
""Zip"" varchar(15) ,
""Country"" varchar(2) ,
""IdentificationNumber"" varchar(15) ,
""TaxIdentificationNumber"" varchar(18) ,
""Email"" varchar(98) ,
""Phone"" varchar(40) ,
""MobilePhone"" varchar(24) ,
""Fax"" varchar(24) ,
""PhSyncDate"" bigint ,
""PhSyncStatus"" integer ,
""PhSyncNote"" varchar(255) ,
""CreatedBy"" varchar(36) ,
""RoundingDocument"" integer ,
""RoundingVat"" integer ,
""CalculateVat"" integer ,
""RoundingAmount"" float ,
""Centre"" integer ,
""Operation"" integer ,
""Id"" varchar(36) primary key not null )";

        /// <summary>
        /// The item table repeats DocumentItem's Centre, Operation and AdditionalText varchar(90);
        /// MasterId and ParentItemId are 36-character text like the Id keys.
        /// </summary>
        private const string IssueSlipItemCreateTableScript =
            @"CREATE TABLE ""IssueSlipItem"" (
""TransferredQuantity"" float ,
""ReceivedOrderItemId"" varchar(36) ,
""MasterId"" varchar(36) ,
""ItemTemplateId"" varchar(36) ,
""ItemTemplateType"" integer ,
""Code"" varchar(64) ,
""UnitOfMeasurement"" varchar(10) ,
""DiscountPercentage"" float ,
""Text"" varchar(90) ,
""VatRate"" integer ,
""IsVatIncluded"" integer ,
""Quantity"" float ,
""UnitPrice"" float ,
""Price"" float ,
""Vat"" float ,
""IsStockItem"" integer ,
""ParentItemId"" varchar(36) ,
""RelationType"" integer ,
""Centre"" integer ,
""Operation"" integer ,
""AdditionalText"" varchar(90) ,
""Id"" varchar(36) primary key not null )";

        /// <inheritdoc />
        public override void Up()
        {
            // The header table is created before the item table, and each call checks only its own
            // name, so a rerun where one table already exists creates just the other.
            CreateTableIfNotExists("IssueSlip", IssueSlipCreateTableScript);
            CreateTableIfNotExists("IssueSlipItem", IssueSlipItemCreateTableScript);
        }
    }
}
