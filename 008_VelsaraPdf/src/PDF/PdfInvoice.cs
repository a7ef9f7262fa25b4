using System;
using System.Collections.Generic;
using System.Linq;
using Velsara.Pdf.Constants;
using Velsara.Pdf.Extensions;
using Velsara.Pdf.Model;
using Xfinium.Pdf.Graphics;
using Xfinium.Pdf.Graphics.Text;

namespace Velsara.Pdf.PDF
{
    /// <summary>
    /// A4 invoice-like document (sale voucher, deposit, withdrawal, issue slip): the common head,
    /// the dates and way of payment, the item table over as many pages as it needs, then the
    /// totals, payments, sale registration (EET) data, note, issuer, stamp and company register.
    /// </summary>
    public abstract class PdfInvoice : PrintSet
    {
        private const float TextSize = 9;
        private const float SmallTextSize = 7;
        private const float TotalTextSize = 11;
        private const double BlockSpacing = 8;

        /// <summary>
        /// Where a table continued on a new page starts, as a part of the page height.
        /// </summary>
        private const float RelativeTopOfNextPage = 0.045f;

        /// <summary>
        /// Content ends above the page footer texts, at 93% of the page height.
        /// </summary>
        private const double RelativeContentBottom = 0.93;

        protected PdfInvoice(PdfAdditionalData pdfAdditionalData, Dictionary<string, object> context, LanguageTypeEnum language)
            : base(pdfAdditionalData, context, language)
        {
        }

        /// <summary>
        /// Totals of the items and of the VAT rates, filled in by the item tables.
        /// </summary>
        public PdfInvoiceSumData SumData { get; } = new PdfInvoiceSumData();

        /// <summary>
        /// True prints VAT columns and totals; false prints a document without VAT.
        /// </summary>
        protected virtual bool WithVat => true;

        public abstract string RezimEET { get; }

        public abstract string DatumTrzby { get; }

        public abstract string Provozovna { get; }

        public abstract string Pokladna { get; }

        public abstract string FIK { get; }

        public abstract string BKP { get; }

        /// <summary>
        /// Signature code on lines; printed instead of FIK while the sale is not registered.
        /// </summary>
        public abstract string PKP { get; }

        /// <summary>
        /// True when the document has sale registration data to print.
        /// </summary>
        protected abstract bool IsIEetDocument { get; }

        protected abstract DocumentEetStatusEnum GetDocumentEetStatus();

        /// <summary>
        /// The item table for one page, from the item at the offset on.
        /// </summary>
        protected abstract PdfInvoiceItemTable GetApropriateTable(float relativePositionY, int offset, bool firstTable);

        protected override void DrawHead(PdfImage logo)
        {
            base.DrawHead(logo);
            AddDatesSection();
        }

        /// <summary>
        /// Date of issue, date of taxable supply (with VAT) and way of payment, under the supplier.
        /// </summary>
        private void AddDatesSection()
        {
            var rows = new List<Tuple<string, string>> { Tuple.Create(GetLocalizedString("DatVystaveniPopisek"), DatVystav.ToString("dd.MM.yyyy")) };
            if (WithVat)
            {
                rows.Add(Tuple.Create(GetLocalizedString("DatumUskutecneniPlneni"), DatVystav.ToString("dd.MM.yyyy")));
            }

            if (!string.IsNullOrWhiteSpace(PdfAdditionalData?.PaymentTypeName))
            {
                rows.Add(Tuple.Create(GetLocalizedString("FormaUhradyPopisek"), PdfAdditionalData.PaymentTypeName));
            }

            var y = PdfPage.Height * 0.17 + 26;
            foreach (var row in rows)
            {
                y += DrawRow(y, row.Item1, row.Item2, 0.07, 0.42, Arial, TextSize);
            }
        }

        protected override float DrawDocumentItems()
        {
            var relativePositionY = ItemHeadPositionY;
            var offset = 0;
            var firstTable = true;
            while (true)
            {
                var table = GetApropriateTable(relativePositionY, offset, firstTable);
                var usedHeight = table.Draw();
                if (table.IsComplete)
                {
                    return usedHeight;
                }

                offset = table.NextOffset;
                firstTable = false;
                AddPage();
                relativePositionY = RelativeTopOfNextPage;
            }
        }

        protected override void DrawFooter(float relativePositionY, PdfImage stamp)
        {
            var y = relativePositionY * PdfPage.Height + BlockSpacing;
            var totalsTop = y;

            y = DrawBlock(y, EstimateTotalsHeight(), DrawTotals);
            if (!WithVat || IsNonVatPayer)
            {
                // The VAT note sits left of the totals.
                DrawText(GetLocalizedString(WithVat ? "VatQuantificationIsOnlyInformativeLabel" : "NoPayerVatCompany"), Arial, TextSize, 0.07, totalsTop, 0.45, PdfStringHorizontalAlign.Left);
            }

            if (IsIEetDocument)
            {
                var eet = GetEetText();
                y = DrawBlock(y, MeasureText(eet, SmallTextSize, 0.86), top => top + DrawText(eet, Arial, SmallTextSize, 0.07, top, 0.86, PdfStringHorizontalAlign.Left));
            }

            if (!string.IsNullOrWhiteSpace(Poznamka))
            {
                y = DrawBlock(y, MeasureText(Poznamka, TextSize, 0.86), top => top + DrawText(Poznamka, Arial, TextSize, 0.07, top, 0.86, PdfStringHorizontalAlign.Left));
            }

            var issuer = IsEmailOnInvoicePrinted ? JmenoVystavil + "\n" + EmailVystavil : JmenoVystavil;
            var stampSize = stamp == null ? new PdfSize(0, 0) : BasicPdfRenderer.GetStampSize(stamp);
            DrawBlock(y, Math.Max(MeasureText(issuer, TextSize, 0.7), stampSize.Height), top =>
            {
                DrawRow(top, GetLocalizedString("VystavilPopisek"), issuer, 0.07, 0.5, Arial, TextSize, PdfStringHorizontalAlign.Left);
                if (stamp != null)
                {
                    PdfPage.Graphics.DrawImage(stamp, 0.93 * PdfPage.Width - stampSize.Width, top, stampSize.Width, stampSize.Height);
                }

                return top;
            });

            if (!string.IsNullOrWhiteSpace(CompanyRegister))
            {
                var height = MeasureText(CompanyRegister, SmallTextSize, 0.86);
                DrawText(CompanyRegister, Arial, SmallTextSize, 0.07, 0.97 * PdfPage.Height - 3 * SmallTextSize - height, 0.86, PdfStringHorizontalAlign.Left);
            }
        }

        /// <summary>
        /// Draws the block where it is, or on a new page when it would run into the page footer.
        /// </summary>
        private double DrawBlock(double y, double height, Func<double, double> draw)
        {
            if (y + height > RelativeContentBottom * PdfPage.Height - RegisterHeight())
            {
                AddPage();
                y = RelativeTopOfNextPage * PdfPage.Height;
            }

            return draw(y) + BlockSpacing;
        }

        private double RegisterHeight()
        {
            return string.IsNullOrWhiteSpace(CompanyRegister) ? 0 : MeasureText(CompanyRegister, SmallTextSize, 0.86);
        }

        private List<Tuple<string, string>> GetPayments()
        {
            var rows = new List<Tuple<string, string>>();
            var payments = PdfAdditionalData?.SaleVoucherPaymentTypes;
            if (payments == null || payments.Count == 0)
            {
                return rows;
            }

            foreach (var payment in payments)
            {
                var amount = payment.ReceivedAmountInHomeCurrency.ToString("N2") + " " + HomeCurrencySymbol;
                if (payment.ExchangeRateQuantity != null)
                {
                    amount = payment.ReceivedAmount.ToString("N2") + " (" + GetLocalizedString("ExchangeRate") + " " + payment.ExchangeRate.ToString("0.####") + "/" + payment.ExchangeRateQuantity + ") = " + amount;
                }

                rows.Add(Tuple.Create(GetLocalizedString("MorePaymentType_Received") + " " + payment.Name + ":", amount));
            }

            var returned = payments.Sum(x => x.ReceivedAmountInHomeCurrency) - TotalToPay;
            if (returned > 0)
            {
                rows.Add(Tuple.Create(GetLocalizedString("MorePaymentType_ReturnedLabel"), returned.ToString("N2") + " " + HomeCurrencySymbol));
            }

            return rows;
        }

        private decimal TotalToPay => SumData.SumPriceFromRates + SumData.SumVatFromRates + (SumData.Rounding ?? 0);

        private double EstimateTotalsHeight()
        {
            return (GetPayments().Count + 4) * 1.3 * TextSize + TotalTextSize * 1.5;
        }

        /// <summary>
        /// Totals on the right: without VAT and VAT, rounding, the total to pay, then payments.
        /// </summary>
        private double DrawTotals(double y)
        {
            if (WithVat)
            {
                y += DrawRow(y, GetLocalizedString("TotalPriceWithoutVat"), SumData.SumPriceFromRates.ToString("N2"), 0.55, 0.93, Arial, TextSize);
                y += DrawRow(y, GetLocalizedString("Vat"), SumData.SumVatFromRates.ToString("N2"), 0.55, 0.93, Arial, TextSize);
            }

            if (SumData.Rounding != null && SumData.Rounding != 0)
            {
                y += DrawRow(y, GetLocalizedString("Rounding"), SumData.Rounding.Value.ToString("N2"), 0.55, 0.93, Arial, TextSize);
            }

            PdfPage.Graphics.DrawLine(PdfRendererConstants.LightBlackLine, 0.55 * PdfPage.Width, y, 0.93 * PdfPage.Width, y);
            y += DrawRow(y + 2, GetLocalizedString("TotalToPayUpperCase"), TotalToPay.ToString("N2") + " " + HomeCurrencySymbol, 0.45, 0.93, ArialBold, TotalTextSize) + 2;

            foreach (var payment in GetPayments())
            {
                y += DrawRow(y, payment.Item1, payment.Item2, 0.45, 0.93, Arial, TextSize);
            }

            return y;
        }

        /// <summary>
        /// The registration data; FIK once the sale is registered, the signature code (PKP) until then.
        /// </summary>
        private string GetEetText()
        {
            var status = GetDocumentEetStatus();
            var registered = status == DocumentEetStatusEnum.Success || status == DocumentEetStatusEnum.SuccessWithWarning;
            var lines = new List<string>
            {
                GetLocalizedString("RezimEetPopisek") + " " + RezimEET + "    " + GetLocalizedString("DatumTrzbyPopisek") + " " + DatumTrzby,
                GetLocalizedString("ProvozovnaPopisek") + " " + Provozovna + "    " + GetLocalizedString("PokladnaPopisek") + " " + Pokladna,
                GetLocalizedString("BkpPopisek") + " " + BKP,
                registered ? GetLocalizedString("FikPopisek") + " " + FIK : GetLocalizedString("PkpPopisek") + "\n" + PKP.TrimEnd(),
            };
            return string.Join("\n", lines);
        }

        private double MeasureText(string text, float size, double relativeWidth)
        {
            Arial.Size = size;
            return PdfTextEngine.GetStringHeight(text ?? string.Empty, Arial, relativeWidth * PdfPage.Width);
        }

        private double DrawText(string text, PdfFont font, float size, double relativeX, double y, double relativeWidth, PdfStringHorizontalAlign align)
        {
            font.Size = size;
            StringApperance.Font = font;
            StringApperance.Brush = PdfRendererConstants.BlackBrush;
            StringLayout.X = relativeX * PdfPage.Width;
            StringLayout.Y = y;
            StringLayout.Width = relativeWidth * PdfPage.Width;
            StringLayout.HorizontalAlign = align;
            StringLayout.VerticalAlign = PdfStringVerticalAlign.Top;
            return PdfPage.Graphics.DrawContentAndWrapIfNeeded(StringLayout, StringApperance, text);
        }

        /// <summary>
        /// A label at the left edge and its value at the right edge of the span; returns the
        /// height taken with line spacing.
        /// </summary>
        private double DrawRow(double y, string label, string value, double relativeLeft, double relativeRight, PdfFont font, float size,
            PdfStringHorizontalAlign valueAlign = PdfStringHorizontalAlign.Right)
        {
            var labelHeight = DrawText(label, font, size, relativeLeft, y, relativeRight - relativeLeft, PdfStringHorizontalAlign.Left);
            var labelWidth = PdfTextEngine.MeasureString(label, font).Width / PdfPage.Width + 0.01;
            var valueLeft = valueAlign == PdfStringHorizontalAlign.Left ? relativeLeft + labelWidth : relativeLeft;
            var valueHeight = DrawText(value, font, size, valueLeft, y, relativeRight - valueLeft, valueAlign);
            return Math.Max(Math.Max(labelHeight, valueHeight), size) * 1.3;
        }
    }
}
