/*
 * Provides the table names and SQL steps that the AddPaymentTable base uses to move payment data
 * out of Document into a separate DocumentPayment table. Each override runs a single hand-written
 * SQL statement. One creates DocumentPayment with exchange rate, ticket, terminal and bank fields.
 * One copies a payment row for each document. One recreates Document with every column except the
 * payment ones. The copy reads payment columns from the current Document table, so it depends on
 * running before that table is recreated under the same name.
 */
using ralsaLio.Database.Connections;
using ralsaLio.Migration.Migrations.CompanyDatabase.Bases;
using Velsara.Common.Migration;
using Xamarin.Forms;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2019
{
    [DatabaseMigration(2019_08_15_00)]
    public class AddDocumentPaymentTable : AddPaymentTable
    {
        protected override string PaymentTableName => "DocumentPayment";

        protected override string DocumentTableName => "Document";

        /// <summary>
        /// Built from DocumentTableName plus a fixed suffix, which gives Document_92E106D1.
        /// </summary>
        protected override string DocumentTableNewTempName => DocumentTableName + "_92E106D1";

        protected override void CreatePaymentTable()
        {
            // ExchangeRate, AcceptedAmount and AcceptedAmountInCzk are NOT NULL without a default,
            // and PaymentTerminalStatus is NOT NULL with DEFAULT 0. DocumentId links each payment
            // back to its document.
            Connection.Execute("CREATE TABLE \"" + PaymentTableName + @""" (""Id"" varchar(36) PRIMARY KEY NOT NULL," +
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
            // The fourteen selected values fill the fourteen target columns by position. The
            // mapping is: a generated Id, NULL as PaymentMethodId, the old PaymentMethodId into
            // PaymentMethodPhId, PaymentTypeConvert as PaymentType, PaymentExchangeRate into
            // ExchangeRate, PaymentExchangeRateAmount into ExchangeRateAmount, and the document Id
            // into DocumentId. PaymentNote goes into Note. An explicit NULL does not fall back to
            // a DEFAULT, so a document with NULL in a source column bound for a NOT NULL target
            // makes the whole INSERT fail.
            Connection.Execute($"INSERT INTO {PaymentTableName} " +
                               $"SELECT ({DatabaseConnection.GenerateRandomGuid()}), " +
                               $"null, " +
                               $"PaymentMethodId, " +
                               $"({PaymentTypeConvert}), " +
                               $"PaymentExchangeRate, " +
                               $"PaymentExchangeRateAmount, " +
                               $"TicketValue, " +
                               $"AcceptedAmount, " +
                               $"AcceptedAmountInCzk, " +
                               $"Id, " +
                               $"PaymentTerminalStatus, " +
                               $"VariableSymbol, " +
                               $"BankAccountPhIds, " +
                               $"PaymentNote FROM {DocumentTableName};");
        }

        protected override void CreateDocumentTableWithoutPaymentColumns()
        {
            // The new Document omits PaymentMethodId, PaymentExchangeRate,
            // PaymentExchangeRateAmount, TicketValue, AcceptedAmount, AcceptedAmountInCzk,
            // PaymentTerminalStatus, VariableSymbol, BankAccountPhIds and PaymentNote. Only Id
            // carries a constraint. There is no IF NOT EXISTS, so the Document name must be free
            // when this runs.
            Connection.Execute("CREATE TABLE \"" + DocumentTableName + "\"" +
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
                               "\"RoundingAmount\" float," +
                               "\"Centre\" integer," +
                               "\"Operation\" integer," +
                               "\"Id\" varchar(36) primary key not null);");
        }
    }
}
