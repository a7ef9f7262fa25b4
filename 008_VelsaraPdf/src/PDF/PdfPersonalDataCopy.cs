/*
 * Lays out a personal data copy PDF: a blue headline, a thick rule, a basic-data section in two
 * columns, a personal-data-processing section, and a footer with issuer, issue date and notice
 * text. InitDocument chains the Add* methods, each of which takes the current Y (growing downward)
 * and returns the Y below what it drew. The shared StringApperance, StringLayout and the
 * Arial/ArialBold font sizes are mutated by nearly every method, so each sets the size, font and
 * alignment it needs before measuring. AddLabelWithValuesInLeftColumn and AddFooter start a new
 * page with InitPage when the current one lacks room.
 */
using System;
using System.Collections.Generic;
using Velsara.Pdf.Constants;
using Velsara.Pdf.Model;
using Xfinium.Pdf.Graphics;
using Xfinium.Pdf.Graphics.Text;

namespace Velsara.Pdf.PDF
{
    public class PdfPersonalDataCopy : PdfSet
    {
        /// <summary>
        /// Day and month without leading zeros, dot-separated, four-digit year.
        /// </summary>
        private const string DateFormat = "d.M.yyyy";
        /// <summary>
        /// Fraction of page width used as the content margin; for a page 600 points wide this gives
        /// 42 points.
        /// </summary>
        private const float SideContentPadding = 0.07f;
        /// <summary>
        /// Fixed X positions in points: right-column labels start at 360, left-column values in the
        /// basic-data section at 111, and values in the processing section at 185.
        /// </summary>
        private const int BusinessPartnerRightSectionLabelsPaddingLeft = 360;
        private const int BusinessPartnerLeftSectionValuesPaddingLeft = 111;
        private const int PersonalDataProcessingSectionValuesPaddingLeft = 185;
        /// <summary>
        /// Only LineHeight − 1 (0.3) is used, as spacing above section rectangles.
        /// </summary>
        private const double LineHeight = 1.3;
        private const double HeadlineLineHeight = 1.5;
        private const int SmallFontSize = 8;
        private const int FontSize = 9;
        private const int LargeFontSize = 11;
        private const int HeadlineFontSize = 16;
        /// <summary>
        /// Controls whether the Slovak-only IcDph row is printed.
        /// </summary>
        private readonly LanguageTypeEnum language;
        private readonly PersonalDataCopyBase personalData;

        public PdfPersonalDataCopy(PersonalDataCopyBase personalData, Dictionary<string, object> context, LanguageTypeEnum languageTypeEnum)
            : base(context, languageTypeEnum)
        {
            this.personalData = personalData;
            language = languageTypeEnum;
            InitDocument();
        }

        /// <summary>
        /// Computed on each read from the current page width.
        /// </summary>
        private double AbsoluteSideContentPadding
        {
            get { return PdfPage.Width * SideContentPadding; }
        }

        private double LineHeightMargin
        {
            get { return LineHeight - 1; }
        }

        /// <summary>
        /// Order matters: each step starts where the previous one ended, and the footer receives
        /// the final Y to decide whether it still fits on the current page.
        /// </summary>
        private void InitDocument()
        {
            InitPage();
            double usedHeight = AbsoluteTopPadding;
            usedHeight = AddHeadline(usedHeight);
            usedHeight = AddFatLine(usedHeight, AbsoluteSidePadding);
            usedHeight = AddBusinessPartnerSection(usedHeight);
            usedHeight = AddPersonalDataProcessingSection(usedHeight);
            AddFooter(usedHeight);
        }

        /// <summary>
        /// Returns the Y below the line by adding the pen width, so following content does not
        /// overlap the stroke.
        /// </summary>
        protected double AddFatLine(double usedHeight, double sidePadding)
        {
            PdfPage.Graphics.DrawLine(
                PdfRendererConstants.FatBlackLine,
                sidePadding,
                usedHeight,
                PdfPage.Width - sidePadding,
                usedHeight
                );
            return usedHeight + PdfRendererConstants.FatBlackLine.Width;
        }

        private double AddHeadline(double usedHeight)
        {
            // Resizes the shared ArialBold object; every later user of ArialBold sets its own size
            // first, so this does not leak.
            ArialBold.Size = HeadlineFontSize;
            PdfSize headlineSize = PdfTextEngine.MeasureString(GetLocalizedString("PersonalDataCopy"), ArialBold);
            StringApperance.Font = ArialBold;
            // The blue brush stays on the shared appearance until AddSectionRectangleWithHeadline
            // sets it back to black.
            StringApperance.Brush = PdfRendererConstants.BlueBrush;
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            StringLayout.VerticalAlign = PdfStringVerticalAlign.Middle;
            StringLayout.X = AbsoluteSidePadding;
            StringLayout.Y = usedHeight;
            StringLayout.Width = headlineSize.Width;
            StringLayout.Height = headlineSize.Height;
            PdfPage.Graphics.DrawString(
                GetLocalizedString("PersonalDataCopy"),
                StringApperance,
                StringLayout
                );
            // Advances by 1.5 times the text height, leaving half a line of space under the
            // headline.
            return usedHeight + headlineSize.Height * HeadlineLineHeight;
        }

        /// <summary>
        /// The left and right columns advance independently: usedHeight tracks the left and
        /// rightColumnHeight the right, both starting from the Y below the section headline. Calls
        /// alternate between the columns, but each column's rows stay in order. Only the left
        /// column's Y is returned.
        /// </summary>
        private double AddBusinessPartnerSection(double usedHeight)
        {
            usedHeight = AddSectionRectangleWithHeadline(usedHeight, GetLocalizedString("BasicData"));

            double rightColumnHeight = AddLabelWithDataInRightColumn(
                usedHeight,
                GetLocalizedString("Phone"),
                personalData.Phone
                );

            usedHeight = AddLabelWithValuesInLeftColumnWithSmallPadding(
                usedHeight,
                GetLocalizedString("Company"),
                personalData.CompanyName
                );

            usedHeight = AddLabelWithValuesInLeftColumnWithSmallPadding(
                usedHeight,
                GetLocalizedString("Division"),
                personalData.Division
                );

            rightColumnHeight = AddLabelWithDataInRightColumn(
                rightColumnHeight,
                GetLocalizedString("MobilePhone"),
                personalData.MobilePhone
                );

            usedHeight = AddLabelWithValuesInLeftColumnWithSmallPadding(
                usedHeight,
                GetLocalizedString("Name"),
                personalData.Name
                );

            rightColumnHeight = AddLabelWithDataInRightColumn(
                rightColumnHeight,
                GetLocalizedString("Email"),
                personalData.Email
                );


            usedHeight = AddLabelWithValuesInLeftColumnWithSmallPadding(
                usedHeight,
                GetLocalizedString("Street"),
                personalData.Street
                );

            // Last right-column row, so its returned Y is not kept.
            AddLabelWithDataInRightColumn(
                rightColumnHeight,
                GetLocalizedString("Web"),
                personalData.Web
                );

            // With no ZIP only the city is printed; otherwise ZIP and city are joined with a
            // space.
            usedHeight = AddLabelWithValuesInLeftColumnWithSmallPadding(
                usedHeight,
                GetLocalizedString("ZipAndCity"),
                string.IsNullOrEmpty(personalData.ZIP) ? personalData.City : personalData.ZIP + " " + personalData.City
                );

            usedHeight = AddLabelWithValuesInLeftColumnWithSmallPadding(
                usedHeight,
                GetLocalizedString("Country"),
                personalData.Country
                );

            usedHeight = AddLabelWithValuesInLeftColumnWithSmallPadding(
                usedHeight,
                GetLocalizedString("IC"),
                personalData.IC
                );

            usedHeight = AddLabelWithValuesInLeftColumnWithSmallPadding(
                usedHeight,
                GetLocalizedString("DIC"),
                personalData.DIC
                );

            // The IcDph row appears only for Slovak output.
            if (language == LanguageTypeEnum.Slovak)
            {
                usedHeight = AddLabelWithValuesInLeftColumnWithSmallPadding(
                    usedHeight,
                    GetLocalizedString("IcDph"),
                    personalData.ICDPH
                    );
            }
            return usedHeight;
        }

        private double AddPersonalDataProcessingSection(double usedHeight)
        {
            // Extra 6-point gap between the two sections before the next section headline's own
            // spacing.
            int padding = 6;
            usedHeight += padding;
            usedHeight = AddSectionRectangleWithHeadline(usedHeight, GetLocalizedString("PersonalDataProcessing"));

            string dataManagerFormatted = GetDataManagerName(
                personalData.DataManagerCompanyName,
                personalData.DataManagerName,
                personalData.DataManagerIC
               );
            usedHeight = AddLabelWithValuesInLeftColumnWithLargerPadding(
                usedHeight,
                GetLocalizedString("DataManager"),
                dataManagerFormatted
                );

            // Unlike the other rows, this value is a fixed localized text rather than a field of
            // personalData.
            usedHeight = AddLabelWithValuesInLeftColumnWithLargerPadding(
                usedHeight,
                GetLocalizedString("InformationProcessors"),
                GetLocalizedString("VelsaraAndZoner")
                );

            usedHeight = AddLabelWithValuesInLeftColumnWithLargerPadding(
                usedHeight,
                GetLocalizedString("DataProtectionOfficer"),
                personalData.DataProtectionOfficer
                );

            usedHeight = AddLabelWithValuesInLeftColumnWithLargerPadding(
                usedHeight,
                GetLocalizedString("Note"),
                personalData.Note
                );

            return usedHeight;
        }

        protected void AddFooter(double usedHeight)
        {
            // The footer row sits 90 points above the page bottom. All footer items are measured
            // and positioned before anything is drawn, so the page-break check can run first.
            double top = PdfPage.Height - 90;
            ArialBold.Size = FontSize;
            PdfSize vystavilSize = PdfTextEngine.MeasureString(GetLocalizedString("VystavilPopisek"), ArialBold);
            PdfStringAppearanceOptions vystavilStringApperance = new PdfStringAppearanceOptions();
            PdfStringLayoutOptions vystavilStringLayout = new PdfStringLayoutOptions();
            vystavilStringApperance.Font = ArialBold;
            vystavilStringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            vystavilStringLayout.VerticalAlign = PdfStringVerticalAlign.Middle;
            vystavilStringLayout.X = AbsoluteSideContentPadding;
            vystavilStringLayout.Y = top;
            vystavilStringLayout.Width = vystavilSize.Width;
            vystavilStringLayout.Height = vystavilSize.Height;

            //Vystavil
            Arial.Size = FontSize;
            PdfSize vystavilValueSize = PdfTextEngine.MeasureString((Context["UserFullName"] as string), Arial);
            PdfStringAppearanceOptions vystavilValueStringApperance = new PdfStringAppearanceOptions();
            PdfStringLayoutOptions vystavilValueStringLayout = new PdfStringLayoutOptions();
            vystavilValueStringApperance.Font = Arial;
            vystavilValueStringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            vystavilValueStringLayout.VerticalAlign = PdfStringVerticalAlign.Middle;
            vystavilValueStringLayout.X = BusinessPartnerLeftSectionValuesPaddingLeft;
            vystavilValueStringLayout.Y = top;
            vystavilValueStringLayout.Width = vystavilValueSize.Width;
            vystavilValueStringLayout.Height = vystavilValueSize.Height;

            //Datum 1
            ArialBold.Size = FontSize;
            PdfSize datum1Size = PdfTextEngine.MeasureString(GetLocalizedString("IssuedWithColon"), ArialBold);
            PdfStringAppearanceOptions datum1StringApperance = new PdfStringAppearanceOptions();
            PdfStringLayoutOptions datum1StringLayout = new PdfStringLayoutOptions();
            datum1StringApperance.Font = ArialBold;
            datum1StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            datum1StringLayout.VerticalAlign = PdfStringVerticalAlign.Middle;
            // Fixed X positions: the issue-date label at 430 and its value at 510.
            datum1StringLayout.X = 430;
            datum1StringLayout.Y = top;
            datum1StringLayout.Width = datum1Size.Width;
            datum1StringLayout.Height = datum1Size.Height;

            //Datum 1 value
            Arial.Size = FontSize;
            PdfSize datum1ValueSize = PdfTextEngine.MeasureString(DateTime.Today.Date.ToString(DateFormat), Arial);
            PdfStringAppearanceOptions datum1ValueStringApperance = new PdfStringAppearanceOptions();
            PdfStringLayoutOptions datum1ValueStringLayout = new PdfStringLayoutOptions();
            datum1ValueStringApperance.Font = Arial;
            datum1ValueStringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            datum1ValueStringLayout.VerticalAlign = PdfStringVerticalAlign.Middle;
            datum1ValueStringLayout.X = 510;
            datum1ValueStringLayout.Y = top;
            datum1ValueStringLayout.Width = datum1ValueSize.Width;
            datum1ValueStringLayout.Height = datum1ValueSize.Height;

            //Notice
            double label2TopPadding = 10;
            Arial.Size = SmallFontSize;
            // Notice height after wrapping to the full content width between both side margins; a
            // null notice counts as empty.
            double datum2Height = PdfTextEngine.GetStringHeight(personalData.Notice ?? string.Empty, Arial, PdfPage.Width - AbsoluteSideContentPadding * 2);

            //Final position update
            top = top - datum1Size.Height - label2TopPadding - datum2Height;
            StringApperance.Font = Arial;
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            StringLayout.VerticalAlign = PdfStringVerticalAlign.Top;
            StringLayout.X = AbsoluteSideContentPadding;
            StringLayout.Y = top;
            StringLayout.Width =PdfPage.Width - AbsoluteSideContentPadding * 2;
            StringLayout.Height = datum2Height;
            // If the body content already extends below the notice top, everything in the footer
            // goes onto a fresh page at the same positions.
            if (usedHeight > top)
            {
                InitPage();
            }

            //draw footer labels + value
            PdfPage.Graphics.DrawString(
                GetLocalizedString("VystavilPopisek"),
                vystavilStringApperance,
                vystavilStringLayout
                );
            PdfPage.Graphics.DrawString(
                (Context["UserFullName"] as string),
                vystavilValueStringApperance,
                vystavilValueStringLayout
                );
            PdfPage.Graphics.DrawString(
                GetLocalizedString("IssuedWithColon"),
                datum1StringApperance,
                datum1StringLayout
                );
            PdfPage.Graphics.DrawString(
                DateTime.Today.Date.ToString(DateFormat),
                datum1ValueStringApperance,
                datum1ValueStringLayout
                );
            PdfPage.Graphics.DrawString(
                personalData.Notice ?? string.Empty,
                StringApperance,
                StringLayout
                );
        }

        /// <summary>
        /// Spacing above the box is twice 0.3 of the headline height plus 6, e.g. for a
        /// 12-point-high headline 7.2 + 6 = 13.2. The box is the headline height plus 5 tall and
        /// spans the page between the side paddings. The text sits 2 points below the box top, and
        /// the returned Y is 3 points under the text.
        /// </summary>
        private double AddSectionRectangleWithHeadline(double usedHeight, string headline)
        {
            int rectangleMarginTopBottom = 6;
            int spaceBetweenRectAndText = 3;
            int rectPaddingTop = 2;
            ArialBold.Size = LargeFontSize;

            PdfSize headlineSize = PdfTextEngine.MeasureString(headline, ArialBold);
            usedHeight += (headlineSize.Height * LineHeightMargin * 2) + rectangleMarginTopBottom;
            PdfPage.Graphics.DrawRectangle(PdfRendererConstants.LightBlackLine, AbsoluteSidePadding, usedHeight,
                PdfPage.Width - 2 * AbsoluteSidePadding, headlineSize.Height + 5);
            usedHeight += rectPaddingTop;
            StringApperance.Font = ArialBold;
            StringApperance.Brush = PdfRendererConstants.BlackBrush;
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            StringLayout.VerticalAlign = PdfStringVerticalAlign.Middle;
            StringLayout.X = AbsoluteSideContentPadding;
            StringLayout.Y = usedHeight;
            StringLayout.Width = headlineSize.Width;
            StringLayout.Height = headlineSize.Height;
            PdfPage.Graphics.DrawString(headline, StringApperance, StringLayout);
            return usedHeight + headlineSize.Height + spaceBetweenRectAndText;
        }

        /// <summary>
        /// Value width is 360 − 111 − 20 = 229 points, so left-column values wrap before reaching
        /// the right-column labels.
        /// </summary>
        private double AddLabelWithValuesInLeftColumnWithSmallPadding(double usedHeight, string label, string value)
        {
            int leftColumnValuesPaddingTopBuffer = 20;
            double maxWidth = BusinessPartnerRightSectionLabelsPaddingLeft -
                              BusinessPartnerLeftSectionValuesPaddingLeft -
                              leftColumnValuesPaddingTopBuffer;

            return AddLabelWithValuesInLeftColumn(
                usedHeight,
                label,
                value,
                BusinessPartnerLeftSectionValuesPaddingLeft,
                maxWidth
                );
        }

        private double AddLabelWithValuesInLeftColumnWithLargerPadding(double usedHeight, string label, string value)
        {
            // Values run from X 185 to the right content margin.
            double maxWidth = PdfPage.Width - AbsoluteSideContentPadding - PersonalDataProcessingSectionValuesPaddingLeft;
            return AddLabelWithValuesInLeftColumn(
                usedHeight,
                label,
                value,
                PersonalDataProcessingSectionValuesPaddingLeft,
                maxWidth
                );
        }

        /// <summary>
        /// Adds 9.2 points, then draws the label at the content margin and the value at
        /// valuePaddingLeft, wrapped to valueMaxWidth. If the space left below this Y, minus the
        /// value height, does not exceed AbsoluteTopPadding (reused as the bottom margin), a new
        /// page is started. There the label goes at the top and the value below it at the content
        /// margin, clipped to the page. The returned Y is one-line height times the wrapped line
        /// count.
        /// </summary>
        private double AddLabelWithValuesInLeftColumn(double usedHeight,
                                                      string label,
                                                      string value,
                                                      int valuePaddingLeft,
                                                      double valueMaxWidth)
        {
            double labelPaddingY = 9.2;
            usedHeight += labelPaddingY;

            ArialBold.Size = FontSize;
            PdfSize labelSize = PdfTextEngine.MeasureString(label, ArialBold);
            PdfStringAppearanceOptions labelStringApperance = new PdfStringAppearanceOptions();
            PdfStringLayoutOptions labelStringLayout = new PdfStringLayoutOptions();
            labelStringApperance.Font = ArialBold;
            labelStringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            labelStringLayout.VerticalAlign = PdfStringVerticalAlign.Top;
            labelStringLayout.X = AbsoluteSideContentPadding;
            labelStringLayout.Y = usedHeight;
            labelStringLayout.Width = labelSize.Width;
            labelStringLayout.Height = labelSize.Height;
            // Null becomes empty so measuring and wrapping always receive a string.
            if (value == null)
            {
                value = string.Empty;
            }

            Arial.Size = FontSize;
            PdfSize valueSize = PdfTextEngine.MeasureString(value, Arial);
            double valueHeight = PdfTextEngine.GetStringHeight(value, Arial, valueMaxWidth);
            PdfTextLineCollection textLinesCollection = PdfTextEngine.WrapString(value, Arial, valueMaxWidth);
            PdfStringAppearanceOptions valueStringApperance = new PdfStringAppearanceOptions();
            PdfStringLayoutOptions valueStringLayout = new PdfStringLayoutOptions();
            valueStringApperance.Font = Arial;
            valueStringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            valueStringLayout.VerticalAlign = PdfStringVerticalAlign.Top;
            valueStringLayout.X = valuePaddingLeft;
            valueStringLayout.Y = usedHeight;
            valueStringLayout.Width = valueMaxWidth;
            valueStringLayout.Height = valueHeight;
            double heightLeft = PdfPage.Height - usedHeight;
            double pageBottom = AbsoluteTopPadding;
            if (heightLeft - valueHeight > pageBottom)
            {
                PdfPage.Graphics.DrawString(
                    label,
                    labelStringApperance,
                    labelStringLayout
                    );
                PdfPage.Graphics.DrawString(
                    value,
                    valueStringApperance,
                    valueStringLayout
                    );
            }
            else
            {
                InitPage();
                
                usedHeight = AbsoluteTopPadding;
                labelStringLayout.Y = usedHeight;
                PdfPage.Graphics.DrawString(
                    label,
                    labelStringApperance,
                    labelStringLayout
                    );
                usedHeight += labelStringLayout.Height;
                valueStringLayout.X = AbsoluteSideContentPadding;
                valueStringLayout.Y = usedHeight;
                // Space a value can occupy on the fresh page between the top padding, the bottom
                // margin and the label; taller values are cut to it.
                double valueMaxHeight = PdfPage.Height - AbsoluteTopPadding - pageBottom - labelStringLayout.Height;
                if (valueHeight > valueMaxHeight)
                {
                    valueStringLayout.Height = valueMaxHeight;
                }
                PdfPage.Graphics.DrawString(
                    value,
                    valueStringApperance,
                    valueStringLayout
                    );
            }
            // An empty value wraps to zero lines but still reserves one line of height.
            int numLines = textLinesCollection.Count == 0 ? 1 : textLinesCollection.Count;

            return usedHeight + (valueSize.Height * numLines);
        }

        // vraci hodnotu za posledni vytisteny riadek
        private double AddLabelWithDataInRightColumn(double usedHeight, string label, string value)
        {
            // The label is drawn at X 360 and the value at 421 (360 + 61), using the shared
            // appearance and layout objects. The value is not wrapped to a column width.
            double labelPaddingY = 9.2;
            usedHeight += labelPaddingY;
            ArialBold.Size = FontSize;
            PdfSize labelSize = PdfTextEngine.MeasureString(label, ArialBold);
            StringApperance.Font = ArialBold;
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            StringLayout.VerticalAlign = PdfStringVerticalAlign.Top;
            StringLayout.X = BusinessPartnerRightSectionLabelsPaddingLeft;
            StringLayout.Y = usedHeight;
            StringLayout.Width = labelSize.Width;
            StringLayout.Height = labelSize.Height;
            PdfPage.Graphics.DrawString(label, StringApperance, StringLayout);
            if (value == null)
            {
                value = string.Empty;
            }
            int valuePaddingLeft = BusinessPartnerRightSectionLabelsPaddingLeft +
                                   61;

            Arial.Size = FontSize;
            PdfSize valueSize = PdfTextEngine.MeasureString(value, Arial);
            // The wrap width equals the value's own measured width, so the count normally comes
            // out as one line; an empty value measures 0 wide, so 1 is used instead of a zero
            // width.
            PdfTextLineCollection textLinesCollection = PdfTextEngine.WrapString(value, Arial, valueSize.Width == 0 ? 1 : valueSize.Width);


            StringApperance.Font = Arial;
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            StringLayout.VerticalAlign = PdfStringVerticalAlign.Top;
            StringLayout.X = valuePaddingLeft;
            StringLayout.Y = usedHeight;
            StringLayout.Width = valueSize.Width;
            StringLayout.Height = valueSize.Height;
            PdfPage.Graphics.DrawString(value, StringApperance, StringLayout);

            int numLines = textLinesCollection.Count == 0 ? 1 : textLinesCollection.Count;
            return usedHeight + (valueSize.Height * numLines);
        }

        /// <summary>
        /// Uses the company name, or the person's name when the company name is null or empty. When
        /// an IC is present it is appended as ", &lt;localized IC label&gt; &lt;ic&gt;", e.g.
        /// company "A" and IC "123" give "A, &lt;IC label&gt; 123".
        /// </summary>
        private string GetDataManagerName(string companyName, string name, string ic)
        {
            string dataManager = companyName;
            if (String.IsNullOrEmpty(dataManager))
            {
                dataManager = name;
            }
            if (!String.IsNullOrEmpty(ic))
            {
                dataManager = dataManager + ", " + GetLocalizedString("IC") + " " + ic;
            }
            return dataManager;
        }
    }
}
