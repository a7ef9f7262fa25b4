/*
 * Splits payment data out of the Document table into a new DocumentPayment table by filling in the
 * steps of the AddPaymentTable base. It names the tables, defines the fourteen-column payment
 * table, copies one payment row per document, and defines Document again without its payment
 * columns. The copy reads ten payment-related columns from Document, so it needs the old table in
 * place. The rebuild creates a table named Document, so it needs the old one renamed or gone. The
 * document Id becomes DocumentId, which links each payment row back to its document.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2019081500)]
    public class AddDocumentPaymentTable : Bases.AddPaymentTable
    {
        protected override string PaymentTableName => "DocumentPayment";
        protected override string DocumentTableName => "Document";
        protected override string DocumentTableNewTempName => $"{DocumentTableName}_92E106D1";

        protected override void CreatePaymentTable()
        {
            // Column order must match the positional INSERT in the copy step. ExchangeRate,
            // AcceptedAmount and AcceptedAmountInCzk are NOT NULL with no default, so a document
            // holding NULL in the matching source column makes the copy statement fail.
            Connection.Execute($"CREATE TABLE \"{PaymentTableName}\" " +
                               "(\"Id\" varchar(36) PRIMARY KEY NOT NULL," +
                               "\"PaymentMethodId\" varchar(36) NULL," +
                               "\"PaymentMethodPhId\" integer NULL," +
                               "\"PaymentType\" integer NOT NULL DEFAULT 1," +
                               "\"ExchangeRate\" float NOT NULL," +
                               "\"ExchangeRateAmount\" float NULL," +
                               "\"TicketValue\" float NULL," +
                               "\"AcceptedAmount\" float NOT NULL," +
                               "\"AcceptedAmountInCzk\" float NOT NULL," +
                               "\"DocumentId\" varchar(36) NOT NULL," +
                               "\"PaymentTerminalStatus\" integer NOT NULL DEFAULT 0," +
                               "\"VariableSymbol\" varchar(20) NULL," +
                               "\"BankAccountPhIds\" varchar(4) NULL," +
                               "\"Note\" varchar(255) NULL);");
        }

        protected override void CopyPaymentValuesFromDocumentTableToDocumentPaymentTable()
        {
            // The mapping is positional, fourteen values for fourteen columns: a generated id,
            // NULL for PaymentMethodId, the old PaymentMethodId into PaymentMethodPhId,
            // PaymentTypeConvert for PaymentType, PaymentExchangeRate into ExchangeRate, and
            // PaymentExchangeRateAmount into ExchangeRateAmount. Then come TicketValue,
            // AcceptedAmount and AcceptedAmountInCzk unchanged, the document Id into DocumentId,
            // PaymentTerminalStatus, VariableSymbol, BankAccountPhIds, and PaymentNote into Note.
            // Adding a payment column means editing both this list and CreatePaymentTable in the
            // same order.
            Connection.Execute($"INSERT INTO {PaymentTableName} " +
                               $"SELECT ({ralsaLio.Utils.DatabaseConnection.GenerateRandomGuid()}), null, PaymentMethodId, ({PaymentTypeConvert}), PaymentExchangeRate, " +
                               $"PaymentExchangeRateAmount, TicketValue, AcceptedAmount, AcceptedAmountInCzk, Id, PaymentTerminalStatus, VariableSymbol, BankAccountPhIds, PaymentNote " +
                               $"FROM {DocumentTableName};");
        }

        protected override void CreateDocumentTableWithoutPaymentColumns()
        {
            // Omits PaymentMethodId, PaymentExchangeRate, PaymentExchangeRateAmount, TicketValue,
            // AcceptedAmount, AcceptedAmountInCzk, PaymentTerminalStatus, VariableSymbol,
            // BankAccountPhIds and PaymentNote, which are the columns the copy step reads. Every
            // other column is declared without NOT NULL except Id, which comes last as the primary
            // key.
            Connection.Execute($"CREATE TABLE \"{DocumentTableName}\"" + 
                               "(\"DocumentNumber\" varchar(10)," +
                               "\"ServerModifiedDate\" bigint," +
                               "\"Date\" bigint," +
                               "\"Text\" varchar(240)," +
                               "\"Note\" varchar(240)," +
                               "\"InternalNote\" varchar(240)," +
                               "\"Price\" float," +
                               "\"PriceHigh\" float," +
                               "\"PriceHighVat\" float," +
                               "\"PriceLow\" float," +
                               "\"PriceLowVat\" float," +
                               "\"PriceThird\" float," +
                               "\"PriceThirdVat\" float," +
                               "\"TotalPrice\" float," +
                               "\"VatCalculationMethod\" integer," +
                               "\"BusinessPartnerId\" varchar(36)," +
                               "\"CompanyName\" varchar(255)," +
                               "\"Name\" varchar(32)," +
                               "\"Division\" varchar(32)," +
                               "\"City\" varchar(45)," +
                               "\"Street\" varchar(64)," +
                               "\"Zip\" varchar(15)," +
                               "\"Country\" varchar(2)," +
                               "\"IdentificationNumber\" varchar(15)," +
                               "\"TaxIdentificationNumber\" varchar(18)," +
                               "\"Email\" varchar(98)," +
                               "\"Phone\" varchar(40)," +
                               "\"MobilePhone\" varchar(24)," +
                               "\"Fax\" varchar(24)," +
                               "\"EetCertificateAlias\" varchar(50)," +
                               "\"EetBusinessPremisesId\" integer," +
                               "\"EetCashRegisterId\" varchar(20)," +
                               "\"EetTaxPayerSignatureCode\" varchar(256)," +
                               "\"EetTaxPayerSecurityCode\" varchar(44)," +
                               "\"EetFiscalIdentificationCode\" varchar(39)," +
                               "\"EetSaleMode\" integer," +
                               "\"EetSaleDate\" bigint," +
                               "\"EetSendingDate\" bigint," +
                               "\"EetReceivedDate\" bigint," +
                               "\"EetIsVerificationSendingMode\" integer," +
                               "\"EetErrorCode\" integer," +
                               "\"EetResponseDetailsData\" varchar," +
                               "\"EetStatus\" integer," +
                               "\"EetRequestXml\" varchar," +
                               "\"EetResponseXml\" varchar," +
                               "\"EetCertificateThumbprint\" varchar," +
                               "\"PhSyncDate\" bigint," +
                               "\"PhSyncStatus\" integer," +
                               "\"PhSyncNote\" varchar(255)," +
                               "\"CreatedBy\" varchar(36)," + 
                               "\"RoundingDocument\" integer," +
                               "\"RoundingVat\" integer," +
                               "\"CalculateVat\" integer," +
                               "\"RoundingAmount\" float,"+
                               "\"Centre\" integer," +
                               "\"Operation\" integer," +
                               "\"Id\" varchar(36) primary key not null);");
        }
    }
}
