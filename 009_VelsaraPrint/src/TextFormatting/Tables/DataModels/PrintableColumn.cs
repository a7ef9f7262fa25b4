/*
 * Describes one table column: a fixed key that gives it its identity, a title, alignment and bold
 * settings kept separately for header and data cells, and the rule for computing its width. The
 * fluent With* setters change the instance and return it, so they can be chained after
 * PrintableTable.AddColumn. Rows and the generator use columns as dictionary keys, and equality
 * and hashing depend on Key alone.
 */
using Velsara.Print.TextFormatting.Tables.Constants;
using System;

namespace Velsara.Print.TextFormatting.Tables.DataModels
{
    public class PrintableColumn
    {
        /// <summary>
        /// Key never changes after construction, which keeps the hash code stable while the column
        /// is stored in dictionaries.
        /// </summary>
        public string Key { get; }

        public string Title { get; set; }

        public PrintableTableCellAlignmentEnum DataCellAlignment { get; set; }
        public PrintableTableCellAlignmentEnum HeaderCellAlignment { get; set; }

        public PrintableTableColumnWidthComputationRuleEnum WidthComputationRule { get; set; }

        public bool IsHeaderCellBold { get; set; }

        public bool IsDataCellBold { get; set; }

        public PrintableColumn(string key)
        {
            this.Key = key;

            // Header cells start bold. Data cells start not bold, and both alignments keep the
            // enum's default value until they are set.
            IsHeaderCellBold = true;
        }

        /// <summary>
        /// A row built as a non-header row gets the data-cell setting. This includes a header row
        /// created while PrintableTable.IsHeaderRowFormattingUsed is false.
        /// </summary>
        public PrintableTableCellAlignmentEnum GetCellAlignment(PrintableTableRow row)
        {
            if (!row.IsHeaderRow)
            {
                return DataCellAlignment;
            }
            else
            {
                return HeaderCellAlignment;
            }
        }

        public bool IsCellBold(PrintableTableRow row)
        {
            if (!row.IsHeaderRow)
            {
                return IsDataCellBold;
            }
            else
            {
                return IsHeaderCellBold;
            }
        }

        public PrintableColumn WithTitle(string title)
        {
            this.Title = title;

            return this;
        }

        public PrintableColumn WithHeaderCellAlignment(PrintableTableCellAlignmentEnum alignment)
        {
            this.HeaderCellAlignment = alignment;

            return this;
        }

        public PrintableColumn WithDataCellAlignment(PrintableTableCellAlignmentEnum alignment)
        {
            this.DataCellAlignment = alignment;

            return this;
        }

        /// <summary>
        /// Sets header and data alignment together; PrintableTable.AddColumn(title, alignment)
        /// relies on this.
        /// </summary>
        public PrintableColumn WithCellAlignment(PrintableTableCellAlignmentEnum alignment)
        {
            this.HeaderCellAlignment = alignment;
            this.DataCellAlignment = alignment;

            return this;
        }

        public PrintableColumn WithWidthComputationRule(PrintableTableColumnWidthComputationRuleEnum rule)
        {
            this.WidthComputationRule = rule;

            return this;
        }

        protected bool Equals(PrintableColumn other)
        {
            return string.Equals(Key, other.Key);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact-type check means an instance of a derived class never equals a plain
            // PrintableColumn, even with the same key.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((PrintableColumn) obj);
        }

        public override int GetHashCode()
        {
            return (Key != null ? Key.GetHashCode() : 0);
        }
    }
}
