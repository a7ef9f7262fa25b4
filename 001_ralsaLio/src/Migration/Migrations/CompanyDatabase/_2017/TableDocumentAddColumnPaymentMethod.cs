/*
 * Adds four payment columns to Document, then fills PaymentMethodId on every existing document
 * with one chosen method. The choice is made among PaymentMethod rows with PaymentType 1. It takes
 * the row named "Hotově" if there is one, otherwise the first row returned. With no such rows, the
 * new column stays NULL.
 */
using SQLite;
using System;
using System.Linq;
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2017
{
    [DatabaseMigration(2017012300)]
    public class TableDocumentAddColumnPaymentMethod : CompanyDatabaseMigrationBase
    {
        public override void Up()
        {
            // Only PaymentMethodId is looked for in the create script, so all four columns are
            // added together or none are. The three amount columns get NOT NULL defaults because
            // SQLite needs a default to add a NOT NULL column to existing rows.
            if (this.Connection.GetCreateTableScript("Document").Contains("PaymentMethodId")) { return; }

            this.Connection.Execute("ALTER TABLE Document ADD COLUMN PaymentMethodId integer NULL;");
            this.Connection.Execute("ALTER TABLE Document ADD COLUMN AcceptedAmount float NOT NULL DEFAULT 0;");
            this.Connection.Execute("ALTER TABLE Document ADD COLUMN AcceptedAmountInCzk float NOT NULL DEFAULT 0;");
            this.Connection.Execute("ALTER TABLE Document ADD COLUMN PaymentExchangeRate float NOT NULL DEFAULT 1;");

            var paymentMethods = this.Connection.Query<TmpPaymentMethod>("SELECT Id, PhId, Name FROM PaymentMethod WHERE PaymentType = 1");
            int? paymentMethodId = null;

            // existuje en 'Hotově'?
            var paymentMethod = paymentMethods.FirstOrDefault(i => i.Name == "Hotově");
            if (paymentMethod != null)
            {
                paymentMethodId = paymentMethod.PhId;
            }
            else
            {
                // vrátím první záznam
                paymentMethod = paymentMethods.FirstOrDefault();
                if (paymentMethod != null)
                {
                    paymentMethodId = paymentMethod.PhId;
                }
            }

            // update formou SQL příkazu, protože pokud by tam byla nějaká moje doména, tak nelze nastavit PaymentMethodId
            // dle mého pod security nemám nastaveny defaulty pro document
            if (paymentMethodId != null)
            {
                // There is no WHERE clause, so every document gets the same id; a chosen PhId of 5
                // gives "UPDATE Document SET PaymentMethodId = 5;".
                string sql = string.Format("UPDATE Document SET PaymentMethodId = {0};", paymentMethodId.Value);
                this.Connection.Execute(sql);
            }
        }

        /// <summary>
        /// Holds only the three selected columns; PhId, not Id, is the value copied into
        /// Document.PaymentMethodId.
        /// </summary>
        [Table("Document")]
        private class TmpPaymentMethod
        {
            [PrimaryKey]
            public Guid Id { get; set; }

            public int PhId { get; set; }

            public string Name { get; set; }
        }
    }
}
