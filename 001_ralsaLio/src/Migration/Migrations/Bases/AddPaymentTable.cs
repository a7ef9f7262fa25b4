/*
 * Base for migrations that move payment fields from a document table into a separate payment
 * table. Up has the subclass create that table and copy values into it, then rebuilds the document
 * table without the payment columns.
 */
using System.Linq;
using Velsara.Common.Extensions;
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.Bases
{
    public abstract class AddPaymentTable : DatabaseMigrationBase
    {
        protected abstract string PaymentTableName { get; }

        protected abstract string DocumentTableName { get; }

        protected abstract string DocumentTableNewTempName { get; }

        /// <summary>
        /// SQL expression for subclass queries that maps PaymentType text to integers, for example
        /// 'transfer' to 4; unlisted or null values fall into ELSE and become 1, the same as
        /// 'cash'.
        /// </summary>
        protected string PaymentTypeConvert => "CASE PaymentType WHEN 'foreignCurrency' THEN 0 WHEN 'cash' THEN 1 WHEN 'other' THEN 2 WHEN 'creditCard' THEN 3 WHEN 'transfer' THEN 4 WHEN 'ticket' THEN 5 WHEN 'cheque' THEN 6 WHEN 'advance' THEN 7 WHEN 'delivery' THEN 8 ELSE 1 END";

        public override void Up()
        {
            CreatePaymentTable();
            CopyPaymentValuesFromDocumentTableToDocumentPaymentTable();
            RemovePaymentColumnsFromDocumentTable();
        }

        protected abstract void CreatePaymentTable();

        protected abstract void CopyPaymentValuesFromDocumentTableToDocumentPaymentTable();

        protected abstract void CreateDocumentTableWithoutPaymentColumns();

        private void RemovePaymentColumnsFromDocumentTable()
        {
            // This step must follow the copy, because the old payment columns are discarded when
            // the temp table is dropped.
            Connection.RenameTable(DocumentTableName, DocumentTableNewTempName);
            CreateDocumentTableWithoutPaymentColumns();

            // Columns are read from the rebuilt table, so the SELECT names only surviving columns,
            // in that table's own order, which the INSERT without a column list relies on. For
            // example, an old Id,Number,PaymentType table with a new Id,Number table copies just
            // Id,Number.
            var existingColumnsString = Connection.GetTableInfo(DocumentTableName)
                .Select(i => i.Name)
                .JoinStringsWith(",");

            var copyValuesWithoutPaymentColumnsQuery =
                $"INSERT INTO {DocumentTableName} SELECT {existingColumnsString} FROM {DocumentTableNewTempName};";

            Connection.Execute(copyValuesWithoutPaymentColumnsQuery);

            Connection.DropTable(DocumentTableNewTempName);
        }
    }
}
