/*
 * Stores one row's cells keyed by column, so a cell is found by its column's key rather than by
 * its position.
 */
using Velsara.Common.Extensions;
using System.Collections.Generic;

namespace Velsara.Print.TextFormatting.Tables.DataModels
{
    public class PrintableTableRow
    {
        public bool IsHeaderRow { get; }

        private Dictionary<PrintableColumn, PrintableTableCell> cells = new Dictionary<PrintableColumn, PrintableTableCell>();

        public PrintableTableRow(bool isHeaderRow)
        {
            this.IsHeaderRow = isHeaderRow;
        }

        /// <summary>
        /// Assigning through the indexer replaces any cell already set for this column, so the last
        /// call wins.
        /// </summary>
        public PrintableTableRow SetCellData(PrintableColumn column, string data)
        {
            this.cells[column] = new PrintableTableCell() {Data = data};

            return this;
        }

        public PrintableTableRow SetCellData(PrintableColumn column, string data, byte[] rawData)
        {
            this.cells[column] = new PrintableTableCell() {Data = data, RawData = rawData };

            return this;
        }

        /// <summary>
        /// Returns null for a column that was never set; the generator treats that as an empty
        /// cell.
        /// </summary>
        public PrintableTableCell GetCell(PrintableColumn column)
        {
            return cells.GetValueOrDefault(column);
        }
    }
}
