using Velsara.Common.Constants.Enums;
using Velsara.Pdf.Constants;
using Velsara.Pdf.Extensions;
using Velsara.Pdf.Model;
using System;
using System.Collections.Generic;
using Xfinium.Pdf.Graphics;
using Xfinium.Pdf.Graphics.Text;

namespace Velsara.Pdf.PDF
{
    /// <summary>
    /// Trida pro generovani PDF dokladu, jejim cilem je vytvari PDF dokladu v poskytnutem logu a konkretniho podnikoveho specifika.
    /// </summary>
    public abstract class PdfBillOfDelivery : PrintSet
    {
        #region Sloupecky sablony "Nazev"
        private const float ConsTnazevCollumnWidth = 0.7f;
        #endregion

        #region Velikosti pro vypis polozek
        private const float DocumentItemFontSize = 9;
        #endregion

        /// <summary>
        /// Text na zacatku polozek - neco jako "Dodavame", ...
        /// </summary>
        protected abstract string InvoiceText { get; }

        /// <summary>
        /// Metoda pro ziskani polozek dokladu.
        /// </summary>
        protected abstract List<PdfBillOfDeliveryItem> GetDocumentItems();

        /// <summary>
        /// Sirka sloupce s nazvem polozky jako podil sirky stranky.
        /// </summary>
        protected float NazevCollumnWidth = 0.76f;

        /// <summary>
        /// Header height in points. The item table starts here, and the divider line drawn in
        /// AddDocumentOrdreSection runs down to it, so both stay aligned only through this field.
        /// </summary>
        private float heightOfHeader = 235f;

        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="pdfAdditionalData">Additional pdf data with information to export.</param>
        /// <param name="context">Dictionary to pass custom data.</param>
        /// <param name="language">Print language.</param>
        protected PdfBillOfDelivery(PdfAdditionalData pdfAdditionalData, Dictionary<string, object> context, LanguageTypeEnum language) : base(pdfAdditionalData, context, language) { }

        /// <summary>
        /// Metoda pro incializaci pdf dokladu a nasledne por jednotlive castech vytvoreni.
        /// </summary>
        /// <param name="logo">The logo with company graphics to print.</param>
        /// <param name="stamp">Stamp to print if present.</param>
        protected override void InitDocument(PdfImage logo, PdfImage stamp)
        {
            // A page must exist before the head is drawn. The height returned by the items tells
            // the footer where to continue.
            AddPage();
            DrawHead(logo);
            float usedHeight = DrawDocumentItems();
            DrawFooter(usedHeight, stamp);
        }

        /// <inheritdoc />
        protected override void InitAndCreatePdf()
        {
            // only on pdf bill of deliveries
            AddRowToCustomerSection = true;
            // base init since we want it to be called
            base.InitAndCreatePdf();
        }

        /// <summary>
        /// Metoda pro vykresleni hlavicky pdf.
        /// </summary>
        /// <param name="logo">Logo to print top-right.</param>
        protected override void DrawHead(PdfImage logo)
        {
            // The common head is drawn first, then the delivery note number box is added over it.
            base.DrawHead(logo);
            // doplni citovou cast dodacim listem
            AddBillOfDeliveryInfoSection();
        }

        /// <summary>
        /// Metoda pro vykresleni sekce type and cislo dokladu.
        /// </summary>
        protected void AddBillOfDeliveryInfoSection()
        {
            ArialBold.Size = 10;
            StringApperance.Font = ArialBold;
            StringApperance.Brush = PdfRendererConstants.BlueBrush;

            StringLayout.VerticalAlign = PdfStringVerticalAlign.Top;
            // Width equals the measured text so the title never wraps.
            StringLayout.Width = PdfTextEngine.MeasureString(GetLocalizedString("BillOfDeliveryWithNumber"), ArialBold).Width;

            StringLayout.X = PdfPage.Width * 0.07f;
            // The same top offset is repeated for the value column and the frame below, so all
            // three must change together.
            StringLayout.Y = PdfPage.Height * 0.16999999f + 26;
            PdfPage.Graphics.DrawString(GetLocalizedString("BillOfDeliveryWithNumber"), StringApperance, StringLayout); // Type of document

            Arial.Size = 10;
            PdfSize size = PdfTextEngine.MeasureString(GetLocalizedString("IssuedWithColon"), Arial);

            StringApperance.Font = Arial;
            StringApperance.Brush = PdfRendererConstants.BlackBrush;

            StringLayout.Width = size.Width;
            StringLayout.Y += 13;
            PdfPage.Graphics.DrawString(GetLocalizedString("IssuedWithColon"), StringApperance, StringLayout); // "Vystaveno:"

            // The shared layout is left right-aligned after this; later drawing sets the alignment
            // again before use.
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            StringLayout.Width = PdfPage.Width * 0.11f;
            StringLayout.X = PdfPage.Width * 0.3f;
            StringLayout.Y = PdfPage.Height * 0.16999999f + 26;
            PdfPage.Graphics.DrawString(CisloDokladu, StringApperance, StringLayout); // "cislo dokladu"
            StringLayout.Y += 13;
            PdfPage.Graphics.DrawString(DatVystav.Date.ToString("dd.MM.yyyy"), StringApperance, StringLayout); // "datum vystaveni"

            // obdelnik okolo cisla dokladu a data vystaveni
            double yStart = PdfPage.Height * 0.16999999f + 26 - 3;
            // The frame spans 30% to 42% of page width and covers two text rows plus 6 points of
            // padding. The line splits the number row from the date row.
            PdfPage.Graphics.DrawRectangle(PdfRendererConstants.LightBlackLine, PdfPage.Width * 0.3f, yStart, PdfPage.Width * (0.42f - 0.3f), 6 + 2 * size.Height);
            PdfPage.Graphics.DrawLine(PdfRendererConstants.LightBlackLine, new PdfPoint(PdfPage.Width * 0.3f, yStart + size.Height + 3), new PdfPoint(PdfPage.Width * 0.42f, yStart + size.Height + 3));
        }

        /// <summary>
        /// Metoda pro vykresleni cisel dokladu, jako je id, cislo objednavky, cislo faktury, pripadne dalsi.
        /// </summary>
        protected override void AddDocumentNumbersSection()
        {
            // For a delivery note only the vertical divider is drawn here and no numbers. Other
            // document types use the base layout.
            if (DocumentTypeParsed == DocumentTypeEnum.BillOfDelivery)
            {
                // svisla oddelovaci cara
                PdfPage.Graphics.DrawLine(PdfRendererConstants.LightBlackLine, new PdfPoint(PdfPage.Width * 0.52f, PdfPage.Height * 0.033f), new PdfPoint(PdfPage.Width * 0.52f, PdfPage.Height * 0.12f));
            }
            else
            {
                // ostatni typy dokladu vykresli cisla zakladni tridou
                base.AddDocumentNumbersSection();
            }
        }

        /// <summary>
        /// Metoda pro vykresleni objednavkoveho cisla, pripadne dalsich cisel.
        /// </summary>
        protected override void AddDocumentOrdreSection()
        {
            base.AddDocumentOrdreSection();
            // svisla oddelovaci cara az ke konci hlavicky
            PdfPage.Graphics.DrawLine(PdfRendererConstants.LightBlackLine, new PdfPoint(PdfPage.Width * 0.52f, PdfPage.Height * 0.033f), new PdfPoint(PdfPage.Width * 0.52f, heightOfHeader));
        }

        /// <summary>
        /// Metoda pro vlastni vypis dokladu.
        /// </summary>
        /// <returns>Kde jsem skoncil.</returns>
        protected override float DrawDocumentItems()
        {
            // vykresu rozdelovaci carou a popisky sekci
            float usedHeight = DrawTableHeader(heightOfHeader);
            // vypsani samotnych polozek
            usedHeight = DrawInvoiceItems(usedHeight);
            return usedHeight;
        }

        /// <summary>
        /// Metoda pro vykresleni hlavicky tabulky vypisu polozek a vlastni takove cary oddelujici pokracovani.
        /// </summary>
        /// <param name="usedHeight">Kam jsem se ubapkal.</param>
        /// <returns>Kam jsem se ubapkal.</returns>
        private float DrawTableHeader(float usedHeight)
        {
            // The header row is 22.7 points high, and the text is centred vertically in it.
            float height = 22.7f;

            // oddelovaci cara
            PdfPage.Graphics.DrawLine(new PdfPen(PdfRgbColor.Black, 0.5), new PdfPoint(PdfPage.Width * 0.05f, usedHeight), new PdfPoint(PdfPage.Width * 0.95f, usedHeight));

            Arial.Size = DocumentItemFontSize;
            PdfSize size = PdfTextEngine.MeasureString(GetLocalizedString("SupplyLabelling"), Arial);

            // Vypsani sekci
            StringApperance.Font = Arial;

            // vypsani nazvu "dodavame"
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            StringLayout.VerticalAlign = PdfStringVerticalAlign.Middle;
            StringLayout.X = PdfPage.Width * 0.07f;
            StringLayout.Y = usedHeight;
            StringLayout.Width = size.Width;
            StringLayout.Height = height;
            PdfPage.Graphics.DrawString(GetLocalizedString("SupplyLabelling"), StringApperance, StringLayout);

            size = PdfTextEngine.MeasureString(GetLocalizedString("Quantity"), Arial);
            // Vypsani mnozstvi
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            // The quantity caption ends exactly at the 7% right margin.
            StringLayout.X = PdfPage.Width - (PdfPage.Width * 0.07f) - size.Width;
            StringLayout.Width = size.Width;
            PdfPage.Graphics.DrawString(GetLocalizedString("Quantity"), StringApperance, StringLayout);

            return usedHeight + height;
        }

        /// <summary>
        /// Vlastni polozky dokladu.
        /// </summary>
        /// <param name="usedHeight">Kam jsem se ubapkal.</param>
        /// <returns>Kam jsem se ubapkal.</returns>
        private float DrawInvoiceItems(float usedHeight)
        {
            // oddelovaci cara
            PdfPage.Graphics.DrawLine(new PdfPen(PdfRgbColor.Black, 0.5), new PdfPoint(PdfPage.Width * 0.05f, usedHeight), new PdfPoint(PdfPage.Width * 0.95f, usedHeight));

            Arial.Size = 10;

            float marginAboveTopLine = 3;
            float marginAboveInvoiceItems = 3;

            StringApperance.Font = Arial;
            StringApperance.Brush = PdfRendererConstants.BlueBrush;
            // vypsani uvodniho textu
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            StringLayout.VerticalAlign = PdfStringVerticalAlign.Top;
            StringLayout.X = PdfPage.Width * 0.07f;
            StringLayout.Y = usedHeight + marginAboveTopLine;
            StringLayout.Width = PdfPage.Width - 2 * StringLayout.X;
            // The intro text wraps over the full width, and its drawn height advances the
            // position.
            float stringHeight = Convert.ToSingle(PdfPage.Graphics.DrawContentAndWrapIfNeeded(StringLayout, StringApperance, InvoiceText));
            usedHeight += (stringHeight + marginAboveInvoiceItems);

            // jednotlive radky
            foreach (PdfBillOfDeliveryItem item in GetDocumentItems())
            {
                float height = 27;
                float backGroundSquareTopStart = 9;
                int backGroundSquareTopStartPaddingOrig = 4;

                // vypsani, pokud neni na strance mista, pridame dalsi
                if (usedHeight + height + backGroundSquareTopStart + (PdfPage.Height * 0.03f) > PdfPage.Height)
                {
                    // pridame dalsi stranu, jelikoz na teto neni dost mista pro dalsi radek
                    AddPage();
                    // nastavime zase zadani vysku
                    usedHeight = (float)(PdfPage.Height * 0.033f) + backGroundSquareTopStart;
                }

                // Appearance and layout are created fresh per item, so the narrow font and 8%
                // indent of a child row do not carry over to the next row.
                PdfBrush whiteBoxStringBrush = new PdfBrush(new PdfRgbColor(0x00, 0x00, 0x00));
                PdfStringAppearanceOptions whiteBoxStringAppearance = new PdfStringAppearanceOptions();
                PdfStringLayoutOptions StringWhiteLayout = new PdfStringLayoutOptions();
                StringWhiteLayout.X = PdfPage.Width * 0.07f;
                whiteBoxStringAppearance.Brush = whiteBoxStringBrush;
                whiteBoxStringAppearance.Font = ArialBold;

                ArialNarrow.Size = DocumentItemFontSize;
                ArialBold.Size = DocumentItemFontSize;

                // podrizene polozky kompletu a kusovniku
                if (item.RelationType == (int)StockItemSetMemberStructureTypeEnum.BOMItems ||
                    item.RelationType == (int)StockItemSetMemberStructureTypeEnum.StockSetItem)
                {
                    // bez povoleni se podrizene polozky netisknou
                    if (!IsStockItemChildPrintingAllowed)
                    {
                        // Hidden child rows are skipped before any drawing, so they consume no
                        // height.
                        continue;
                    }

                    // jedna se o podrizenou polozku, trosku tedy uprav formatovani apod.
                    whiteBoxStringAppearance.Font = ArialNarrow;
                    StringWhiteLayout.X = PdfPage.Width * 0.08f;
                }

                // The description is built as "code: text, note". Each part is optional, and the
                // result may stay empty.
                string popis = string.Empty;
                // pridame kod jen pokud je to zvlast povoleno a je v nek zaneseno (casto u internich polozek je nutne nastavit
                // zeby se dostaly na doklad
                if (IsItemTemplateCodePrinted && !string.IsNullOrEmpty(item.Code))
                {
                    popis = item.Code + ": ";
                }
                if (!string.IsNullOrEmpty(item.Text))
                {
                    popis += item.Text;
                }

                // base moznost doplnit poznamkou, jelikoz vetsinou jsou jen v poznamkach nejake informaci / dulezite
                if (IsDocumentItemNotePrinted && !string.IsNullOrEmpty(item.Note))
                {
                    // No comma is added after a bare "code: " prefix, so a note follows the code
                    // directly when the text is empty.
                    if (!string.IsNullOrEmpty(popis) && !popis.EndsWith(": "))
                    {
                        popis += ", ";
                    }
                    popis += item.Note;
                }

                // The name column width is a share of page width, 0.76 by default, and derived
                // types may change it.
                float nameWidth = NazevCollumnWidth * (float)PdfPage.Width;

                StringWhiteLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
                StringWhiteLayout.VerticalAlign = PdfStringVerticalAlign.Top;
                StringWhiteLayout.Y = usedHeight + 1;
                StringWhiteLayout.Width = nameWidth;

                // The wrapped description height is padded by 4 points. An empty description
                // measures 0, which gives exactly 4 and triggers the fallback below.
                float stringWHeight = Convert.ToSingle(PdfPage.Graphics.DrawContentAndWrapIfNeeded(StringWhiteLayout, whiteBoxStringAppearance, popis) + backGroundSquareTopStartPaddingOrig);

                // Pokud je cislo, kde to konci nastejno nebo mene, tak nastavujeme jako velikost radku defaultne
                if (stringWHeight <= backGroundSquareTopStartPaddingOrig)
                {
                    // Rows with no text still take one line: 4 + Arial.Size (10 here) = 14 points.
                    stringWHeight = backGroundSquareTopStartPaddingOrig + Convert.ToSingle(Arial.Size);
                }

                // For these template types, when child printing is allowed, the row only consumes
                // its text height. No quantity or unit is drawn for it.
                if (item.ItemTemplateType == 4 || item.ItemTemplateType == 6)
                {
                    if (IsStockItemChildPrintingAllowed)
                    {
                        usedHeight += stringWHeight;
                        continue;
                    }
                }

                double rightMargin = 13.6; // right margin constant
                double exceptRightMargin = 1; // right margin constant
                // The quantity shows up to four decimals, with literal spaces grouping thousands;
                // 1234567.5 becomes "1 234 567" plus the culture's decimal separator and 5. The
                // same format string is used for measuring and drawing, so the measured width
                // matches what is drawn.
                PdfSize size = PdfTextEngine.MeasureString($"{item.Quantity:### ### ##0.####}", ArialNarrow);

                whiteBoxStringAppearance.Font = ArialNarrow;

                StringWhiteLayout.HorizontalAlign = PdfStringHorizontalAlign.Right;
                // The quantity is right-aligned to end 1 point left of the unit column, which
                // starts 13.6 points inside the 7% right margin.
                StringWhiteLayout.X = PdfPage.Width - (PdfPage.Width * 0.07f) - rightMargin - size.Width - exceptRightMargin;
                StringWhiteLayout.Width = size.Width;
                PdfPage.Graphics.DrawString($"{item.Quantity:### ### ##0.####}", whiteBoxStringAppearance, StringWhiteLayout);

                StringWhiteLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
                StringWhiteLayout.X = PdfPage.Width - (PdfPage.Width * 0.07f) - rightMargin;

                string unit = item.Unit ?? string.Empty;
                // The unit is cut to at most 4 characters so it fits the 13.6-point column. A null
                // unit prints as empty.
                if (unit.Length > 4)
                {
                    unit = unit.Substring(0, 4);
                }
                StringWhiteLayout.Width = PdfTextEngine.MeasureString(unit, ArialNarrow).Width;
                PdfPage.Graphics.DrawString(unit, whiteBoxStringAppearance, StringWhiteLayout);

                usedHeight += stringWHeight;
            }

            // posunu se trosku dole kvuli podtrzeni
            int underlineFix = 13;
            // The closing line is drawn 13 points below the last row.
            usedHeight += underlineFix;

            // linka pod polozkami
            PdfPage.Graphics.DrawLine(new PdfPen(PdfRgbColor.Black, 0.5), new PdfPoint(PdfPage.Width * 0.05f, usedHeight), new PdfPoint(PdfPage.Width * 0.95f, usedHeight));

            return usedHeight;
        }

        /// <summary>
        /// Metoda pro vysledny footer.
        /// </summary>
        /// <param name="usedHeight">Kam jsem se ubapkal.</param>
        /// <param name="stamp">Stamp to print if present.</param>
        protected override void DrawFooter(float usedHeight, PdfImage stamp)
        {
            int footerLogoHeight = 100;
            int footerRegisterHeight = 59;
            int signatureSectionSignerStructureHeight = 75;
            int footerRegisterMarginBot = 5;

            // horni hranice bloku s registrem firmy a podpisy v zapati
            double blockOfSignatureRectangleTop = PdfPage.Height - (PdfPage.Height * 0.03f) - signatureSectionSignerStructureHeight - footerRegisterHeight - footerRegisterMarginBot - footerLogoHeight;

            // poznamka
            PdfSize size;
            // Note chunks come pre-split by page height. Each chunk that would overflow starts a
            // new page first.
            foreach (Tuple<string, double> tuple in this.SplitNoteByPageHeight())
            {
                if (usedHeight + tuple.Item2 > PdfPage.Height)
                {
                    // pridame dalsi stranu, jelikoz na teto neni dost mista pro dalsi radek
                    AddPage();
                    // nastavime zase zadani vysku
                    usedHeight = (float)(PdfPage.Height * 0.033f);
                }

                // With an empty note nothing is drawn, but the page-break check above still runs
                // for every chunk.
                if (Poznamka.Length > 0)
                {
                    // The gap uses the font size still set before the reset to 10 below. On the
                    // first chunk that is the size left by the item drawing.
                    usedHeight += ((float)Arial.Size);

                    Arial.Size = 10;
                    StringApperance.Brush = PdfRendererConstants.BlueBrush;
                    StringApperance.Font = Arial;
                    StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
                    StringLayout.VerticalAlign = PdfStringVerticalAlign.Top;
                    StringLayout.X = PdfPage.Width * 0.07f;
                    StringLayout.Y = usedHeight;
                    StringLayout.Width = PdfPage.Width - 2 * StringLayout.X;
                    StringLayout.Height = tuple.Item2;
                    PdfPage.Graphics.DrawString(tuple.Item1, StringApperance, StringLayout);
                    usedHeight += (float)StringLayout.Height;
                }
            }

            // The issuer block and the bottom block move to a new page when they would not fit
            // below the note.
            if (usedHeight + (PdfPage.Height - blockOfSignatureRectangleTop) > PdfPage.Height)
            {
                // pridame dalsi stranu, jelikoz na teto neni dost mista pro dalsi radek
                AddPage();
                // nastavime zase zadani vysku
                usedHeight = (float)(PdfPage.Height * 0.033f);
            }

            // This adds one line gap sized by the current Arial size, which the note loop last set
            // to 10.
            usedHeight += ((float)Arial.Size);

            StringApperance.Brush = PdfRendererConstants.BlackBrush;
            Arial.Size = 10;
            StringApperance.Font = Arial;
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            StringLayout.VerticalAlign = PdfStringVerticalAlign.Top;

            size = PdfTextEngine.MeasureString(GetLocalizedString("VystavilPopisek"), Arial);
            StringLayout.X = PdfPage.Width * 0.07f;
            StringLayout.Y = usedHeight;
            StringLayout.Height = size.Height;
            StringLayout.Width = size.Width;
            PdfPage.Graphics.DrawString(GetLocalizedString("VystavilPopisek"), StringApperance, StringLayout);

            Arial.Size = 9;
            StringApperance.Font = Arial;

            // The issuer name starts one font size (9 points) right of the label and runs to the
            // 95% edge.
            StringLayout.X += StringLayout.Width + Arial.Size;
            // The box is two lines high so the name and e-mail both fit when the e-mail is
            // printed.
            StringLayout.Height = 2 * Arial.Size;
            StringLayout.Width = PdfPage.Width * 0.95f - StringLayout.X;

            if (IsEmailOnInvoicePrinted)
            {
                PdfPage.Graphics.DrawString($"{JmenoVystavil}\r\n{EmailVystavil}", StringApperance, StringLayout);
            }
            else
            {
                PdfPage.Graphics.DrawString($"{JmenoVystavil}", StringApperance, StringLayout);
            }

            if (stamp != null)
            {
                // razitko by nemuselo byt i tak velke, jelikoz to je velmi nehezke a obvykle se jedna o png transparent :-/
                PdfSize stampSize = BasicPdfRenderer.GetStampSize(stamp);

                // The stamp is placed under the two issuer lines and scaled to the size from
                // GetStampSize.
                PdfPage.Graphics.DrawImage(stamp, PdfPage.Width * 0.07f, usedHeight + 2 * Arial.Size, stampSize.Width, stampSize.Height);
            }

            StringApperance.Brush = PdfRendererConstants.BlackBrush;
            Arial.Size = 7;
            StringApperance.Font = Arial;
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            StringLayout.VerticalAlign = PdfStringVerticalAlign.Bottom;
            StringLayout.X = PdfPage.Width * 0.07f;
            // The register text is bottom-aligned in a 59-point box that ends 5 points above the
            // thick line.
            StringLayout.Y = PdfPage.Height - (PdfPage.Height * 0.03f) - signatureSectionSignerStructureHeight - footerRegisterHeight - footerRegisterMarginBot;
            StringLayout.Height = footerRegisterHeight;
            StringLayout.Width = PdfPage.Width - 2 * StringLayout.X;

            // CompanyRegister
            PdfPage.Graphics.DrawString(CompanyRegister, StringApperance, StringLayout);

            double theThickLineY = PdfPage.Height - (PdfPage.Height * 0.03f) - signatureSectionSignerStructureHeight;
            // tlusta linka
            PdfPage.Graphics.DrawLine(new PdfPen(PdfRgbColor.Black, 0.5), new PdfPoint(PdfPage.Width * 0.05f, theThickLineY), new PdfPoint(PdfPage.Width * 0.95f, theThickLineY));

            StringApperance.Brush = PdfRendererConstants.BlackBrush;
            Arial.Size = 8;
            StringApperance.Font = Arial;
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            StringLayout.VerticalAlign = PdfStringVerticalAlign.Top;

            // prevzal
            size = PdfTextEngine.MeasureString(GetLocalizedString("PrevzalPopisek"), Arial);
            StringLayout.X = PdfPage.Width * 0.07f;
            // The receipt and stamp labels sit one font size (8 points) below the thick line, on
            // the same row.
            StringLayout.Y = theThickLineY + Arial.Size;
            StringLayout.Height = size.Height;
            StringLayout.Width = size.Width;
            PdfPage.Graphics.DrawString(GetLocalizedString("PrevzalPopisek"), StringApperance, StringLayout);

            // razitko + podpis
            size = PdfTextEngine.MeasureString(GetLocalizedString("RazitkoPopisek"), Arial);
            // The stamp and signature label starts at 55% of page width, opposite the receipt
            // label.
            StringLayout.X = PdfPage.Width * 0.55f;
            StringLayout.Height = size.Height;
            StringLayout.Width = size.Width;
            PdfPage.Graphics.DrawString(GetLocalizedString("RazitkoPopisek"), StringApperance, StringLayout);
        }

        /// <summary>
        /// The file name is the localized document name followed by the document number.
        /// </summary>
        public override string GetFileName()
        {
            // returns filename
            return $"{GetLocalizedString("ExportBillOfDeliveryName")}_{CisloDokladu}";
        }
    }
}
