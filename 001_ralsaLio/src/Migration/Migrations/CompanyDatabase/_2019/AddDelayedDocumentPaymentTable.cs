/*
 * Provides the table names and SQL steps that the AddPaymentTable base uses to move payment data
 * out of DelayedDocument into a separate DelayedDocumentPayment table. Each override runs a single
 * hand-written SQL statement: one creates the payment table, one copies a payment row per delayed
 * document, and one recreates DelayedDocument without its payment columns.
 */
using ralsaLio.Database.Connections;
using ralsaLio.Migration.Migrations.CompanyDatabase.Bases;
using Velsara.Common.Migration;
using Xamarin.Forms;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2019
{
    [DatabaseMigration(2019_08_16_00)]
    public class AddDelayedDocumentPaymentTable : AddPaymentTable
    {
        protected override string PaymentTableName => "DelayedDocumentPayment";

        protected override string DocumentTableName => "DelayedDocument";

        /// <summary>
        /// Built from PaymentTableName plus a fixed suffix, which gives
        /// DelayedDocumentPayment_F3A05711.
        /// </summary>
        protected override string DocumentTableNewTempName => PaymentTableName + "_F3A05711";

        protected override void CreatePaymentTable()
        {
            // Each payment row points back to its document through DelayedDocumentId. PaymentType
            // is NOT NULL with DEFAULT 1, while PaymentMethodId, PaymentMethodPhId and Note may be
            // NULL.
            Connection.Execute("CREATE TABLE \"" + PaymentTableName + @""" (""Id"" varchar(36) PRIMARY KEY NOT NULL," +
                               "\"PaymentMethodId\" varchar(36) NULL," +
                               "\"PaymentMethodPhId\" integer NULL," +
                               "\"PaymentType\" integer NOT NULL DEFAULT 1," +
                               "\"AcceptedAmount\" float NOT NULL," +
                               "\"DelayedDocumentId\" varchar(36) NOT NULL," +
                               "\"Note\" varchar(255) NULL);");
        }

        protected override void CopyPaymentValuesFromDocumentTableToDocumentPaymentTable()
        {
            // INSERT ... SELECT fills the target columns by position, one row per delayed
            // document. The mapping is: the GenerateRandomGuid SQL as Id, NULL as PaymentMethodId,
            // the old PaymentMethodId into PaymentMethodPhId, PaymentTypeConvert as PaymentType,
            // AcceptedAmount, the document Id as DelayedDocumentId, and NULL as Note. It reads the
            // old payment columns, so it has to run before DelayedDocument is replaced.
            Connection.Execute($"INSERT INTO {PaymentTableName} " +
                               $"SELECT ({DatabaseConnection.GenerateRandomGuid()}), " +
                               $"null, " +
                               $"PaymentMethodId, " +
                               $"({PaymentTypeConvert}), " +
                               $"AcceptedAmount, " +
                               $"Id, " +
                               $"null FROM {DocumentTableName};");
        }

        protected override void CreateDocumentTableWithoutPaymentColumns()
        {
            // PaymentMethodId and AcceptedAmount are not in this column list. Apart from the Id
            // primary key, no column has NOT NULL or a default. There is no IF NOT EXISTS, so the
            // DelayedDocument name must already be free when this runs.
            Connection.Execute("CREATE TABLE \"" + DocumentTableName + "\"" +
                               "(\"DelayDate\" bigint," +
                               "\"Text\" varchar(240)," +
                               "\"Note\" varchar(240)," +
                               "\"InternalNote\" varchar(240)," +
                               "\"Account\" varchar," +
                               "\"SellingPriceId\" varchar(36)," +
                               "\"ItemCounter\" integer," +
                               "\"Price\" float," +
                               "\"PriceHigh\" float," +
                               "\"PriceHighVat\" float," +
                               "\"PriceLow\" float," +
                               "\"PriceLowVat\" float," +
                               "\"PriceThird\" float," +
                               "\"PriceThirdVat\" float," +
                               "\"TotalPrice\" float," +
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
                               "\"EetStatus\" integer," +
                               "\"RoundingDocument\" integer," +
                               "\"RoundingVat\" integer," +
                               "\"CalculateVat\" integer," +
                               "\"RoundingAmount\" float," +
                               "\"Operation\" integer," +
                               "\"Id\" varchar(36) primary key not null);");
        }
    }
}
