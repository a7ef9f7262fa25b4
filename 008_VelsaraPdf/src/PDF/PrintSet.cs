/*
 * Draws the fixed parts of a one-or-more-page A4 business document with the Xfinium PDF library:
 * the page frame and bottom line, the headline, the supplier block, the order numbers and the
 * boxed customer block. Derived classes supply every data value through abstract properties and
 * draw the item table and footer themselves. InitAndCreatePdf loads the localized labels, tries to
 * load the logo and stamp images, then InitDocument adds a page, draws the head, lets
 * DrawDocumentItems return the Y it reached and passes that Y to DrawFooter as a fraction of the
 * page height. All drawing shares the StringApperance and StringLayout objects and the Arial and
 * ArialBold font sizes. Each step sets only some of these and inherits the rest from the step
 * before, so the call order inside DrawHead affects layout.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Velsara.Pdf.Constants;
using Velsara.Pdf.Constants.Enums;
using Velsara.Pdf.Extensions;
using Velsara.Common;
using Velsara.Common.Constants.Enums;
using Velsara.Common.Culture;
using Velsara.Common.Extensions;
using Velsara.Common.Types.Sized;
using Velsara.Pdf.Model;
using Velsara.Pdf.Resources;
using Xfinium.Pdf;
using Xfinium.Pdf.Actions;
using Xfinium.Pdf.Annotations;
using Xfinium.Pdf.Graphics;
using Xfinium.Pdf.Graphics.Text;

namespace Velsara.Pdf.PDF
{
    /// <summary>
    /// Base class with print setting of the printed a4 form.
    /// </summary>
    public abstract class PrintSet : PdfSet
    {
        /// <summary>
        /// Zdali je PrintSet uz inicializovan.
        /// </summary>
        public bool IsPrintSetInited = false;

        /// <summary>
        /// Localized label and format strings read by the head sections. They stay null until
        /// PopiskyInitialize runs, and string.Format throws ArgumentNullException on a null format,
        /// so the labels must be loaded before DrawHead.
        /// </summary>
        private string _dodavatelPopisek;
        private string _odberatelPopisek;
        private string _dodavatelModrePopisek1;
        private string _dodavatelModrePopisek2;
        private string _dodavatelModrePopisek3;
        private string _dodavatelTelefonPopisek;
        private string _dodavatelMobilPopisek;
        private string _dodavatelEmailPopisek;
        private string _varObjednavkaPopisek;
        private string _varObjednavkaPopisek2;
        private string _odberatelIcPopisek;
        private string _odberatelDicPopisek;
        private string _odberatelIcDphPopisek;
        private string _provozovnaPopisek;
        protected const float Epsilon = 1f;

        /// <summary>
        /// Additional informations.
        /// </summary>
        public readonly PdfAdditionalData PdfAdditionalData;

        /// <summary>
        /// Company name.
        /// </summary>
        public abstract string NazevFirmy { get; }
        /// <summary>
        /// Street.
        /// </summary>
        public abstract string Ulice { get; }
        /// <summary>
        /// Number.
        /// </summary>
        public abstract string Number { get; }
        /// <summary>
        /// Postal code.
        /// </summary>
        public abstract string PSC { get; }
        /// <summary>
        /// City.
        /// </summary>
        public abstract string Mesto { get; }
        /// <summary>
        /// IC.
        /// </summary>
        public abstract string IC { get; }
        /// <summary>
        /// Company DIC.
        /// </summary>
        public abstract string DIC { get; }
        /// <summary>
        /// DIC DPH.
        /// </summary>
        public abstract string ICDPH { get; }
        /// <summary>
        /// Phone number.
        /// </summary>
        public abstract string Telefon { get; }
        /// <summary>
        /// Cell phone number.
        /// </summary>
        public abstract string Mobil { get; }
        /// <summary>
        /// Email.
        /// </summary>
        public abstract string Email { get; }
        /// <summary>
        /// Web site.
        /// </summary>
        public abstract string WWW { get; }
        /// <summary>
        /// Logo in format.
        /// </summary>
        protected abstract ImageSupport Logo { get; }
        /// <summary>
        /// Stamp in format.
        /// </summary>
        protected abstract ImageSupport Stamp { get; }
        /// <summary>
        /// Company register.
        /// </summary>
        protected abstract string CompanyRegister { get; }
        /// <summary>
        /// Doklad number.
        /// </summary>
        public abstract string CisloDokladu { get; }
        /// <summary>
        /// Doklad vystav date.
        /// </summary>
        public abstract DateTime DatVystav { get; }
        /// <summary>
        /// Order number.
        /// </summary>
        public abstract string CisloObjednavky { get; }
        /// <summary>
        /// Order date.
        /// </summary>
        public abstract string DenObjednavky { get; }
        /// <summary>
        /// Customer IC.
        /// </summary>
        public abstract string IcOdberatel { get; }
        /// <summary>
        /// Customer DIC.
        /// </summary>
        public abstract string DicOdberatel { get; }
        /// <summary>
        /// Customer ICDPH.
        /// </summary>
        public abstract string IcDphOdberatel { get; }
        /// <summary>
        /// Customer company.
        /// </summary>
        public abstract string SpolecnostOdberatel { get; }
        /// <summary>
        /// Customer company addition.
        /// </summary>
        public abstract string UtvarOdberatel { get; }
        /// <summary>
        /// Customer name.
        /// </summary>
        public abstract string JmenoOdberatel { get; }
        /// <summary>
        /// Customer street.
        /// </summary>
        public abstract string UliceOdberatel { get; }
        /// <summary>
        /// Customer postal code.
        /// </summary>
        public abstract string PscOdberatel { get; }
        /// <summary>
        /// Customer city.
        /// </summary>
        public abstract string MestoOdberatel { get; }
        /// <summary>
        /// Customer country.
        /// </summary>
        public abstract string ZemeOdberatel { get; }
        /// <summary>
        /// Customer phone.
        /// </summary>
        public abstract string TelefonOdberatel { get; }
        /// <summary>
        /// Customer mobile phone.
        /// </summary>
        public abstract string MobilOdberatel { get; }
        /// <summary>
        /// Name of issuer.
        /// </summary>
        public abstract string JmenoVystavil { get; }
        /// <summary>
        /// Email of issuer.
        /// </summary>
        public abstract string EmailVystavil { get; }
        /// <summary>
        /// Document note.
        /// </summary>
        public abstract string Poznamka { get; }
        /// <summary>
        /// Footer created in label.
        /// </summary>
        protected abstract string FooterCreatedInLabel { get; }
        /// <summary>
        /// Create link to web.
        /// </summary>
        protected abstract bool CreateLinkToWeb { get; }
        /// <summary>
        /// Web address.
        /// </summary>
        protected abstract string WebAddress { get; }
        /// <summary>
        /// Web adress with http://
        /// </summary>
        protected abstract string WebAddressWithHttp { get; }
        /// <summary>
        /// Printing of child item stock items.
        /// </summary>
        public abstract bool IsStockItemChildPrintingAllowed { get; }
        /// <summary>
        /// Print email on invoice.
        /// </summary>
        public abstract bool IsEmailOnInvoicePrinted { get; }
        /// <summary>
        /// Print template code.
        /// </summary>
        public abstract bool IsItemTemplateCodePrinted { get; }
        /// <summary>
        /// Printing of document item note.
        /// </summary>
        public abstract bool IsDocumentItemNotePrinted { get; }
        /// <summary>
        /// Add new row to costumer section.
        /// </summary>
        protected abstract bool AddRowToCustomerSection { get; set; }
        /// <summary>
        /// Type of document provided by the printing retriever.
        /// </summary>
        public abstract DocumentTypeEnum DocumentTypeParsed { get; }
        /// <summary>
        /// Position for document items.
        /// </summary>
        protected float ItemHeadPositionY = 0.305f;
        /// <summary>
        /// Drows document items.
        /// </summary>
        protected abstract float DrawDocumentItems();
        /// <summary>
        /// Draw footer.
        /// </summary>
        protected abstract void DrawFooter(float relativePositionY, PdfImage stamp);
        /// <summary>
        /// Derived classes supply the name used for the produced file.
        /// </summary>
        public abstract string GetFileName();
        /// <summary>
        /// Label above name of the document.
        /// </summary>
        protected virtual string InvoiceDokladPopisek { get; }
        /// <summary>
        /// True if not VAT payer.
        /// </summary>
        protected virtual bool IsNonVatPayer => false;
        /// <summary>
        /// Warning text for company invoices.
        /// </summary>
        protected virtual string CompanyInvoiceWarning => null;
        /// <summary>
        /// Minimal relative height of the footer.
        /// </summary>
        protected virtual float FooterMinHeight => 0.23f;

        /// <summary>
        /// Init PrintSet
        /// </summary>
        protected PrintSet(PdfAdditionalData pdfAdditionalData, Dictionary<string, object> context, LanguageTypeEnum language) : base(context, language)
        {
            // The base constructor has already run at this point. A null pdfAdditionalData leaves
            // both this field and PdfCultureInfo null, and SetPropertiesDependingOnCulture checks
            // for that before reading it.
            PdfAdditionalData = pdfAdditionalData;
            PdfCultureInfo = pdfAdditionalData?.PdfPrintingCultureInfo;
        }

        /// <summary>
        /// Inits labels and images and creates the pdf document.
        /// </summary>
        protected virtual void InitAndCreatePdf()
        {
            // Runs first because the supplier and customer sections format these cached labels.
            PopiskyInitialize();

            // The Boolean results are ignored. The drawing code checks the logo for null and then
            // uses a layout without it.
            Velsara.Pdf.BasicPdfRenderer.TryGetImage(Logo, out PdfImage logo);
            Velsara.Pdf.BasicPdfRenderer.TryGetImage(Stamp, out PdfImage stamp);

            // The flag is set only after the whole document has been drawn, so an exception from
            // any drawing step leaves it false.
            InitDocument(logo, stamp);
            IsPrintSetInited = true;
        }

        /// <summary>
        /// Checks if image is valid.
        /// </summary>
        public static bool IsImageValid(ImageSupport imageSupport)
        {
            // Tries to load the image only to learn whether it is usable; the loaded image is
            // discarded.
            return Velsara.Pdf.BasicPdfRenderer.TryGetImage(imageSupport, out var _);
        }

        /// <summary>
        /// Fills each cached label field from the localized resources in one pass. It has no other
        /// side effects, so calling it again simply reloads the labels.
        /// </summary>
        private void PopiskyInitialize()
        {
            _dodavatelPopisek = GetLocalizedString("DodavatelPopisek");
            _odberatelPopisek = GetLocalizedString("OdberatelPopisek");
            _dodavatelModrePopisek1 = GetLocalizedString("DodavatelModrePopisek1");
            _dodavatelModrePopisek2 = GetLocalizedString("DodavatelModrePopisek2");
            _dodavatelModrePopisek3 = GetLocalizedString("DodavatelModrePopisek3");
            _dodavatelTelefonPopisek = GetLocalizedString("DodavatelTelefonPopisek");
            _dodavatelMobilPopisek = GetLocalizedString("DodavatelMobilPopisek");
            _dodavatelEmailPopisek = GetLocalizedString("DodavatelEmailPopisek");
            _varObjednavkaPopisek = GetLocalizedString("ObjednavkaPopisek");
            _varObjednavkaPopisek2 = GetLocalizedString("ObjednavkaPopisek2");
            _odberatelIcPopisek = GetLocalizedString("OdberatelIcPopisek");
            _odberatelDicPopisek = GetLocalizedString("OdberatelDicPopisek");
            _odberatelIcDphPopisek = GetLocalizedString("OdberatelIcDphPopisek");
            _provozovnaPopisek = GetLocalizedString("ProvozovnaPopisek");
        }

        /// <summary>
        /// View the blank.
        /// </summary>
        protected virtual void InitDocument(PdfImage logo, PdfImage stamp)
        {
            // The page with its frame and bottom line has to exist before the head is drawn onto
            // it.
            AddPage();
            DrawHead(logo);

            // DrawDocumentItems returns an absolute Y in page units, not a fraction.
            var relativePositionY = DrawDocumentItems();

            // Converts the Y to a fraction of the page height. For example, items ending at 600 on
            // a page 842 units high give 600 / 842 ≈ 0.7126 to DrawFooter.
            DrawFooter(relativePositionY / (float)PdfPage.Height, stamp);
        }

        /// <summary>
        /// Draws top of the document.
        /// </summary>
        protected virtual void DrawHead(PdfImage logo)
        {
            // Order matters here: later sections reuse brush, alignment and layout height left by
            // earlier ones. For example, AddDocumentNumbersSection keeps the black brush and the
            // height of 9 that AddSupplierSection ends with.
            AddHeadline();

            AddSupplierSection(logo);

            AddDocumentNumbersSection();

            AddDocumentOrdreSection();

            AddCustomerSection();
        }

        /// <summary>
        /// Adds headline of the document.
        /// </summary>
        protected void AddHeadline()
        {
            // Both strings in the headline share one band along the top of the page, 3.3 % of the
            // page height minus 2. ArialBold keeps whatever size it last had, because this method
            // does not set it.
            StringApperance.Brush = PdfRendererConstants.BlackBrush;
            StringApperance.Font = ArialBold;
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            StringLayout.VerticalAlign = PdfStringVerticalAlign.Center;
            StringLayout.Height = PdfPage.Height * 0.033 - 2;
            StringLayout.Width = PdfPage.Width * 0.37;
            StringLayout.X = PdfPage.Width * 0.05;
            StringLayout.Y = 0;
            // The company name is wrapped to three times the layout width minus 40. With a page
            // 595 wide, that is 595 × 0.37 × 3 − 40 ≈ 620.5 units, while the box is about 220
            // units wide.
            PdfPage.Graphics.DrawString(this.BasicPdfRenderer.WrapString(NazevFirmy, ArialBold, StringLayout.Width * 3 - 40), StringApperance, StringLayout);

            // The document label reuses the same Y and height but is right-aligned, blue, and
            // placed in the span from 42 % to 95 % of the page width.
            StringApperance.Brush = PdfRendererConstants.BlueBrush;
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            StringLayout.Width = PdfPage.Width * 0.53;
            StringLayout.X = PdfPage.Width * 0.42;
            PdfPage.Graphics.DrawString(InvoiceDokladPopisek, StringApperance, StringLayout);
        }

        /// <summary>
        /// Add supplier section.
        /// </summary>
        protected void AddSupplierSection(PdfImage logo)
        {
            // The label box is sized to the measured text at size 8, so the label never wraps.
            Arial.Size = 8;
            var dodavatelPopisek = PdfTextEngine.MeasureString(_dodavatelPopisek, Arial);

            StringApperance.Brush = PdfRendererConstants.BlueBrush;
            StringApperance.Font = Arial;
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            StringLayout.VerticalAlign = PdfStringVerticalAlign.Top;
            StringLayout.Height = dodavatelPopisek.Height;
            StringLayout.Width = dodavatelPopisek.Width;
            StringLayout.X = PdfPage.Width * 0.07;
            StringLayout.Y = 0.04 * PdfPage.Height;
            PdfPage.Graphics.DrawString(_dodavatelPopisek, StringApperance, StringLayout);

            if (logo != null)
            {
                // Scales the logo so its longer side takes 18 % of the page width. For example, a
                // 400 × 200 logo on a page 595 wide gets ratio 107.1 / 400 ≈ 0.268 and is drawn
                // about 107 × 54.
                var ratio = 0.18 * PdfPage.Width / Math.Max(logo.Width, logo.Height);

                PdfPage.Graphics.DrawImage(logo, PdfPage.Width * 0.07, PdfPage.Height * 0.04 + ArialBold.Size + 4d, logo.Width * ratio, logo.Height * ratio);
            }

            ArialBold.Size = 10;
            StringApperance.Brush = PdfRendererConstants.BlackBrush;
            StringApperance.Font = ArialBold;
            StringLayout.VerticalAlign = PdfStringVerticalAlign.Top;

            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            StringLayout.Y = PdfPage.Height * 0.04;

            // Empty when there is no street. Otherwise the number is appended after a space even
            // when it is empty.
            var address = string.IsNullOrWhiteSpace(Ulice) ? string.Empty : Ulice + " " + Number;

            // Without a logo the address block starts at 7 % of the width and reaches to 52 %.
            // With a logo it moves right to 28 %, gets a fixed width of 145, and the address line
            // is shortened to fit.
            if (logo == null)
            {
                StringLayout.X = PdfPage.Width * 0.07;
                StringLayout.Width = PdfPage.Width * 0.52 - StringLayout.X;
                StringLayout.Y = PdfPage.Height * 0.048;
            }
            else
            {
                StringLayout.X = PdfPage.Width * 0.28;
                StringLayout.Width = 145;
                address = this.BasicPdfRenderer.ShortenText(address, StringLayout.Width, ArialBold, out _);
            }

            // The box holds eight lines of bold size 10 for Czech and seven for other languages.
            // This gives a height of 80 or 70, which also fixes where the blue lines below start.
            var lines = Language == LanguageTypeEnum.Czech ? 8 : 7; 
            StringLayout.Height = lines * ArialBold.Size;
            var builder = new StringBuilder();
            // The company name is shortened to one line of the box width whether or not there is a
            // logo.
            var nazevFirmy = this.BasicPdfRenderer.ShortenText(NazevFirmy, StringLayout.Width, ArialBold, out _);

            if (!string.IsNullOrWhiteSpace(NazevFirmy))
                builder.AppendLine(nazevFirmy);
            if (!string.IsNullOrWhiteSpace(Ulice))
                builder.AppendLine(address);

            var street = string.Empty;
            if (!string.IsNullOrWhiteSpace(PSC))
                street = PSC + " ";
            if (!string.IsNullOrWhiteSpace(Mesto))
                street += Mesto;
            // The postcode-and-city line is appended even when both parts are empty. That leaves a
            // blank line so the country stays on the same row.
            builder.AppendLine(street);

            var country = Resources.PdfStrings.HomeCountry;
            // The English country name is used only when the printing culture is en-GB.
            // CultureInfo does not overload ==, so this compares references and matches only the
            // cached instance that GetCultureInfo returns.
            if (PdfCultureInfo == CultureInfo.GetCultureInfo("en-GB"))
            {
                country = Resources.PdfStrings.HomeCountryInEnglish;
            }
            builder.AppendLine(country);

            PdfPage.Graphics.DrawString(builder.ToString(), StringApperance, StringLayout);

            Arial.Size = 9;
            StringApperance.Font = Arial;
            StringApperance.Brush = PdfRendererConstants.BlueBrush;
            // Moves to one Arial line above the bottom of the address box. For example, with a
            // logo, Czech and page height 842: Y = 33.68 + 80 − 10 = 103.68. Without a logo the
            // start is 40.4, and the extra −5 below gives 105.4.
            StringLayout.Y += (StringLayout.Height - (Arial.Size + 1));
            if (logo == null)
                StringLayout.Y -= 5;
            StringLayout.Height = Arial.Size;
            // The first blue line is drawn even when IC is empty. The DIC line appears only when
            // DIC has text, and the ICDPH line appears only for Slovak.
            PdfPage.Graphics.DrawString(string.Format(_dodavatelModrePopisek1, IC), StringApperance, StringLayout);
            if (!string.IsNullOrEmpty(DIC))
            {
                StringLayout.Y += StringLayout.Height + 1;
                PdfPage.Graphics.DrawString(string.Format(_dodavatelModrePopisek2, DIC), StringApperance, StringLayout);
            }

            if (Language == LanguageTypeEnum.Slovak)
            {
                StringLayout.Y += StringLayout.Height + 1;
                PdfPage.Graphics.DrawString(string.Format(_dodavatelModrePopisek3, ICDPH), StringApperance, StringLayout);
            }

            // The height is set again because every line below steps by one size-9 line plus 1,
            // which is 10 units.
            StringApperance.Brush = PdfRendererConstants.BlackBrush;
            StringLayout.Height = Arial.Size;
            StringLayout.Y += StringLayout.Height + 1;
            PdfPage.Graphics.DrawString(string.Format(_dodavatelTelefonPopisek, Telefon), StringApperance, StringLayout);
            StringLayout.Y += StringLayout.Height + 1;
            PdfPage.Graphics.DrawString(string.Format(_dodavatelMobilPopisek, Mobil), StringApperance, StringLayout);

            StringLayout.Y += StringLayout.Height + 1;
            var dodavatelLabel = string.Format(_dodavatelEmailPopisek, Email);
            // When the formatted email line is at least as wide as the box, the box grows to 9 +
            // 10 = 19 so the text can wrap onto a second line. The WWW line then moves down 19
            // instead of 10.
            var size = PdfTextEngine.MeasureString(dodavatelLabel, Arial);
            var add = (float)StringLayout.Height + 1;
            if (size.Width >= StringLayout.Width)
            {
                StringLayout.Height += StringLayout.Height + 1;
                add = (float)StringLayout.Height;
            }
            PdfPage.Graphics.DrawString(dodavatelLabel, StringApperance, StringLayout);
            // The height goes back to one line after the possibly doubled email box, so WWW gets a
            // single-line box.
            StringLayout.Height = Arial.Size;
            StringLayout.Y += add;
            PdfPage.Graphics.DrawString(WWW, StringApperance, StringLayout);
        }

        /// <summary>
        /// Add document numbers section.
        /// </summary>
        protected virtual void AddDocumentNumbersSection()
        {
            // Prepayment documents skip this section entirely, including the vertical divider.
            if (DocumentTypeParsed.In(DocumentTypeEnum.AccountPurchasePrepayment, DocumentTypeEnum.AccountSalesPrepayment))
                return;

            Arial.Size = 9;
            StringApperance.Font = Arial;

            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            StringLayout.X = 0.54 * PdfPage.Width;
            StringLayout.Width = 0.39 * PdfPage.Width;

            // The first line starts one Arial line plus 3 below the 4 % mark, in a right-hand
            // column from 54 % to 93 % of the width.
            StringLayout.Y = 0.04 * PdfPage.Height + Arial.Size + 3;
            PdfPage.Graphics.DrawString(string.Format(_varObjednavkaPopisek, CisloObjednavky), StringApperance, StringLayout);

            // StringLayout.Height is not set in this method; it is whatever the previous step
            // left. After AddSupplierSection that is 9, so the second line sits 12 units lower.
            StringLayout.Y += StringLayout.Height + 3;
            PdfPage.Graphics.DrawString(string.Format(_varObjednavkaPopisek2, DenObjednavky), StringApperance, StringLayout);

            // The divider at 52 % of the width runs from the frame top at 3.3 % down to 9 % of the
            // page height, separating the supplier area from the order lines.
            PdfPage.Graphics.DrawLine(PdfRendererConstants.LightBlackLine, new PdfPoint(0.52 * PdfPage.Width, 0.033 * PdfPage.Height), new PdfPoint(0.52 * PdfPage.Width, 0.09 * PdfPage.Height));
        }

        /// <summary>
        /// Add document ordre section.
        /// </summary>
        protected virtual void AddDocumentOrdreSection()
        {
        }

        /// <summary>
        /// Add costumer section.
        /// </summary>
        protected void AddCustomerSection()
        {
            // The same prepayment check as in AddDocumentNumbersSection, so for these types
            // neither section draws anything.
            if (DocumentTypeParsed.In(DocumentTypeEnum.AccountPurchasePrepayment, DocumentTypeEnum.AccountSalesPrepayment))
                return;

            var xDodavatelCust = 0.54f;

            var yDodavatelCust = 0.082f;

            // When AddRowToCustomerSection is set, the customer box grows by 5 % of the page
            // height to make room for an extra row.
            var yAdd = AddRowToCustomerSection ? 0.05f : 0.0f;
            Arial.Size = 8;

            float x = xDodavatelCust, y = yDodavatelCust + 0.01f;
            // The label box width comes from measuring the label at size 8. Its height is
            // inherited from the previous drawing step.
            var dodavatelPopisek = PdfTextEngine.MeasureString(_odberatelPopisek, Arial);
            StringApperance.Brush = PdfRendererConstants.BlueBrush;
            StringApperance.Font = Arial;
            StringLayout.Width = dodavatelPopisek.Width;
            StringLayout.X = x * PdfPage.Width;
            StringLayout.Y = y * PdfPage.Height;
            PdfPage.Graphics.DrawString(_odberatelPopisek, StringApperance, StringLayout);

            y = yDodavatelCust;
            var height = 0.146f + yAdd;
            var pdfPen = new PdfPen(new PdfRgbColor(0, 0, 0), 2);
            // The box spans 52 % to 95 % of the width and starts at 8.2 % of the height. With a
            // 14.6 % height it ends at 22.8 %, or at 27.8 % with the extra row. It is drawn after
            // the label, and its 2-unit black border frames the label at 9.2 %.
            PdfPage.Graphics.DrawRectangle(pdfPen, 0.52 * PdfPage.Width, y * PdfPage.Height, 0.43 * PdfPage.Width, height * PdfPage.Height);

            var left = xDodavatelCust + 0.07f;
            y = yDodavatelCust + 0.01f;
            Arial.Size = 9;
            StringApperance.Font = Arial;
            StringApperance.Brush = PdfRendererConstants.BlackBrush;
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            // IC, DIC and, for Slovak, ICDPH labels fill a column starting at 61 % of the width
            // and 14 % wide. Rows are 9 + 3 = 12 units apart.
            StringLayout.X = left * PdfPage.Width;
            StringLayout.Y = y * PdfPage.Height;
            StringLayout.Width = 0.14 * PdfPage.Width;
            StringLayout.Height = Arial.Size;
            PdfPage.Graphics.DrawString(_odberatelIcPopisek, StringApperance, StringLayout);

            StringLayout.Y += StringLayout.Height + 3;
            PdfPage.Graphics.DrawString(_odberatelDicPopisek, StringApperance, StringLayout);

            if (Language == LanguageTypeEnum.Slovak)
            {
                StringLayout.Y += StringLayout.Height + 3;
                PdfPage.Graphics.DrawString(_odberatelIcDphPopisek, StringApperance, StringLayout);
            }

            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            // The values go right-aligned into the column after the labels. That column runs from
            // 75 % to 93 % of the width, and Y starts again at the first label row so each value
            // lines up with its label.
            StringLayout.X += StringLayout.Width;
            StringLayout.Y = y * PdfPage.Height;
            StringLayout.Width = 0.18 * PdfPage.Width;
            PdfPage.Graphics.DrawString(IcOdberatel, StringApperance, StringLayout);

            StringLayout.Y += StringLayout.Height + 3;
            PdfPage.Graphics.DrawString(DicOdberatel, StringApperance, StringLayout);

            if (Language == LanguageTypeEnum.Slovak)
            {
                StringLayout.Y += StringLayout.Height + 3;
                PdfPage.Graphics.DrawString(IcDphOdberatel, StringApperance, StringLayout);
            }
            
            left = xDodavatelCust + 0.03f;
            y = yDodavatelCust + 0.05f;
            // For Slovak the address starts 1 % of the page lower to clear the third ICDPH row.
            if (Language == LanguageTypeEnum.Slovak)
                y = yDodavatelCust + 0.06f;
            ArialBold.Size = 10;
            StringApperance.Font = ArialBold;
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            StringLayout.X = left * PdfPage.Width;
            StringLayout.Y = y * PdfPage.Height;
            StringLayout.Width = 0.35 * PdfPage.Width;
            // The address box holds six bold size-10 lines. The phone block below starts exactly
            // under this box.
            StringLayout.Height = 6 * ArialBold.Size;
            PdfPage.Graphics.DrawString(this.BasicPdfRenderer.GetAddress(SpolecnostOdberatel, UtvarOdberatel, JmenoOdberatel, UliceOdberatel, PscOdberatel, MestoOdberatel, ZemeOdberatel), StringApperance, StringLayout);

            if (!string.IsNullOrWhiteSpace(TelefonOdberatel) || !string.IsNullOrWhiteSpace(MobilOdberatel))
            {
                // Starts 2 units below the 60-unit address box. The box is two Arial lines high so
                // the phone and mobile numbers can stack.
                StringLayout.Y = StringLayout.Y + 6 * ArialBold.Size + 2;
                StringApperance.Font = Arial;
                StringLayout.Height = 2 * Arial.Size;
                PdfPage.Graphics.DrawString("Tel.:", StringApperance, StringLayout);
                // Numbers start 25 units right of the label. The phone number takes the first row,
                // and the mobile number moves down one row (10 units) only when a phone number was
                // drawn; otherwise the mobile number takes the first row.
                StringLayout.X = StringLayout.X + 25;
                if (!string.IsNullOrWhiteSpace(TelefonOdberatel))
                {
                    PdfPage.Graphics.DrawString(TelefonOdberatel, StringApperance, StringLayout);
                    StringLayout.Y = StringLayout.Y + 1 * ArialBold.Size;
                }
                if (!string.IsNullOrWhiteSpace(MobilOdberatel))
                {
                    PdfPage.Graphics.DrawString(MobilOdberatel, StringApperance, StringLayout);
                }
            }
        }

        /// <summary>
        /// Sets position for dal vied section.
        /// </summary>
        protected void SetPositions(bool bDanOdvedeZakaznik, ref float relativePositionY, ref float fDanOdvedeZakaznikPositionY, ref float fVystavilPositionY)
        {
            // When the customer-pays-tax notice is printed, its Y is one Arial size below the
            // current position. The relative position then moves down 2 % so the issuer line
            // follows it. For example, 0.7 × 842 + 9 = 598.4, then relativePositionY becomes 0.72.
            if (bDanOdvedeZakaznik)
            {
                fDanOdvedeZakaznikPositionY = relativePositionY * (float)PdfPage.Height + (float)Arial.Size;
                relativePositionY += 0.02f;
            }

            // The issuer Y is in absolute units, not a fraction. Continuing the example, 0.72 ×
            // 842 = 606.24, or 609.24 with the 3-unit shift when there is no note.
            fVystavilPositionY = relativePositionY * (float)PdfPage.Height;

            if (string.IsNullOrWhiteSpace(Poznamka))
            {
                fVystavilPositionY += 3;
            }
        }

        /// <summary>
        /// Splits Poznamka at newlines into chunks that each fit the printable height of a page.
        /// Each tuple holds a chunk's text and its height: the full page height for chunks cut by
        /// overflow, and the measured height for the last chunk. A null Poznamka makes Regex.Split
        /// throw.
        /// </summary>
        protected List<Tuple<string, double>> SplitNoteByPageHeight()
        {
            Arial.Size = 10;
            // The usable height is the page between the frame top and the page-number line. With a
            // page 842 high that is 0.937 × 842 − 50 ≈ 739 units, or 73 lines at size 10.
            var pageHeight = (float)(0.97 * PdfPage.Height - 3 * Arial.Size - (0.033 * PdfPage.Height + Arial.Size) - Arial.Size);
            double height = 0;
            var returnList = new List<Tuple<string, double>>();

            float lastHeight = 0;
            int lastOk = 0;
            var position = 0;
            var position2 = 0;


            foreach (var variable in Regex.Split(Poznamka, "\n"))
            {
                // position2 is the offset just past this line and its newline. lastOk is the same
                // offset for the last line that still fit, so chunks include their trailing
                // newline.
                position2 += variable.Length + 1;
                var heightBefore = height;
                var stringSize = PdfTextEngine.MeasureString(variable, Arial);
                // Each line counts as its width divided by the text width (86 % of the page),
                // rounded up. An empty line measures 0 and is counted as 1 by the next step.
                height += Math.Ceiling(stringSize.Width / (PdfPage.Width - 2 * (0.07 * PdfPage.Width)));
                if (variable == string.Empty)
                    height++;
                lastHeight = (float)(height * Arial.Size);
                if (lastHeight > pageHeight)
                {
                    var length = lastOk - position;
                    // A single line taller than a whole page cannot be split, so it becomes its
                    // own chunk. heightBefore is set to height so the count restarts at zero.
                    if (length == 0)
                    {
                        length = position2 - position;
                        lastOk = position2;
                        heightBefore = height;
                    }

                    var substring = Poznamka.Substring(position, length);
                    returnList.Add(new Tuple<string, double>(substring, pageHeight));
                    // Counting restarts for the next chunk from the current position, keeping the
                    // height of a line that moved to it.
                    height -= heightBefore;
                    lastHeight = (float)(height * Arial.Size);
                    // The next chunk starts where this one ended. For a normal overflow, the
                    // overflowing line stays in the running count.
                    position = lastOk;
                }

                lastOk = position2;
            }

            // The rest becomes the last chunk. The −1 drops the newline that position2 counted
            // after the final line, which has none. For "ab\ncd" the offsets are 3 and 6, giving
            // Substring(0, 5) = "ab\ncd". An empty note yields one empty chunk with height 10.
            if (position != position2)
            {
                var substring = Poznamka.Substring(position, position2 - position - 1);
                returnList.Add(new Tuple<string, double>(substring, lastHeight));
            }

            return returnList;
        }

        protected void AddPage()
        {
            // InitPage runs before any drawing on PdfPage.
            InitPage();

            // The frame spans 5 % to 95 % of the width and 3.3 % to 97 % of the height. The head
            // sections and the note splitting both measure against these edges.
            PdfPage.Graphics.DrawRectangle(PdfRendererConstants.LightBlackLine, 0.05 * PdfPage.Width,
                (PdfFixedDocument.Pages.Count == 1 ? 0.033f : 0.033f) * PdfPage.Height,
                0.9 * PdfPage.Width, (PdfFixedDocument.Pages.Count == 1 ? 0.937f : 0.937f) * PdfPage.Height);

            Arial.Size = 7;
            var createdSize = PdfTextEngine.MeasureString(FooterCreatedInLabel, Arial);
            StringApperance.Brush = PdfRendererConstants.BlackBrush;
            StringApperance.Font = Arial;
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            StringLayout.VerticalAlign = PdfStringVerticalAlign.Top;
            StringLayout.Height = createdSize.Height;
            StringLayout.Width = createdSize.Width;
            StringLayout.X = 0.07 * PdfPage.Width;
            // The bottom line sits two size-7 lines above the frame bottom. Its box is sized to
            // the measured label so the web address can follow it directly.
            StringLayout.Y = 0.97 * PdfPage.Height - 2 * Arial.Size;
            PdfPage.Graphics.DrawString(FooterCreatedInLabel, StringApperance, StringLayout);

            if (CreateLinkToWeb)
            {
                // The web address starts right after the label, with an extra 0.25 % of the width
                // for Slovak.
                StringLayout.X += createdSize.Width;

                if (Language == LanguageTypeEnum.Slovak)
                {
                    StringLayout.X += 0.0025 * PdfPage.Width;
                }

                var size = PdfTextEngine.MeasureString(WebAddress, Arial);
                StringLayout.Width = size.Width;
                PdfPage.Graphics.DrawString(WebAddress, StringApperance, StringLayout);

                // The underline is drawn along the bottom edge of the text box. The link
                // annotation covers the same rectangle and opens WebAddressWithHttp, while the
                // visible text is WebAddress.
                PdfPage.Graphics.DrawLine(new PdfPen(PdfRgbColor.Black, 0.5), new PdfPoint(StringLayout.X, StringLayout.Y + StringLayout.Height), new PdfPoint(StringLayout.X + StringLayout.Width, StringLayout.Y + StringLayout.Height));

                var linkAnnotation = new PdfLinkAnnotation();
                PdfPage.Annotations.Add(linkAnnotation);
                linkAnnotation.VisualRectangle = new PdfVisualRectangle(StringLayout.X, StringLayout.Y, StringLayout.Width, StringLayout.Height);
                var pdfUriAction = new PdfUriAction { URI = WebAddressWithHttp };
                linkAnnotation.Action = pdfUriAction;
            }

            // This label is right-aligned in the span from 69 % to 93 % of the width, on the same
            // Y as the bottom-left label.
            StringLayout.X = 0.69 * PdfPage.Width;
            
            var footerLabelSize = PdfTextEngine.MeasureString(GetLocalizedString("FooterPHLabel"), Arial);
            StringLayout.Height = footerLabelSize.Height;
            StringLayout.Width = 0.24 * PdfPage.Width;
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            PdfPage.Graphics.DrawString(GetLocalizedString("FooterPHLabel"), StringApperance, StringLayout);

            // The page text appears only from the second page on, at size 10, 30 units above the
            // frame bottom. Pages.Count is used as the number shown.
            if (PdfFixedDocument.Pages.Count > 1)
            {
                Arial.Size = 10;
                StringApperance.Font = Arial;
                StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Right;
                StringLayout.VerticalAlign = PdfStringVerticalAlign.Top;
                StringLayout.X += StringLayout.Width;
                StringLayout.Y = 0.97 * PdfPage.Height - 3 * Arial.Size;
                StringLayout.Height = Arial.Size;
                StringLayout.Width = 0.93 * PdfPage.Width - StringLayout.X;
                PdfPage.Graphics.DrawString($"Strana {PdfFixedDocument.Pages.Count} dokladu {CisloDokladu}", StringApperance, StringLayout);
            }
        }

        protected override void SetPropertiesDependingOnCulture()
        {
            // The currency symbol follows the thread's UI culture, not PdfCultureInfo. A UI
            // culture whose CompareInfo matches cs-CZ gets the Czech symbol; any other gets the
            // euro code.
            HomeCurrencySymbol = Thread.CurrentThread.CurrentUICulture.CompareInfo.Equals(
                CultureInfo.GetCultureInfo("cs-CZ").CompareInfo) ? GetLocalizedString("CzechCurrencySymbol") : GetLocalizedString("EuCurrencyCode");

            // For an en-GB printing culture, the payment type name is replaced with the localized
            // name derived from its code. With no additional data or no culture, nothing changes.
            if (PdfAdditionalData?.PdfPrintingCultureInfo != null && PdfAdditionalData.PdfPrintingCultureInfo.CompareInfo.Equals(CultureInfo.GetCultureInfo("en-GB").CompareInfo))
            {
                PdfAdditionalData.PaymentTypeName = PdfAdditionalData.PaymentTypeCode.GetLocalizedPaymentTypeName();
            }
        }
    }
}
