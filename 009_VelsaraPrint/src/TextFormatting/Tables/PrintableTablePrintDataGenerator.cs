/*
 * Turns a PrintableTable into fixed-width text and a parallel printer byte stream, sized to the
 * printer's row width. GeneratePrintData first measures each column by its longest cell text and
 * widens FillAvailableSpace columns into the leftover width. It then spreads the gaps between
 * columns and finally writes every row, cell by cell, with padding and gap spaces. Initialize must
 * be called first, because the width, line feed, bold codes, spaces and text encoding all come
 * from the printer set there. The two column-keyed dictionaries built in the first steps are
 * shared by the writing step.
 */
using Velsara.Common.Extensions;
using Velsara.Print.Printers;
using Velsara.Print.TextFormatting.Tables.Constants;
using Velsara.Print.TextFormatting.Tables.DataModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Velsara.Print.TextFormatting.Tables
{
    public class PrintableTablePrintDataGenerator
    {
        private BasePrinter Printer { get; set; }

        public PrintableTablePrintDataGenerator()
        {
        }

        /// <summary>
        /// Returns the same instance so Initialize can be chained before GeneratePrintData.
        /// </summary>
        public PrintableTablePrintDataGenerator Initialize(BasePrinter printer)
        {
            Printer = printer;

            return this;
        }

        public PrintableTablePrintData GeneratePrintData(PrintableTable table)
        {
            // Column lengths must be final before the gaps are computed, since the gaps use
            // whatever width the columns leave.
            var columnLengthDictionary = CalculateColumnLengths(table);
            var spaceCountAfterColumnDictionary = CalculateSpacesAfterColumns(table, columnLengthDictionary);

            return GeneratePrintData(table, columnLengthDictionary, spaceCountAfterColumnDictionary);
        }

        private Dictionary<PrintableColumn, int> CalculateColumnLengths(PrintableTable table)
        {
            Dictionary<PrintableColumn, int> dictionary = new Dictionary<PrintableColumn, int>();

            foreach (var columnInfo in table.Columns)
            {
                // Measures Data only, across the header and all data rows. Unset cells are skipped
                // and null text counts as zero, so RawData never affects width.
                int maxLength = table.AllRows.Select(r => r.GetCell(columnInfo)).WhereNotNull().Select(c => c.Data).Max(s => s?.Length ?? 0);

                dictionary[columnInfo] = maxLength;
            }

            DistributeRemainingSpacesToColumnLengths(table, dictionary);

            return dictionary;
        }

        private void DistributeRemainingSpacesToColumnLengths(PrintableTable table, Dictionary<PrintableColumn, int> columnLengthDictionary)
        {
            var columnsToFillAvailableSpace = table.Columns.Where(c => c.WidthComputationRule == PrintableTableColumnWidthComputationRuleEnum.FillAvailableSpace).ToList();

            if (columnsToFillAvailableSpace.Count == 0)
            {
                return;
            }

            int totalColumnLengthsSum = columnLengthDictionary.Values.Sum();
            // Example: with a row width of 32, lengths 5, 8 and 6 sum to 19; after reserving two
            // gaps, 11 characters remain to hand out.
            int remainingWidthToTableMax = Printer.NumberOfCharsPrintedOnRow - totalColumnLengthsSum;
            remainingWidthToTableMax -= table.Columns.Count - 1; // keep one char for each gap between columns

            if (remainingWidthToTableMax < 1)
            {
                return;
            }

            // Reversed so growth starts at the last fill column. Continuing the example with the
            // first and third columns filling, the third gains 6 and the first 5, giving 10 + 8 +
            // 12 plus two gaps = 32.
            columnsToFillAvailableSpace.Reverse();

            // The outer loop repeats full passes, one character per column, until the remainder is
            // used up; the inner check stops mid-pass once it reaches zero.
            while (remainingWidthToTableMax > 0)
            {
                foreach (var columnInfo in columnsToFillAvailableSpace)
                {
                    if (remainingWidthToTableMax == 0)
                    {
                        break;
                    }

                    int columnLength = columnLengthDictionary.GetValueOrDefault(columnInfo);
                    columnLength += 1;
                    remainingWidthToTableMax -= 1;

                    columnLengthDictionary[columnInfo] = columnLength;
                }
            }
        }

        private Dictionary<PrintableColumn, int> CalculateSpacesAfterColumns(PrintableTable table, Dictionary<PrintableColumn, int> columnLengthDictionary)
        {
            Dictionary<PrintableColumn, int> dictionary = new Dictionary<PrintableColumn, int>();

            // With zero or one column there are no gaps, so the dictionary stays empty and no
            // spaces follow any column.
            if (table.Columns.Count <= 1)
            {
                return dictionary;
            }

            int totalColumnLengthsSum = columnLengthDictionary.Values.Sum();
            // When fill columns were widened earlier, the remaining width equals the number of
            // gaps, so each gap gets exactly one space.
            int remainingWidthToTableMax = Printer.NumberOfCharsPrintedOnRow - totalColumnLengthsSum;
            int spacesColumnsCount = columnLengthDictionary.Count - 1;

            // If the content is wider than the row, one space per gap is still kept. Without
            // FillAvailableWidth, the gaps are capped at one space each.
            if (remainingWidthToTableMax < 0)
            {
                remainingWidthToTableMax = spacesColumnsCount;
            }
            if (!table.FillAvailableWidth && remainingWidthToTableMax > spacesColumnsCount)
            {
                remainingWidthToTableMax = spacesColumnsCount;
            }

            // Example with FillAvailableWidth: a width of 32 and lengths 4, 6, 5 and 3 leave 14
            // for three gaps, which is 4 each with a remainder of 2.
            var spacesPerColumn = remainingWidthToTableMax / spacesColumnsCount;
            var remainingWidthForTableReminder = remainingWidthToTableMax % spacesColumnsCount;

            // Every column except the last gets a gap entry. Continuing the example, the third and
            // second columns get 5 spaces and the first gets 4.
            var reverseColumnKeys = table.Columns.Reverse().Skip(1);

            // rozmístení zbývajících mezer od posledního sloupce dopředu (aby se nevystřídaly nahoře a dole v tabulce při zalamování slov u sloupců zarovnaných na střed a na pravo a druhý kus textu se nemusel zvlášť kvůli tomu zalamovat 
            foreach (var columnKey in reverseColumnKeys)
            {
                var availableColumnSpaces = spacesPerColumn;

                if (remainingWidthForTableReminder > 0)
                {
                    availableColumnSpaces += 1;
                    remainingWidthForTableReminder--;
                }

                dictionary[columnKey] = availableColumnSpaces;
            }

            return dictionary;
        }

        private PrintableTablePrintData GeneratePrintData(PrintableTable table, Dictionary<PrintableColumn, int> columnLengthDictionary, Dictionary<PrintableColumn, int> spaceCountAfterColumnDictionary)
        {
            PrintableTablePrintDataBuilder dataBuilder = new PrintableTablePrintDataBuilder();

            // Rows follow AllRows order, header first. Every row, including the last, ends with a
            // newline in the text and the printer's line feed in the bytes.
            foreach (var row in table.AllRows)
            {
                GenerateTableRowPrintData(table, row, columnLengthDictionary, spaceCountAfterColumnDictionary, dataBuilder);

                dataBuilder.StringDataBuilder.AppendLine();
                dataBuilder.RawDataBuilder.AddRange(Printer.LineFeed);
            }

            return new PrintableTablePrintData(dataBuilder.StringDataBuilder.ToString(), dataBuilder.RawDataBuilder);
        }

        private void GenerateTableRowPrintData(PrintableTable table, PrintableTableRow row, Dictionary<PrintableColumn, int> columnLengthDictionary, Dictionary<PrintableColumn, int> spaceCountAfterColumnDictionary, PrintableTablePrintDataBuilder dataBuilder)
        {
            foreach (var columnInfo in table.Columns)
            {
                int columnLength = columnLengthDictionary.GetValueOrDefault(columnInfo);

                // A missing cell or null text prints as empty, padded to the full column length.
                string cellText = row.GetCell(columnInfo)?.Data ?? string.Empty;
                string cellTextNonNull = cellText;
                // This is never negative, because each column length is at least as long as its
                // longest Data.
                int spaceReminder = columnLength - cellTextNonNull.Length;

                int missingSpacesFromLeft = 0;
                int missingSpacesFromRight = 0;

                // Left alignment pads after the text, and right alignment pads before it.
                if (columnInfo.GetCellAlignment(row) == PrintableTableCellAlignmentEnum.Left)
                {
                    missingSpacesFromRight = spaceReminder;
                }
                else if (columnInfo.GetCellAlignment(row) == PrintableTableCellAlignmentEnum.Right)
                {
                    missingSpacesFromLeft = spaceReminder;
                }

                // Padding goes to both outputs in step, so the text and byte layouts stay aligned.
                AppendBlankSpaces(dataBuilder.StringDataBuilder, missingSpacesFromLeft);
                AppendBlankSpaces(dataBuilder.RawDataBuilder, missingSpacesFromLeft);

                dataBuilder.StringDataBuilder.Append(cellTextNonNull);

                var columnRawData = row.GetCell(columnInfo)?.RawData;

                // Without RawData, the printer encodes the text and wraps it in bold on/off codes
                // when the column's setting for this row says bold. RawData is copied as is, with
                // no bold codes, while the width still comes from Data.
                if (columnRawData == null)
                {
                    bool isBold = columnInfo.IsCellBold(row);

                    if (isBold)
                    {
                        dataBuilder.RawDataBuilder.AddRange(Printer.BoldOn);
                    }

                    dataBuilder.RawDataBuilder.AddRange(Printer.GetBytes(cellTextNonNull));

                    if (isBold)
                    {
                        dataBuilder.RawDataBuilder.AddRange(Printer.BoldOff);
                    }
                }
                else
                {
                    dataBuilder.RawDataBuilder.AddRange(columnRawData);
                }

                AppendBlankSpaces(dataBuilder.StringDataBuilder, missingSpacesFromRight);
                AppendBlankSpaces(dataBuilder.RawDataBuilder, missingSpacesFromRight);

                // The last column has no entry, so it gets no trailing spaces.
                int spacesCountAfterColumn = spaceCountAfterColumnDictionary.GetValueOrDefault(columnInfo);
                AppendBlankSpaces(dataBuilder.StringDataBuilder, spacesCountAfterColumn);
                AppendBlankSpaces(dataBuilder.RawDataBuilder, spacesCountAfterColumn);
            }
        }

        /// <summary>
        /// A zero count skips the printer call; otherwise the printer supplies the run of blank
        /// spaces.
        /// </summary>
        private void AppendBlankSpaces(StringBuilder builder, int spaceCount)
        {
            if (spaceCount == 0)
            {
                return;
            }

            builder.Append(Printer.BlankSpace(spaceCount));
        }

        /// <summary>
        /// Works like the text overload, but passes the spaces through the printer's encoding so
        /// the byte stream matches the text.
        /// </summary>
        private void AppendBlankSpaces(List<byte> rawDataBytes, int spaceCount)
        {
            if (spaceCount == 0)
            {
                return;
            }

            rawDataBytes.AddRange(Printer.GetBytes(Printer.BlankSpace(spaceCount)));
        }
    }
}
