/*
 * Lays out the header of a document page: supplier details at the top left, either payment symbols
 * or a creation date at the top right, a framed customer address box below them, and a framed bank
 * account box at the bottom left. Every section draws through the shared PdfSet fonts,
 * StringApperance and StringLayout, so each one sets the properties it needs and inherits whatever
 * it leaves unset. Positions are mostly fractions of page width or height multiplied out when
 * drawn. PrintComponent turns its running absolute y into a fraction before each call. The bank
 * box is placed from the customer box bottom, so the customer section must run first.
 */
namespace Velsara.Pdf.Components.CustomerAndSupplier
{
    using Velsara.Pdf.Constants;
    using Velsara.Pdf.Extensions;
    using Velsara.Pdf.Providers.CustomerAndSupplier;
    using Xfinium.Pdf.Graphics;

    /// <summary>
    /// Draws into the page and styling objects held by PdfSet and reads content from DataModel,
    /// both reached through the generic base together with AbsoluteStartPointY.
    /// </summary>
    public class CustomerAndSupplierComponent : PdfComponentBase<CustomerAndSupplierModel>
    {
        /// <summary>
        /// Bank box height as a fraction of page height, about 58.9 points on an 842-point page.
        /// AddBankAccount draws with it and GetBankAccountHeight converts it, so a box placed at y
        /// minus that height ends exactly at y. The float literal widens to a double slightly above
        /// 0.07, but both uses share it.
        /// </summary>
        private const double RelativeBankAccountBoxHeight = 0.07f;

        /// <summary>
        /// Runs the sections top to bottom and returns an absolute Y coordinate, the bottom edge of
        /// the customer and bank boxes, rather than a height.
        /// </summary>
        public override double PrintComponent()
        {
            // top left side
            var y = this.AbsoluteStartPointY;
            // Takes the absolute start rather than a fraction, and its result is not used: the
            // address lines below the title sit at fixed page fractions, so y does not advance
            // past the supplier block.
            this.AddSupplierSection(this.AbsoluteStartPointY);

            // top right side
            y += this.AddDocumentNumbersSection(y / PdfSet.PdfPage.Height);
            y += this.AddDateOfCreatedReportSection(y / PdfSet.PdfPage.Height);

            // under top side
            y = this.AddCustomerSection(y / PdfSet.PdfPage.Height);

            // bottom left
            var totalHeight = this.AddBankAccount((y - this.GetBankAccountHeight())/ PdfSet.PdfPage.Height);

            // AddBankAccount returns its own box bottom, which equals y again.
            return totalHeight;
        }

        /// <summary>
        /// Add supplier with session
        /// </summary>
        /// <param name="absouletPointY">absolute point in pdf</param>
        /// <returns>height</returns>
        protected double AddSupplierSection(double absouletPointY)
        {
            // The title is drawn at the given absolute Y, but the address and contact lines start
            // at fixed fractions of page height, so only the title and logo move with the
            // argument. Returns the absolute bottom of the web line.
            PdfImage image;

            // The success result is ignored; the image is only drawn when Logo is non-null.
            BasicPdfRenderer.TryGetImage(this.DataModel.SupplierModel.Logo, out image);
            var startYpoint = absouletPointY;

            // title
            PdfSet.Arial.Size = 8;
            var supplierStr = PdfSet.GetLocalizedString("DodavatelPopisek");
            var measurementStt = PdfSet.BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(supplierStr, PdfSet.Arial);
            PdfSet.StringApperance.Brush = PdfRendererConstants.BlueBrush;
            PdfSet.StringApperance.Font = PdfSet.Arial;
            PdfSet.StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            PdfSet.StringLayout.VerticalAlign = PdfStringVerticalAlign.Top;
            // The title box is sized to the measured text so it does not wrap. Its x of 7% of page
            // width is the same left edge the address block uses when there is no logo.
            PdfSet.StringLayout.Height = measurementStt.Height;
            PdfSet.StringLayout.Width = measurementStt.Width;
            PdfSet.StringLayout.X = PdfSet.PdfPage.Width * 0.07f;
            PdfSet.StringLayout.Y = startYpoint;
            PdfSet.PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(supplierStr, PdfSet.StringApperance, PdfSet.StringLayout);

            // logo
            if (this.DataModel.SupplierModel.Logo != null)
            {
                // Scales the logo so its longer side is 18% of page width, keeping its aspect
                // ratio. Example: a page 595 wide and a 300 x 150 image give 107.1 / 300 = 0.357,
                // drawn at 107.1 x 53.55.
                var logoScale = 0.18f * PdfSet.PdfPage.Width / System.Math.Max(image.Width, image.Height);
                // The vertical offset uses the size the shared bold font has at this moment, since
                // it is only set to 10 below; the extra 4 points separate the logo from the title.
                PdfSet.PdfPage.Graphics.DrawImage(image, PdfSet.PdfPage.Width * 0.07f, startYpoint + PdfSet.ArialBold.Size + 4, image.Width * logoScale, image.Height * logoScale);
            }

            PdfSet.ArialBold.Size = 10;
            PdfSet.StringApperance.Brush = PdfRendererConstants.BlackBrush;
            PdfSet.StringApperance.Font = PdfSet.ArialBold;
            PdfSet.StringLayout.VerticalAlign = PdfStringVerticalAlign.Top;
            PdfSet.StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            // With a logo the address block starts at 4% of page height; without one the branch
            // below moves it to 4.8%.
            PdfSet.StringLayout.Y = PdfSet.PdfPage.Height * 0.04f;

            double fullAdressWithCompanyWidth;

            // Street and number form one line. A blank street yields an empty string, and that
            // line is skipped below.
            var x = string.IsNullOrWhiteSpace(this.DataModel.SupplierModel.Street) ? string.Empty : this.DataModel.SupplierModel.Street + " " + this.DataModel.SupplierModel.StreetNumber;
            if (this.DataModel.SupplierModel.Logo == null)
            {
                // if does not have image
                PdfSet.StringLayout.X = PdfSet.PdfPage.Width * 0.07f;
                // Without a logo the block spans from 7% to 52% of page width, where the customer
                // box starts. On a page 595 wide that is 41.65 to 309.4, a width of 267.75.
                fullAdressWithCompanyWidth = 0.52f * PdfSet.PdfPage.Width - PdfSet.StringLayout.X;
                PdfSet.StringLayout.Y = PdfSet.PdfPage.Height * 0.048f;
            }
            else
            {
                // if has image
                PdfSet.StringLayout.X = PdfSet.PdfPage.Width * 0.28f;
                // With a logo the text starts to its right at 28% and gets a fixed 145-point
                // width, so only this branch shortens the street line to fit; the call also
                // overwrites measurementStt.
                fullAdressWithCompanyWidth = 145;
                x = PdfSet.BasicPdfRenderer.ShortenText(x, fullAdressWithCompanyWidth, PdfSet.ArialBold, out measurementStt);
            }

            // The block is one row taller for the language whose enum value is 0. At bold size 10
            // that gives 80 or 70 points, and the IC line below is placed relative to this height.
            var linesCount = PdfSet.Language == 0 ? 8 : 7;
            PdfSet.StringLayout.Width = fullAdressWithCompanyWidth;
            PdfSet.StringLayout.Height = linesCount * PdfSet.ArialBold.Size; // title + street + zip + city+ country
            var text = new System.Text.StringBuilder();
            var shortCompanyName = this.DataModel.SupplierModel.CompanyName;
            // The company name is shortened to the block width in both layouts, while the street
            // is only shortened when there is a logo.
            shortCompanyName = PdfSet.BasicPdfRenderer.ShortenText(shortCompanyName, fullAdressWithCompanyWidth, PdfSet.ArialBold, out measurementStt);
            if (!string.IsNullOrWhiteSpace(this.DataModel.SupplierModel.CompanyName))
            {
                text.AppendLine(shortCompanyName);
            }

            if (!string.IsNullOrWhiteSpace(this.DataModel.SupplierModel.Street))
            {
                text.AppendLine(x);
            }

            var zipCity = string.Empty;
            if (!string.IsNullOrWhiteSpace(this.DataModel.SupplierModel.ZIP))
            {
                zipCity = this.DataModel.SupplierModel.ZIP + " ";
            }

            if (!string.IsNullOrWhiteSpace(this.DataModel.SupplierModel.City))
            {
                zipCity += this.DataModel.SupplierModel.City;
            }

            // The ZIP and city line is appended even when empty, so a blank row keeps the country
            // on its usual row.
            text.AppendLine(zipCity);

            var country = Resources.PdfStrings.HomeCountry;

            // == compares CultureInfo references, so this holds when PdfCultureInfo is the cached
            // instance that GetCultureInfo returns for en-GB. Any other instance keeps the
            // home-country name.
            if (this.PdfSet.PdfCultureInfo == System.Globalization.CultureInfo.GetCultureInfo("en-GB"))
            {
                country = Resources.PdfStrings.HomeCountryInEnglish;
            }

            text.AppendLine(country);

            PdfSet.PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(text.ToString(), PdfSet.StringApperance, PdfSet.StringLayout);

            PdfSet.Arial.Size = 9;
            PdfSet.StringApperance.Font = PdfSet.Arial;
            PdfSet.StringApperance.Brush = PdfRendererConstants.BlueBrush;
            if (this.DataModel.SupplierModel.Logo == null)
            {
                // Moves to ten points above the bottom of the reserved address height, or five
                // more without a logo, so the IC line starts inside the block's spare last row.
                // Example: 40.42 + 70 - 10 - 5 = 95.42.
                PdfSet.StringLayout.Y += PdfSet.StringLayout.Height - (PdfSet.Arial.Size + 1) - 5;
            }
            else
            {
                PdfSet.StringLayout.Y += PdfSet.StringLayout.Height - (PdfSet.Arial.Size + 1);
            }

            PdfSet.StringLayout.Height = PdfSet.Arial.Size;

            // The draw call receives the whole formatted string, not the IC value alone, so the
            // label can appear even when IC is empty.
            var ico = string.Format(PdfSet.GetLocalizedString("DodavatelModrePopisek1"), this.DataModel.SupplierModel.IC);
            PdfSet.PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(ico, PdfSet.StringApperance, PdfSet.StringLayout);
            // DIC gets a row only when present; when it is missing, every row after it moves up by
            // one.
            if (!string.IsNullOrEmpty(this.DataModel.SupplierModel.DIC))
            {
                PdfSet.StringLayout.Y += PdfSet.StringLayout.Height + 1;
                var dic = string.Format(PdfSet.GetLocalizedString("DodavatelModrePopisek2"), this.DataModel.SupplierModel.DIC);
                PdfSet.PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(dic, PdfSet.StringApperance, PdfSet.StringLayout);
            }

            // Slovak output adds an IC DPH row, which pushes the contact lines one row lower.
            if (PdfSet.Language == LanguageTypeEnum.Slovak)
            {
                PdfSet.StringLayout.Y += PdfSet.StringLayout.Height + 1;
                var icdph = string.Format(PdfSet.GetLocalizedString("DodavatelModrePopisek3"), this.DataModel.SupplierModel.ICDPH);
                PdfSet.PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(icdph, PdfSet.StringApperance, PdfSet.StringLayout);
            }

            PdfSet.StringApperance.Brush = PdfRendererConstants.BlackBrush;
            PdfSet.StringLayout.Height = PdfSet.Arial.Size;
            // Each row advances by the font size plus one, which is 10 points at size 9.
            PdfSet.StringLayout.Y += PdfSet.StringLayout.Height + 1;
            var tel = string.Format(PdfSet.GetLocalizedString("DodavatelTelefonPopisek"), this.DataModel.SupplierModel.Phone);
            PdfSet.PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(tel, PdfSet.StringApperance, PdfSet.StringLayout);
            PdfSet.StringLayout.Y += PdfSet.StringLayout.Height + 1;
            var mobilni = string.Format(PdfSet.GetLocalizedString("DodavatelMobilPopisek"), this.DataModel.SupplierModel.MobilePhone);
            PdfSet.PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(mobilni, PdfSet.StringApperance, PdfSet.StringLayout);

            PdfSet.StringLayout.Y += PdfSet.StringLayout.Height + 1;

            var email = string.Format(PdfSet.GetLocalizedString("DodavatelEmailPopisek"), this.DataModel.SupplierModel.Email);
            var emailSize = PdfSet.BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(email, PdfSet.Arial);
            // The step to the web line is one row by default.
            var emailIsBigger = (float)PdfSet.StringLayout.Height + 1;
            // The width compared here is still the address block width. An email at least that
            // wide gets a two-row box of 19 points so it wraps, and the web line then moves down
            // 19 points instead of 10.
            if (emailSize.Width >= PdfSet.StringLayout.Width)
            {
                PdfSet.StringLayout.Height += PdfSet.StringLayout.Height + 1;
                emailIsBigger = (float)PdfSet.StringLayout.Height;
            }

            PdfSet.PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(email, PdfSet.StringApperance, PdfSet.StringLayout);
            // Restores a single-row height for the web line and for the returned bottom.
            PdfSet.StringLayout.Height = PdfSet.Arial.Size;

            PdfSet.StringLayout.Y += emailIsBigger;
            PdfSet.PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(this.DataModel.SupplierModel.Web, PdfSet.StringApperance, PdfSet.StringLayout);

            // Absolute Y of the web line's bottom edge; PrintComponent does not use it.
            return PdfSet.StringLayout.Y + PdfSet.StringLayout.Height;
        }

        /// <summary>
        /// Add customer with section
        /// </summary>
        /// <param name="relativePointY">differenz off the point</param>
        /// <returns>height</returns>
        protected double AddCustomerSection(double relativePointY)
        {
            // relativePointY is a fraction of page height and marks the top of the customer box.
            // The return value is the absolute box bottom, a fixed 0.196 of page height below that
            // top whatever the content.
            var firstColPoint = 0.54f;
            var startYpoint = relativePointY;

            var adresboxMoreSpaceHeight = 0.05f;

            PdfSet.Arial.Size = 8;
            var titlePoint = firstColPoint;
            // The title sits 1% of page height below the box top.
            var titleAbsolutePointY = startYpoint + 0.01f - 0;
            var customerStr = PdfSet.GetLocalizedString("OdberatelPopisek");
            var customerStringSize = PdfSet.BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(customerStr, PdfSet.Arial);
            PdfSet.StringApperance.Brush = PdfRendererConstants.BlueBrush;
            PdfSet.StringApperance.Font = PdfSet.Arial;

            // Only the width is set here; height and vertical alignment stay as the previous
            // section left them on the shared layout.
            PdfSet.StringLayout.Width = customerStringSize.Width;
            PdfSet.StringLayout.X = titlePoint * PdfSet.PdfPage.Width;
            PdfSet.StringLayout.Y = titleAbsolutePointY * PdfSet.PdfPage.Height;
            PdfSet.PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(customerStr, PdfSet.StringApperance, PdfSet.StringLayout);

            var recRelativeY = startYpoint - 0;
            // 0.146 + 0.05 = 0.196 of page height, about 165 points on an 842-point page.
            var recRelativeHeight = 0.146f + adresboxMoreSpaceHeight;

            PdfPen pdfPen = new PdfPen(PdfRendererConstants.BlackColor, 2);
            // The box spans 52% to 95% of page width and shares its left edge with the vertical
            // divider of the top-right section.
            PdfSet.PdfPage.Graphics.DrawRectangle(pdfPen, 0.52f * PdfSet.PdfPage.Width, recRelativeY * PdfSet.PdfPage.Height, 0.43f * PdfSet.PdfPage.Width, recRelativeHeight * PdfSet.PdfPage.Height);

            // The IC and DIC labels start at 61% of width on the title's row, to the right of the
            // title.
            var prefirsPoint = firstColPoint + 0.07f;
            var casPointY = (startYpoint + 0.01f) - 0f;
            PdfSet.Arial.Size = 9;
            PdfSet.StringApperance.Font = PdfSet.Arial;
            PdfSet.StringApperance.Brush = PdfRendererConstants.BlackBrush;
            PdfSet.StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            PdfSet.StringLayout.X = prefirsPoint * PdfSet.PdfPage.Width;
            PdfSet.StringLayout.Y = casPointY * PdfSet.PdfPage.Height;
            PdfSet.StringLayout.Width = 0.14f * PdfSet.PdfPage.Width;
            PdfSet.StringLayout.Height = PdfSet.Arial.Size;

            // Ico/Dic lables
            var icoStr = PdfSet.GetLocalizedString("OdberatelIcPopisek");
            PdfSet.PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(icoStr, PdfSet.StringApperance, PdfSet.StringLayout);
            // Rows are 12 points apart: font size 9 plus 3.
            PdfSet.StringLayout.Y += PdfSet.StringLayout.Height + 3;

            var dicStr = PdfSet.GetLocalizedString("OdberatelDicPopisek");
            PdfSet.PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(dicStr, PdfSet.StringApperance, PdfSet.StringLayout);

            if (PdfSet.Language == LanguageTypeEnum.Slovak)
            {
                PdfSet.StringLayout.Y += PdfSet.StringLayout.Height + 3;
                var icDphStr = PdfSet.GetLocalizedString("OdberatelIcDphPopisek");
                PdfSet.PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(icDphStr, PdfSet.StringApperance, PdfSet.StringLayout);
            }

            // ico/dic values

            PdfSet.StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Right;

            // Values go into a right-aligned column from 75% to 93% of width. They restart at the
            // first label row so each value lines up with its label.
            PdfSet.StringLayout.X += PdfSet.StringLayout.Width;
            PdfSet.StringLayout.Y = casPointY * PdfSet.PdfPage.Height;
            PdfSet.StringLayout.Width = 0.18f * PdfSet.PdfPage.Width;

            // The ?. operators make a missing CustomerModel give null values here instead of
            // throwing.
            PdfSet.PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(this.DataModel.CustomerModel?.IC, PdfSet.StringApperance, PdfSet.StringLayout);
            PdfSet.StringLayout.Y += PdfSet.StringLayout.Height + 3;

            PdfSet.PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(this.DataModel.CustomerModel?.DIC, PdfSet.StringApperance, PdfSet.StringLayout);

            if (PdfSet.Language == LanguageTypeEnum.Slovak)
            {
                PdfSet.StringLayout.Y += PdfSet.StringLayout.Height + 3;
                PdfSet.PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(this.DataModel.CustomerModel?.ICDPH, PdfSet.StringApperance, PdfSet.StringLayout);
            }

            // name

            var namePoniX = firstColPoint + 0.03f;
            // The address starts 5% of page height below the box top, or 6% for Slovak so it
            // clears the third, IC DPH row.
            var namePointY = (startYpoint + 0.05f) - 0d;

            if (PdfSet.Language == LanguageTypeEnum.Slovak)
            {
                namePointY = (startYpoint + 0.06f) - 0;
            }

            PdfSet.ArialBold.Size = 10;
            PdfSet.StringApperance.Font = PdfSet.ArialBold;
            PdfSet.StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            PdfSet.StringLayout.X = namePoniX * PdfSet.PdfPage.Width;
            PdfSet.StringLayout.Y = namePointY * PdfSet.PdfPage.Height;

            PdfSet.StringLayout.Width = 0.35f * PdfSet.PdfPage.Width;
            // Six rows of bold size 10 are reserved for the address, 60 points; the phone lines
            // are placed after this fixed height.
            PdfSet.StringLayout.Height = 6 * PdfSet.ArialBold.Size;

            var companyName = this.DataModel.CustomerModel?.CompanyName;
            var division = this.DataModel.CustomerModel?.Division;
            var cusName = this.DataModel.CustomerModel?.Name;
            var cusStreet = this.DataModel.CustomerModel?.Street;
            var cusZip = this.DataModel.CustomerModel?.ZIP;
            var cusCity = this.DataModel.CustomerModel?.City;
            var cusCountry = this.DataModel.CustomerModel?.Country;

            // Delivery values replace the main ones only where the delivery field is non-empty. An
            // empty delivery field keeps the main value.
            if (this.DataModel.CustomerModel != null && !this.DataModel.CustomerModel.ShowOnlyCustomerMainAddress && this.DataModel.CustomerModel.IsSetableDeliveryAddress)
            {
                // The override runs only when the model exists, ShowOnlyCustomerMainAddress is
                // false and IsSetableDeliveryAddress is true.
                if (!string.IsNullOrEmpty(this.DataModel.CustomerModel.DeliveryCompanyName))
                {
                    companyName = this.DataModel.CustomerModel.DeliveryCompanyName;
                }

                if (!string.IsNullOrEmpty(this.DataModel.CustomerModel.DeliveryDivision))
                {
                    division = this.DataModel.CustomerModel.DeliveryDivision;
                }

                if (!string.IsNullOrEmpty(this.DataModel.CustomerModel.DeliveryName))
                {
                    cusName = this.DataModel.CustomerModel.DeliveryName;
                }

                if (!string.IsNullOrEmpty(this.DataModel.CustomerModel.DeliveryStreet))
                {
                    cusStreet = this.DataModel.CustomerModel.DeliveryStreet;
                }

                if (!string.IsNullOrEmpty(this.DataModel.CustomerModel.DeliveryZIP))
                {
                    cusZip = this.DataModel.CustomerModel.DeliveryZIP;
                }

                if (!string.IsNullOrEmpty(this.DataModel.CustomerModel.DeliveryCity))
                {
                    cusCity = this.DataModel.CustomerModel.DeliveryCity;
                }

                if (!string.IsNullOrEmpty(this.DataModel.CustomerModel.DeliveryCountry))
                {
                    cusCountry = this.DataModel.CustomerModel.DeliveryCountry;
                }
            }

            // GetAddress receives the merged values, and the result is drawn into the six-row box
            // set above.
            var address = PdfSet.BasicPdfRenderer.GetAddress(companyName, division, cusName, cusStreet, cusZip, cusCity, cusCountry);
            PdfSet.PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(address, PdfSet.StringApperance, PdfSet.StringLayout);

            // The phone block appears when either number is non-blank, and both numbers share one
            // "Tel.:" label.
            if (!string.IsNullOrWhiteSpace(this.DataModel.CustomerModel?.Phone) || !string.IsNullOrWhiteSpace(this.DataModel.CustomerModel?.MobilePhone))
            {
                // 62 points below the address start: the six reserved rows plus 2.
                PdfSet.StringLayout.Y = PdfSet.StringLayout.Y + 6 * PdfSet.ArialBold.Size + 2;
                PdfSet.StringApperance.Font = PdfSet.Arial;
                // Two rows tall, so two numbers fit in the block.
                PdfSet.StringLayout.Height = 2 * PdfSet.Arial.Size;
                PdfSet.PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace("Tel.:", PdfSet.StringApperance, PdfSet.StringLayout);
                // The numbers are indented 25 points past the label and begin on its row. The
                // mobile number moves down one row (10 points) only when a phone number was drawn
                // above it.
                PdfSet.StringLayout.X = PdfSet.StringLayout.X + 25;
                if (!string.IsNullOrWhiteSpace(this.DataModel.CustomerModel?.Phone))
                {
                    PdfSet.PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(this.DataModel.CustomerModel?.Phone, PdfSet.StringApperance, PdfSet.StringLayout);
                    PdfSet.StringLayout.Y = PdfSet.StringLayout.Y + 1 * PdfSet.ArialBold.Size;
                }

                if (!string.IsNullOrWhiteSpace(this.DataModel.CustomerModel?.MobilePhone))
                {
                    PdfSet.PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(this.DataModel.CustomerModel?.MobilePhone, PdfSet.StringApperance, PdfSet.StringLayout);
                }
            }

            // Absolute box bottom, independent of what was drawn inside the box.
            return (recRelativeY + recRelativeHeight) * PdfSet.PdfPage.Height;
        }

        /// <summary>
        /// Add bank account to section
        /// </summary>
        /// <param name="relativePositionY">differenz off the point</param>
        /// <returns>height</returns>
        protected double AddBankAccount(double relativePositionY)
        {
            // relativePositionY is the box top as a fraction of page height. The box spans 5% to
            // 52% of width. Four label rows 13 points apart start 0.5% of page height below its
            // top, and the bank code label shares the account-number row at 35% of width.
            double startYpoint = relativePositionY;
            var bankBox = startYpoint;
            PdfPen pdfPen = new PdfPen(new PdfRgbColor(0, 0, 0), 2);
            var recRelativeY = bankBox;

            // Bank Account  rectangle
            var recRelativeHeight = RelativeBankAccountBoxHeight;
            PdfSet.PdfPage.Graphics.DrawRectangle(pdfPen, 0.05f * PdfSet.PdfPage.Width, recRelativeY * PdfSet.PdfPage.Height, (0.52f - 0.05f) * PdfSet.PdfPage.Width, recRelativeHeight * PdfSet.PdfPage.Height);

            var aboveY = startYpoint + 0.005f;

            // small size labels
            PdfSet.Arial.Size = 8;
            PdfSet.StringApperance.Font = PdfSet.Arial;

            // Graphics attributes
            PdfSet.StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            PdfSet.StringLayout.VerticalAlign = PdfStringVerticalAlign.Top;

            PdfSet.StringLayout.X = 0.07f * PdfSet.PdfPage.Width;
            PdfSet.StringLayout.Y = aboveY * PdfSet.PdfPage.Height;
            // Each label box gets exactly its measured width. The brush is not set in this method
            // and stays as the customer section left it, black.
            PdfSet.StringLayout.Width = PdfSet.BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(PdfSet.GetLocalizedString("BankaPopisek"), PdfSet.Arial).Width;
            // Ten-point rows at 13-point steps leave 3 points between labels. Four rows end 49
            // points below the first, inside the 58.9-point box on an 842-point page.
            PdfSet.StringLayout.Height = 10;

            // banka,swift,iban, cislo uctu

            // banka
            PdfSet.PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(PdfSet.GetLocalizedString("BankaPopisek"), PdfSet.StringApperance, PdfSet.StringLayout);
            PdfSet.StringLayout.Width = PdfSet.BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(PdfSet.GetLocalizedString("SwiftPopisek"), PdfSet.Arial).Width;
            //// swift
            PdfSet.StringLayout.Y += 13;
            PdfSet.PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(PdfSet.GetLocalizedString("SwiftPopisek"), PdfSet.StringApperance, PdfSet.StringLayout);
            PdfSet.StringLayout.Width = PdfSet.BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(PdfSet.GetLocalizedString("IbanPopisek"), PdfSet.Arial).Width;
            // iban
            PdfSet.StringLayout.Y += 13;
            PdfSet.PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(PdfSet.GetLocalizedString("IbanPopisek"), PdfSet.StringApperance, PdfSet.StringLayout);
            // c.uctu
            PdfSet.StringLayout.Width = PdfSet.BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(PdfSet.GetLocalizedString("CisloUctuPopisek"), PdfSet.Arial).Width;
            PdfSet.StringLayout.Y += 13;
            PdfSet.PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(PdfSet.GetLocalizedString("CisloUctuPopisek"), PdfSet.StringApperance, PdfSet.StringLayout);
            // kod banky
            PdfSet.StringLayout.Width = PdfSet.BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(PdfSet.GetLocalizedString("KodBankyPopisek"), PdfSet.Arial).Width;
            PdfSet.StringLayout.X = 0.35f * PdfSet.PdfPage.Width;
            PdfSet.PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(PdfSet.GetLocalizedString("KodBankyPopisek"), PdfSet.StringApperance, PdfSet.StringLayout);

            // normal size texts

            // banka
            PdfSet.Arial.Size = 10;
            PdfSet.StringApperance.Font = PdfSet.Arial;
            PdfSet.StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            // Values start at 15.5% of width with a width of 0.52 - 0.05 - 0.155 = 0.315 of the
            // page, ending at 47%.
            PdfSet.StringLayout.X = 0.155f * PdfSet.PdfPage.Width;
            // Values restart at the first label row at size 10, against the labels' 8, with the
            // same 13-point steps so each value stays on its label's row.
            PdfSet.StringLayout.Y = aboveY * PdfSet.PdfPage.Height;
            PdfSet.StringLayout.Width = (0.52f - 0.05f - 0.155f) * PdfSet.PdfPage.Width;
            PdfSet.StringLayout.Height = PdfSet.Arial.Size;

            PdfSet.PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(this.DataModel.BankAccountModel?.BankName, PdfSet.StringApperance, PdfSet.StringLayout);

            // swift
            PdfSet.StringLayout.Y += 13;
            PdfSet.PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(this.DataModel.BankAccountModel?.SWIFT, PdfSet.StringApperance, PdfSet.StringLayout);

            // iban
            PdfSet.StringLayout.Y += 13;
            PdfSet.PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(this.DataModel.BankAccountModel?.IBAN, PdfSet.StringApperance, PdfSet.StringLayout);

            var mySwiftAndNo = (this.DataModel.BankAccountModel?.AccountNo);

            // cislo uctu
            PdfSet.StringLayout.Y += 13;
            PdfSet.PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(mySwiftAndNo, PdfSet.StringApperance, PdfSet.StringLayout);
            // The bank code goes on the account-number row at 42% of width, to the right of its
            // label at 35%.
            PdfSet.StringLayout.X = 0.42f * PdfSet.PdfPage.Width;

            // kod banky
            var nsize = PdfSet.BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(this.DataModel.BankAccountModel?.BankCode, PdfSet.Arial);
            PdfSet.PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(this.DataModel.BankAccountModel?.BankCode, PdfSet.StringApperance, PdfSet.StringLayout);

            // Absolute box bottom, (top + 0.07) x page height, independent of the text drawn.
            var heightOfBankData = (recRelativeY + recRelativeHeight) * PdfSet.PdfPage.Height;

            return heightOfBankData;
        }

        /// <summary>
        /// Absolute bank box height in points. PrintComponent uses it to place the box before
        /// AddBankAccount draws it.
        /// </summary>
        private double GetBankAccountHeight()
        {
            return RelativeBankAccountBoxHeight * PdfSet.PdfPage.Height;
        }

        /// <summary>
        /// print symbols
        /// </summary>
        /// <param name="relativeStartY">differenz off the point</param>
        /// <returns>height</returns>
        protected double AddDocumentNumbersSection(double relativeStartY)
        {
            // Draws the variable and constant symbols on one row when ShowDocumentNumbersSection
            // is set. Otherwise it returns 0, and AddDateOfCreatedReportSection draws instead.
            if (!this.DataModel.ShowDocumentNumbersSection)
            {
                return 0;
            }

            var startYpoint = relativeStartY;
            PdfSet.Arial.Size = 9;
            PdfSet.StringApperance.Font = PdfSet.Arial;
            PdfSet.StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            PdfSet.StringLayout.X = 0.54f * PdfSet.PdfPage.Width;
            // relativeStartY times page height gives back the absolute y that PrintComponent held.
            PdfSet.StringLayout.Y = startYpoint * PdfSet.PdfPage.Height;
            PdfSet.StringLayout.Width = 0.39f * PdfSet.PdfPage.Width;
            PdfSet.StringLayout.Height = PdfSet.Arial.Size;
            PdfSet.PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(string.Format(PdfSet.GetLocalizedString("VarSymbolPopisek"), this.DataModel.SymVar), PdfSet.StringApperance, PdfSet.StringLayout);

            // konst popisek
            PdfSet.StringLayout.X = 0.79f * PdfSet.PdfPage.Width;
            PdfSet.StringLayout.Width = 0.14f * PdfSet.PdfPage.Width;
            PdfSet.PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(string.Format(PdfSet.GetLocalizedString("KonstSymbolPopisek"), this.DataModel.SymConst), PdfSet.StringApperance, PdfSet.StringLayout);

            // vertical line height +3 title
            PdfSet.PdfPage.Graphics.DrawLine(PdfRendererConstants.LightBlackLine, PdfSet.PdfPage.Width * (0.52f), PdfSet.PdfPage.Height * 0.033f, PdfSet.PdfPage.Width * (0.52f), startYpoint * PdfSet.PdfPage.Height + PdfSet.StringLayout.Y + 1.3);
            // The returned value, the row's absolute Y plus 1.3, is added to PrintComponent's y.
            return PdfSet.StringLayout.Y + 1.3;
        }

        /// <summary>
        /// print human readable date
        /// </summary>
        /// <param name="relativeStartY">differenz off the point</param>
        /// <returns>height</returns>
        protected double AddDateOfCreatedReportSection(double relativeStartY)
        {
            // Runs only when the numbers section is hidden, so the two sections never both draw.
            if (this.DataModel.ShowDocumentNumbersSection)
            {
                return 0;
            }

            var startYpoint = relativeStartY;
            PdfSet.Arial.Size = 9;
            PdfSet.StringApperance.Font = PdfSet.Arial;
            PdfSet.StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            PdfSet.StringLayout.X = 0.54f * PdfSet.PdfPage.Width;
            PdfSet.StringLayout.Y = startYpoint * PdfSet.PdfPage.Height;
            PdfSet.StringLayout.Width = 0.39f * PdfSet.PdfPage.Width;
            PdfSet.StringLayout.Height = PdfSet.Arial.Size;
            // Prints today's local date as day.month.year inside the localized title, so the
            // output depends on the day it is generated.
            PdfSet.PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(string.Format(PdfSet.GetLocalizedString("DemadnForPaymentCreatedDateTitle"), System.DateTime.Now.ToString("dd.MM.yyyy")), PdfSet.StringApperance, PdfSet.StringLayout);
            // Same divider as the numbers section, ending at twice the row's Y plus 1.3.
            PdfSet.PdfPage.Graphics.DrawLine(PdfRendererConstants.LightBlackLine, 0.52f * PdfSet.PdfPage.Width, PdfSet.PdfPage.Height * 0.033f, 0.52f * PdfSet.PdfPage.Width, startYpoint * PdfSet.PdfPage.Height + PdfSet.StringLayout.Y + 1.3);
            // Same return as the numbers section, so PrintComponent advances y the same way in
            // both cases.
            return PdfSet.StringLayout.Y + 1.3;
        }
    }
}
