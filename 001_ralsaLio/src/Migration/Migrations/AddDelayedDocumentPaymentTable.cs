/*
 * Moves the payment data of delayed documents out of the DelayedDocument table into a new
 * DelayedDocumentPayment table, one payment row per document, by filling in the steps of the
 * AddPaymentTable base. The three names tell the base which tables to use, and CreatePaymentTable
 * defines the target. The copy step reads the old payment columns, and
 * CreateDocumentTableWithoutPaymentColumns defines DelayedDocument again without them. The copy
 * only works while DelayedDocument still holds PaymentMethodId and AcceptedAmount. The new
 * DelayedDocument can only be created once the old table no longer uses that name.
 */
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations
{
    [DatabaseMigration(2019081600)]
    public class AddDelayedDocumentPaymentTable : Bases.AddPaymentTable
    {
        protected override string PaymentTableName => "DelayedDocumentPayment";
        protected override string DocumentTableName => "DelayedDocument";
        protected override string DocumentTableNewTempName => $"{PaymentTableName}_F3A05711";

        protected override void CreatePaymentTable()
        {
            // Column order here matters because the copy step inserts without a column list, so
            // its seven SELECT values land by position.
            Connection.Execute($"CREATE TABLE \"{PaymentTableName}\" " +
                               "(\"Id\" varchar(36) PRIMARY KEY NOT NULL," +
                               "\"PaymentMethodId\" varchar(36) NULL," +
                               "\"PaymentMethodPhId\" integer NULL," +
                               "\"PaymentType\" integer NOT NULL DEFAULT 1," +
                               "\"AcceptedAmount\" float NOT NULL," +
                               "\"DelayedDocumentId\" varchar(36) NOT NULL," +
                               "\"Note\" varchar(255) NULL);");
        }

        protected override void CopyPaymentValuesFromDocumentTableToDocumentPaymentTable()
        {
            // Values map by position: a generated id from the expression GenerateRandomGuid
            // yields, NULL for PaymentMethodId, the old PaymentMethodId into PaymentMethodPhId,
            // the base's PaymentTypeConvert expression for PaymentType, AcceptedAmount unchanged,
            // the document Id as DelayedDocumentId, and NULL for Note.
            Connection.Execute($"INSERT INTO {PaymentTableName} " +
                               $"SELECT ({ralsaLio.Utils.DatabaseConnection.GenerateRandomGuid()}), null, PaymentMethodId, ({PaymentTypeConvert}), AcceptedAmount, Id, null " +
                               $"FROM {DocumentTableName};");
        }

        protected override void CreateDocumentTableWithoutPaymentColumns()
        {
            // Declares the same document columns minus PaymentMethodId and AcceptedAmount, with Id
            // last as the primary key.
            Connection.Execute($"CREATE TABLE \"{DocumentTableName}\"" +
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
