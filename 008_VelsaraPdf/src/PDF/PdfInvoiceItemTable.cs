using System.Collections.Generic;
using Velsara.Pdf.Constants;
using Velsara.Pdf.Extensions;
using Velsara.Pdf.Model;
using Xfinium.Pdf.Graphics;
using Xfinium.Pdf.Graphics.Text;

namespace Velsara.Pdf.PDF
{
    /// <summary>
    /// The item table of an invoice-like document on one page: a header row, then the items from
    /// the offset on, as long as they fit above the page footer. The document asks for another
    /// table on a new page for the items that are left.
    /// </summary>
    public abstract class PdfInvoiceItemTable
    {
        private const float FontSize = 8;
        private const double RowSpacing = 3;
        private const double ChildIndent = 0.01;

        /// <summary>
        /// Rows end above the footer texts of the page, at 93% of the page height.
        /// </summary>
        private const double RelativePageBottom = 0.93;

        private readonly float relativePositionY;
        private readonly int offset;
        private readonly bool withVat;

        protected readonly PdfInvoice Document;

        /// <summary>
        /// Column starts and ends as parts of the page width; the first column holds the text.
        /// </summary>
        private readonly double[] columnEdges;

        /// <param name="relativePositionY">Top of the table as a part of the page height.</param>
        /// <param name="document">The document drawn on.</param>
        /// <param name="offset">Index of the first item this table draws.</param>
        /// <param name="firstTable">True for the table on the first page; its items start the sums.</param>
        /// <param name="withVat">True adds the VAT rate, price without VAT and VAT columns.</param>
        protected PdfInvoiceItemTable(float relativePositionY, PdfInvoice document, int offset, bool firstTable, bool withVat)
        {
            this.relativePositionY = relativePositionY;
            Document = document;
            this.offset = offset;
            this.withVat = withVat;
            NextOffset = offset;
            columnEdges = withVat
                ? new[] { 0.07, 0.35, 0.45, 0.55, 0.61, 0.67, 0.76, 0.84, 0.93 }
                : new[] { 0.07, 0.50, 0.62, 0.74, 0.81, 0.93 };
        }

        /// <summary>
        /// Index of the first item not drawn yet; all are drawn when it reaches the item count.
        /// </summary>
        public int NextOffset { get; private set; }

        public bool IsComplete => NextOffset >= ItemsCount;

        protected abstract int ItemsCount { get; }

        protected abstract PdfDocumentItem GetDocumentItem(int index);

        /// <summary>
        /// Adds the amounts of the item to the sums of the document.
        /// </summary>
        protected abstract void AddToSumData(int index, PdfInvoiceSumData sumData);

        /// <summary>
        /// Sets the document totals by VAT rate, once all items are drawn.
        /// </summary>
        protected abstract void SetSumDataFromRates(PdfInvoiceSumData sumData);

        /// <summary>
        /// VAT rate in percent for the item's VAT rate sort.
        /// </summary>
        protected abstract decimal GetVatPercentage(int vatRate);

        /// <summary>
        /// Draws the header and the items that fit; returns the Y (points) below the last row.
        /// </summary>
        public float Draw()
        {
            var page = Document.PdfPage;
            var y = relativePositionY * page.Height;
            y = DrawHeader(y);

            while (NextOffset < ItemsCount)
            {
                var item = GetDocumentItem(NextOffset);
                if (IsFoldedIntoParent(item))
                {
                    AddToSumData(NextOffset++, Document.SumData);
                    continue;
                }

                var cells = GetCells(item);
                if (y + MeasureRow(cells[0]) > RelativePageBottom * page.Height && NextOffset > offset)
                {
                    break;
                }

                y = DrawRow(y, cells, IsChild(item));
                AddToSumData(NextOffset++, Document.SumData);
            }

            if (IsComplete)
            {
                SetSumDataFromRates(Document.SumData);
            }

            page.Graphics.DrawLine(PdfRendererConstants.LightBlackLine, 0.05 * page.Width, y, 0.95 * page.Width, y);
            return (float)y;
        }

        private bool IsChild(PdfDocumentItem item)
        {
            return item.RelationType == (int)StockItemSetMemberStructureTypeEnum.StockSetItem ||
                   item.RelationType == (int)StockItemSetMemberStructureTypeEnum.BOMItems;
        }

        /// <summary>
        /// Without child printing a child's amounts are in its parent's row, unless the parent's
        /// children differ in VAT rate.
        /// </summary>
        private bool IsFoldedIntoParent(PdfDocumentItem item)
        {
            return IsChild(item) && !Document.IsStockItemChildPrintingAllowed && !item.HasCompletOrSuiteRelationWithDifferentVatRate;
        }

        /// <summary>
        /// A set or bill-of-materials parent whose children are printed shows only its text.
        /// </summary>
        private bool IsTextOnly(PdfDocumentItem item)
        {
            return (item.ItemTemplateType == 4 || item.ItemTemplateType == 6) &&
                   (Document.IsStockItemChildPrintingAllowed || item.IsCompletOrSuiteWithChildrenInDifferentVatRate);
        }

        private List<string> GetCells(PdfDocumentItem item)
        {
            var text = Document.IsItemTemplateCodePrinted && !string.IsNullOrEmpty(item.Code) ? item.Code + ": " + item.Text : item.Text;
            if (Document.IsDocumentItemNotePrinted && !string.IsNullOrEmpty(item.Note))
            {
                text += "\n" + item.Note;
            }

            var cells = new List<string> { text };
            if (IsTextOnly(item))
            {
                return cells;
            }

            cells.Add($"{item.Quantity:### ### ##0.####} {item.Unit}".Trim());
            cells.Add(item.UnitPrice.ToString("N2"));
            cells.Add(item.DiscountPercentage == 0 ? string.Empty : item.DiscountPercentage.ToString("0.##") + " %");
            if (withVat)
            {
                cells.Add(GetVatPercentage(item.VatRate).ToString("0.##") + " %");
                cells.Add(item.Price.ToString("N2"));
                cells.Add(item.PriceVat.ToString("N2"));
            }

            cells.Add((item.Price + item.PriceVat).ToString("N2"));
            return cells;
        }

        private double DrawHeader(double y)
        {
            var labels = new List<string> { Document.GetLocalizedString("ItemName"), Document.GetLocalizedString("Quantity"), Document.GetLocalizedString("UnitPrice"), Document.GetLocalizedString("Discount") };
            if (withVat)
            {
                labels.Add(Document.GetLocalizedString("VatPercentage"));
                labels.Add(Document.GetLocalizedString("TotalPriceWithoutVat"));
                labels.Add(Document.GetLocalizedString("Vat"));
            }

            labels.Add(Document.GetLocalizedString("TotalPrice"));

            Document.ArialBold.Size = FontSize;
            Document.StringApperance.Font = Document.ArialBold;
            Document.StringApperance.Brush = PdfRendererConstants.BlueBrush;
            y = DrawCells(y, labels, false);
            Document.PdfPage.Graphics.DrawLine(PdfRendererConstants.LightBlackLine, 0.05 * Document.PdfPage.Width, y, 0.95 * Document.PdfPage.Width, y);
            return y + RowSpacing;
        }

        private double MeasureRow(string text)
        {
            Document.Arial.Size = FontSize;
            var width = (columnEdges[1] - columnEdges[0] - ChildIndent) * Document.PdfPage.Width;
            return PdfTextEngine.GetStringHeight(text ?? string.Empty, Document.Arial, width) + RowSpacing;
        }

        private double DrawRow(double y, List<string> cells, bool isChild)
        {
            Document.Arial.Size = FontSize;
            Document.StringApperance.Font = Document.Arial;
            Document.StringApperance.Brush = PdfRendererConstants.BlackBrush;
            return DrawCells(y, cells, isChild);
        }

        /// <summary>
        /// The text wraps in the first column; the other cells are right aligned in theirs.
        /// </summary>
        private double DrawCells(double y, List<string> cells, bool indent)
        {
            var page = Document.PdfPage;
            var layout = Document.StringLayout;
            var font = Document.StringApperance.Font;
            var lineHeight = PdfTextEngine.MeasureString("0", font).Height;
            var rowHeight = lineHeight;
            for (var i = 0; i < cells.Count; i++)
            {
                var start = columnEdges[i] + (i == 0 && indent ? ChildIndent : 0);
                layout.X = start * page.Width;
                layout.Y = y;
                layout.Width = (columnEdges[i + 1] - start) * page.Width - (i == 0 ? 4 : 0);
                layout.HorizontalAlign = i == 0 ? PdfStringHorizontalAlign.Left : PdfStringHorizontalAlign.Right;
                layout.VerticalAlign = PdfStringVerticalAlign.Top;
                var height = page.Graphics.DrawContentAndWrapIfNeeded(layout, Document.StringApperance, cells[i]);
                if (height > rowHeight)
                {
                    rowHeight = height;
                }
            }

            return y + rowHeight + RowSpacing;
        }
    }
}
