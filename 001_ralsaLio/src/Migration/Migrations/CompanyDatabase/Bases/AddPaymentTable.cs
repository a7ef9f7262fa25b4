/*
 * Base for migrations that move payment data out of a document table into a table of its own. Up
 * runs three steps in a fixed order. First the subclass creates the payment table. Then it copies
 * payment values while the document table still has its payment columns. Only after that does the
 * base rebuild the document table without those columns. Subclasses supply the three table names
 * and the create and copy steps.
 */
using System.Linq;
using Velsara.Common.Extensions;

namespace ralsaLio.Migration.Migrations.CompanyDatabase.Bases
{
    public abstract class AddPaymentTable : CompanyDatabaseMigrationBase
    {
        /// <summary>
        /// SQL CASE fragment that subclasses can use to turn the text PaymentType into an integer;
        /// unlisted text and NULL both fall to ELSE 1, the same value as 'cash'.
        /// </summary>
        protected string PaymentTypeConvert => @"CASE PaymentType WHEN 'foreignCurrency' THEN 0 WHEN 'cash' THEN 1 WHEN 'other' THEN 2 WHEN 'creditCard' THEN 3 WHEN 'transfer' THEN 4 WHEN 'ticket' THEN 5 WHEN 'cheque' THEN 6 WHEN 'advance' THEN 7 WHEN 'delivery' THEN 8 ELSE 1 END";

        protected abstract string PaymentTableName { get; }

        protected abstract string DocumentTableName { get; }

        protected abstract string DocumentTableNewTempName { get; }

        public override void Up()
        {
            CreatePaymentTable();
            CopyPaymentValuesFromDocumentTableToDocumentPaymentTable();
            RemovePaymentColumnsFromDocumentTable();
        }

        private void RemovePaymentColumnsFromDocumentTable()
        {
            Connection.RenameTable(DocumentTableName, DocumentTableNewTempName);
            CreateDocumentTableWithoutPaymentColumns();

            // The column list is read from the newly created table, so only the columns it keeps
            // are copied back, and the payment columns are dropped along with the temp table.
            string columnsToSelect = Connection
                .GetTableInfo(DocumentTableName)
                .Select(i => i.Name)
                .JoinStringsWith(",");

            string addValuesFromNewDocumentTableToTheOriginalDocumentTableScript = $@"INSERT INTO {DocumentTableName} SELECT {columnsToSelect} FROM {DocumentTableNewTempName};";

            Connection.Execute(addValuesFromNewDocumentTableToTheOriginalDocumentTableScript);

            Connection.DropTable(DocumentTableNewTempName);
        }

        protected abstract void CreatePaymentTable();

        protected abstract void CopyPaymentValuesFromDocumentTableToDocumentPaymentTable();

        protected abstract void CreateDocumentTableWithoutPaymentColumns();
    }
}
