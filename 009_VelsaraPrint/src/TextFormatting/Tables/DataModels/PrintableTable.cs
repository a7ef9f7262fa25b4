/*
 * Holds a table's columns and data rows, and builds the header row from the column titles on
 * demand. A table is created only through Create; columns are added with AddColumn and rows with
 * AddRow, and the generator then reads Columns and AllRows. The header row is cached, and adding a
 * column clears the cache so the next read rebuilds it with every column.
 */
using Velsara.Print.TextFormatting.Tables.Constants;
using System;
using System.Collections.Generic;

namespace Velsara.Print.TextFormatting.Tables.DataModels
{
    public class PrintableTable
    {
        public static PrintableTable Create()
        {
            return new PrintableTable();
        }

        public bool IsHeaderRowFormattingUsed { get; set; } = true;

        private List<PrintableColumn> columns = new List<PrintableColumn>();
        public IList<PrintableColumn> Columns => columns;

        /// <summary>
        /// Always yields the header row first and then the data rows in insertion order, so the
        /// header titles count toward column widths.
        /// </summary>
        public IEnumerable<PrintableTableRow> AllRows
        {
            get
            {
                yield return this.HeaderRow;

                foreach (var row in this.DataRows)
                {
                    yield return row;
                }
            }
        }

        private List<PrintableTableRow> dataRows = new List<PrintableTableRow>();
        public IEnumerable<PrintableTableRow> DataRows => dataRows;

        private PrintableTableRow headerRow = null;

        public PrintableTableRow HeaderRow
        {
            get
            {
                if (this.headerRow != null)
                {
                    return this.headerRow;
                }

                // Whether the header gets header formatting is read when the header is built.
                // Changing IsHeaderRowFormattingUsed after that has no effect until AddColumn
                // clears the cache.
                PrintableTableRow headerRow = new PrintableTableRow(isHeaderRow: IsHeaderRowFormattingUsed);

                foreach (var column in this.Columns)
                {
                    headerRow.SetCellData(column, column.Title);
                }

                this.headerRow = headerRow;

                return headerRow;
            }
        }

        public bool FillAvailableWidth { get; set; }

        private PrintableTable()
        {
        }

        public PrintableTable WithFillAvailableWidth(bool fillAvailableWidth)
        {
            this.FillAvailableWidth = fillAvailableWidth;

            return this;
        }

        public PrintableColumn AddColumn()
        {
            // A fresh GUID key makes every column distinct, even two columns with the same title.
            PrintableColumn column = new PrintableColumn(Guid.NewGuid().ToString("D"));
            this.columns.Add(column);
            this.headerRow = null;

            return column;
        }

        public PrintableColumn AddColumn(string title, PrintableTableCellAlignmentEnum cellAlignment = PrintableTableCellAlignmentEnum.Left)
        {
            PrintableColumn column = AddColumn().WithTitle(title).WithCellAlignment(cellAlignment);

            // FillAvailableWidth is read at the moment the column is added. It must be set before
            // columns are added for them to get the FillAvailableSpace rule.
            if (FillAvailableWidth)
            {
                column.WithWidthComputationRule(PrintableTableColumnWidthComputationRuleEnum.FillAvailableSpace);
            }

            return column;
        }

        /// <summary>
        /// Values are matched to columns by position. With three columns, ("a", "b") leaves the
        /// third cell unset, and a fourth value would be ignored.
        /// </summary>
        public PrintableTableRow AddRow(params string[] cellValues)
        {
            PrintableTableRow row = AddRow();

            for (int i = 0; i < Columns.Count; i++)
            {
                if (i > cellValues.Length - 1)
                {
                    break;
                }

                PrintableColumn column = this.Columns[i];
                row.SetCellData(column, cellValues[i]);
            }

            return row;
        }

        public PrintableTableRow AddRow()
        {
            // Data rows are never header rows, so they always use the columns' data-cell settings.
            PrintableTableRow row = new PrintableTableRow(isHeaderRow: false);

            dataRows.Add(row);

            return row;
        }
    }
}
