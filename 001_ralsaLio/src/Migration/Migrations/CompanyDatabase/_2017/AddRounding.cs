/*
 * Adds rounding columns to Document and DelayedDocument, then moves each document's rounding
 * difference into RoundingAmount. Up adds the columns first, since the later update writes
 * RoundingAmount. ExecuteQuery then returns one Price + Vat total per MasterId from each item
 * table. DecimalToString turns that total into an SQL literal, and ExecuteUpdate applies it to the
 * header row whose Id matches. The difference between the header's TotalPrice and the item total
 * becomes RoundingAmount, and Price is reduced by the same amount.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Velsara.Common.Migration;

namespace ralsaLio.Migration.Migrations.CompanyDatabase._2017
{
    [DatabaseMigration(2017121200)]
    public class AddRounding : CompanyDatabaseMigrationBase
    {
        private const string DocumentTable = "Document";
        private const string DelayedDocumentTable = "DelayedDocument";
        private const string DocumentItemTable = "DocumentItem";
        private const string DelayedDocumentItemTable = "DelayedDocumentItem";
        private const string RoundingDocumentColumn = "RoundingDocument";
        private const string RoundingVatColumn = "RoundingVat";
        private const string CalculateVatColumn = "CalculateVat";
        private const string RoundingAmountColumn = "RoundingAmount";
        private const string MasterIdColumn = "MasterId";
        private const string IdColumn = "Id";
        private const string PriceColumn = "Price";
        private const string VatColumn = "Vat";
        private const string PriceWithVatColumn = "PriceWithVat";
        private const string TotalPriceColumn = "TotalPrice";

        public override void Up()
        {
            // RoundingDocument defaults to 1 and the other columns to 0, so existing rows satisfy
            // NOT NULL.
            Connection.Execute($"ALTER TABLE {DocumentTable} ADD COLUMN {RoundingDocumentColumn} integer NOT NULL DEFAULT 1;");
            Connection.Execute($"ALTER TABLE {DocumentTable} ADD COLUMN {RoundingVatColumn} integer NOT NULL DEFAULT 0;");
            Connection.Execute($"ALTER TABLE {DocumentTable} ADD COLUMN {CalculateVatColumn} integer NOT NULL DEFAULT 0;");
            Connection.Execute($"ALTER TABLE {DocumentTable} ADD COLUMN {RoundingAmountColumn} float NOT NULL DEFAULT 0;");

            Connection.Execute($"ALTER TABLE {DelayedDocumentTable} ADD COLUMN {RoundingDocumentColumn} integer NOT NULL DEFAULT 1;");
            Connection.Execute($"ALTER TABLE {DelayedDocumentTable} ADD COLUMN {RoundingVatColumn} integer NOT NULL DEFAULT 0;");
            Connection.Execute($"ALTER TABLE {DelayedDocumentTable} ADD COLUMN {CalculateVatColumn} integer NOT NULL DEFAULT 0;");
            Connection.Execute($"ALTER TABLE {DelayedDocumentTable} ADD COLUMN {RoundingAmountColumn} float NOT NULL DEFAULT 0;");

            // A document with no items has no group in the query, so it keeps RoundingAmount 0 and
            // its Price unchanged.
            foreach (DocumentTotalPrice masterIdAndPriceWithVat in ExecuteQuery(DocumentItemTable))
            {
                string priceWithVat = DecimalToString(masterIdAndPriceWithVat.PriceWithVat);
                ExecuteUpdate(DocumentTable,priceWithVat, masterIdAndPriceWithVat.MasterId);
            }

            foreach (DocumentTotalPrice masterIdAndPriceWithVat in ExecuteQuery(DelayedDocumentItemTable))
            {
                string priceWithVat = DecimalToString(masterIdAndPriceWithVat.PriceWithVat);
                ExecuteUpdate(DelayedDocumentTable, priceWithVat, masterIdAndPriceWithVat.MasterId);
            }

           
        }

        /// <summary>
        /// Groups item rows by MasterId and sums Price + Vat. The alias PriceWithVat is what maps
        /// the sum onto DocumentTotalPrice.
        /// </summary>
        private List<DocumentTotalPrice> ExecuteQuery(string tableName)
        {
            var masterIdAndPriceWithVatList =
                Connection.Query<DocumentTotalPrice>(
                    $"SELECT MasterId, sum(Price + Vat) AS PriceWithVat FROM {tableName} GROUP BY MasterId;");

            return masterIdAndPriceWithVatList;
        }

        private void ExecuteUpdate(string tableName, string priceWithVat, Guid masterId)
        {
            // Example: TotalPrice 100.00 and item total 99.97 give RoundingAmount round(0.03, 2) =
            // 0.03, and Price 90.00 becomes 89.97. TotalPrice itself is not changed.
            Connection.Execute(
                $"UPDATE {tableName} SET {RoundingAmountColumn} = round({TotalPriceColumn} - {priceWithVat}, 2), {PriceColumn} = round({PriceColumn} - ({TotalPriceColumn} - {priceWithVat}), 2) " +
                $"WHERE {tableName}.{IdColumn} = '{masterId}';");
        }

        /// <summary>
        /// A fresh NumberFormatInfo with a dot separator and no group separator keeps the literal
        /// culture-independent, e.g. 1234.5 becomes 1234.50. N2 rounds to two decimals.
        /// </summary>
        private string DecimalToString(decimal number)
        {
            var nfi = new NumberFormatInfo() { NumberGroupSeparator = "", NumberDecimalSeparator = "." };
            return number.ToString("N2", nfi);
        }

        /// <summary>
        /// Row shape of the grouped query. MasterId is matched against the header table's Id.
        /// </summary>
        private class DocumentTotalPrice
        {
            public Guid MasterId { get; set; }
            public decimal PriceWithVat { get; set; }
        }


    }
}
