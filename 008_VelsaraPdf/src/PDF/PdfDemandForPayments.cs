/*
 * Renders, for each customer in ReportData.DemandForPaymentsByCustomerList, a supplier and
 * customer block and an information text. For each of that customer's currencies it then draws a
 * six-column table of payment items, grouped by date and then by order, ending with a currency
 * total. Register information and a stamp close each customer's section at the bottom of the page.
 * Y positions travel as absolute page coordinates and are divided by the page height before being
 * passed to helpers that take a relative position. Every helper draws through the inherited
 * StringLayout and StringApperance objects, so each one sets alignment, column, font and height
 * itself before drawing. pageCount restarts at 1 for each customer after the first and is
 * incremented by AddPage(), and AddPagination prints it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velsara.Common.Models;
using Velsara.Pdf.Model.DemandForPayments;
using Velsara.Pdf.Constants;
using Velsara.Pdf.Extensions;
using Velsara.Pdf.Components.CustomerAndSupplier;
using Velsara.Pdf.Components.Stamp;
using Xfinium.Pdf.Graphics;

namespace Velsara.Pdf.PDF
{
    /// <summary>
    /// The report type is restricted to DemandForPaymentsReport, so the customer list, the supplier
    /// model, the email text and the document number are all available without casts.
    /// </summary>
    public class PdfDemandForPayments<TReportData> : PdfReportBase<TReportData> where TReportData : DemandForPaymentsReport
    {        
        /// <summary>
        /// This is added as a plain 10-unit gap to absolute Y values, after the information text
        /// and after each currency total.
        /// </summary>
        private const double relativeSizeOfFooter10 = 10;

        /// <summary>
        /// These are the left edges of the six table columns, measured in page units and set in
        /// InitPage.
        /// </summary>
        private double firstRowAbsolutePositionX;
        private double secondRowAbsolutePositionX;
        private double thirdRowAbsolutePositionX;
        private double fourthRowAbsolutePositionX;
        private double fifthRowAbsolutePositionX;
        private double sixthRowAbsolutePositionX;

        /// <summary>
        /// These are the widths of the layout boxes of the six columns, also set in InitPage.
        /// </summary>
        private double firstRowWidth;
        private double secondRowWidth;
        private double thirdRowWidth;
        private double fourthRowWidth;
        private double fifthRowWidth;
        private double sixthRowWidth;

        /// <summary>
        /// Holds the page number shown by AddPagination. It starts at 1, AddPage() increments it
        /// and AddPage(int) overwrites it.
        /// </summary>
        private int pageCount = 1;

        public PdfDemandForPayments(TReportData reportData, Dictionary<string, object> context, LanguageTypeEnum language) : base(reportData, context, language)
        {
        }        

        /// <summary>
        /// Recomputes the column geometry from the page size each time a page is initialised, so
        /// the layout follows whatever page size the base class uses.
        /// </summary>
        protected override double InitPage()
        {
            double pageOffsetY = base.InitPage();
            
            // With a page width of 600, the left edges come out as 42, 132, 180, 270, 360 and 450.
            // The sixth column's box therefore ends at 540, which is 90% of the width.
            this.sixthRowAbsolutePositionX = 0.75 * PdfPage.Width;
            this.fifthRowAbsolutePositionX = 0.6f * PdfPage.Width;
            this.fourthRowAbsolutePositionX = 0.45f * PdfPage.Width;
            this.thirdRowAbsolutePositionX = 0.3f * PdfPage.Width;
            this.secondRowAbsolutePositionX = 0.22f * PdfPage.Width;
            this.firstRowAbsolutePositionX = 0.07f * PdfPage.Width;

            // Each box is 15% of the width, 90 units on a 600-wide page. The later columns are
            // right-aligned, so their text ends at X plus this width.
            this.firstRowWidth = 0.15 * PdfPage.Width;
            this.secondRowWidth = 0.15 * PdfPage.Width;
            this.thirdRowWidth = 0.15 * PdfPage.Width;
            this.fourthRowWidth = 0.15 * PdfPage.Width;
            this.fifthRowWidth = 0.15 * PdfPage.Width;
            this.sixthRowWidth = 0.15 * PdfPage.Width;

            // Content is allowed to reach 97% of the page height. AddRegistrInformationAndStamp
            // anchors the register text against this limit.
            this.LowerLimitForRenderingContent = 0.97f * PdfPage.Height;            
            return pageOffsetY;
        }

        /// <summary>
        /// Sets the localized report name before rendering. It also turns off
        /// ShowRegisterInformation, because AddRegistrInformationAndStamp draws RegisterInformation
        /// itself after each customer.
        /// </summary>
        protected override void InitReportData()
        {
            ReportData.ReportName = GetLocalizedString("DemandForPaymentsReportName");
            ShowRegisterInformation = false;
        }

        /// <summary>
        /// Each customer is drawn in a fixed order: the supplier and customer block, the
        /// information text, one header and table per currency, then register information and the
        /// stamp. The returned usedHeight is the value at the start of the last customer's section,
        /// either the input value or the Y returned by AddPage(1), not the Y reached after drawing.
        /// An empty customer list draws nothing and returns the input unchanged.
        /// </summary>
        protected override double GenerateBody(double usedHeight)
        {
            var component = new CustomerAndSupplierModel
            {
                SupplierModel = ReportData.SupplierModel
            };

            // The supplier part of the component is set once before the loop; only the
            // customer-specific fields are replaced on each pass.
            foreach (var demandForPaymentsByCustomerModel in ReportData.DemandForPaymentsByCustomerList)
            {
                // The first customer continues on the current page. Every later customer starts on
                // a fresh page.
                if (ReportData.DemandForPaymentsByCustomerList.First() != demandForPaymentsByCustomerModel)
                {
                    // AddPage(1) resets pageCount to 1, so page numbering restarts for each
                    // customer's section.
                    usedHeight = AddPage(1);
                }

                component.CustomerModel = demandForPaymentsByCustomerModel.CustomerModel;
                component.BankAccountModel = demandForPaymentsByCustomerModel.BankAccount;
                component.ShowDocumentNumbersSection = false;

                // The component returns an absolute Y. It is divided by the page height on the
                // next line because AddInformationText expects a fraction.
                double customerAndSupplierHeight = AddCustomerAndSupplierComponent(usedHeight, component);
                customerAndSupplierHeight = AddInformationText(customerAndSupplierHeight / PdfPage.Height);

                foreach (var demandForPaymentsWithCurrencyModel in demandForPaymentsByCustomerModel.DemadnForPaymentByCurrency)
                {
                    if (demandForPaymentsByCustomerModel.DemadnForPaymentByCurrency.First() != demandForPaymentsWithCurrencyModel)
                    {
                        // Each currency after the first starts on a new page. This calls
                        // AddPage(), which increments pageCount instead of resetting it.
                        customerAndSupplierHeight = AddPage(); ;
                    }
                    // Both the header and data helpers return absolute Y values and take relative
                    // ones, so the value is divided by PdfPage.Height before each call.
                    customerAndSupplierHeight = AddDemandForPaymentsDataHeader(customerAndSupplierHeight / PdfPage.Height);                    
                    customerAndSupplierHeight = AddDemandForPaymentsData(customerAndSupplierHeight / PdfPage.Height, demandForPaymentsWithCurrencyModel);
                }
                // This is called once per customer, after all of that customer's currency tables
                // have been drawn.
                AddRegistrInformationAndStamp(customerAndSupplierHeight);

            }                        
            return usedHeight;
        }

        /// <summary>
        /// Takes a relative Y and returns an absolute Y. For example, on an 842-high page, 0.3
        /// becomes a start Y of 258.6. If the wrapped text is 20 high, the method returns 288.6.
        /// </summary>
        private double AddInformationText(double relativePostionY)
        {
            double startYOfStringLayout = relativePostionY;
            Arial.Size = 8;
            StringApperance.Font = Arial;
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            StringLayout.VerticalAlign = PdfStringVerticalAlign.Top;
            // The 7% left margin is mirrored on the right by the width calculation below, so the
            // text box spans 86% of the page.
            StringLayout.X = 0.07f * PdfPage.Width;
            StringLayout.Y = startYOfStringLayout * PdfPage.Height + 6;
            string headerText = ReportData.CollectiveDemandEmailText;            
            var texttHeight = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(headerText, Arial);
            StringLayout.Width = PdfPage.Width - (2 * StringLayout.X);
            StringLayout.Height = texttHeight.Height;
            // The text may wrap beyond the single measured line height. The height returned by the
            // draw call, not the measured one, decides the next Y.
            var neededHeight = PdfPage.Graphics.DrawContentAndWrapIfNeeded(StringLayout, StringApperance, headerText);
            return StringLayout.Y + neededHeight + relativeSizeOfFooter10;
        }

        private double AddDemandForPaymentsDataHeader(double relativePostionY)
        {
            //Header                        
            double startYOfStringLayout = relativePostionY * PdfPage.Height;
            Arial.Size = 8;
            StringApperance.Font = Arial;
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            StringLayout.VerticalAlign = PdfStringVerticalAlign.Top;

            // Every title resets StringLayout.Y to the same start, because each column setter only
            // changes X, width and alignment.
            SetDrawingFirstColumn();
            string numberTitle = GetLocalizedString("NumberTitle");
            StringLayout.Y = startYOfStringLayout;
            var textSize = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(numberTitle, Arial);
            StringLayout.Height = textSize.Height;
            PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(numberTitle, StringApperance, StringLayout);

            SetDrawingSecondColumn();
            string VariableSymbolTitle = GetLocalizedString("VariableSymbolTitle");
            StringLayout.Y = startYOfStringLayout;
            textSize = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(VariableSymbolTitle, Arial);
            StringLayout.Height = textSize.Height;
            PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(VariableSymbolTitle, StringApperance, StringLayout);

            SetDrawingThirdColumn();
            string dueDateTitle = GetLocalizedString("DateDue");
            StringLayout.Y = startYOfStringLayout;
            textSize = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(dueDateTitle, Arial);
            StringLayout.Height = textSize.Height;
            PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(dueDateTitle, StringApperance, StringLayout);

            SetDrawingFourthColumn();
            string dueInDateTitle = GetLocalizedString("PastDue");
            StringLayout.Y = startYOfStringLayout;
            textSize = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(dueInDateTitle, Arial);
            StringLayout.Height = textSize.Height;
            PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(dueInDateTitle, StringApperance, StringLayout);

            SetDrawingFifthColumn();
            string priceTitle = GetLocalizedString("RemindedAmount");
            StringLayout.Y = startYOfStringLayout;
            textSize = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(priceTitle, Arial);
            StringLayout.Height = textSize.Height;
            PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(priceTitle, StringApperance, StringLayout);

            SetDrawingSixththColumn();
            string priceToPayTitle = GetLocalizedString("RemainsToBePaid");
            StringLayout.Y = startYOfStringLayout;
            textSize = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(priceToPayTitle, Arial);
            StringLayout.Height = textSize.Height;
            PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(priceToPayTitle, StringApperance, StringLayout);

            // The line runs from 5% to 95% of the page width. Its Y uses the height of the last
            // measured title, "RemainsToBePaid".
            PdfPage.Graphics.DrawLine(PdfRendererConstants.LightBlackLine, 0.05f * PdfPage.Width, (StringLayout.Y + textSize.Height) + 3, 0.95f * PdfPage.Width, (StringLayout.Y + textSize.Height) + 3);

            return StringLayout.Y + textSize.Height + 3;
        }

        /// <summary>
        /// Takes a relative Y. It draws the rows for one currency: a bold title per distinct
        /// DemandForPaymentDate, a bold title per Order within that date, then one six-cell line
        /// per item. A separator and the currency total follow, and the method returns the absolute
        /// Y below the total plus 10.
        /// </summary>
        private double AddDemandForPaymentsData(double relativePositionY, DemandForPaymentsWithCurrencyModel demandForPaymentses)
        { 
            double startYOfStringLayout = relativePositionY * PdfPage.Height + 3;
            // GroupBy keeps groups in the order their keys first appear in DemandsForPayments, so
            // the dates are shown in input order, not sorted.
            var DemandForPaymentByDueDate = demandForPaymentses.DemandsForPayments.GroupBy(x => x.DemandForPaymentDate).ToList();
            StringLayout.Y = startYOfStringLayout;

            foreach (var demandForPaymentByDate in DemandForPaymentByDueDate)
            {
                SetDrawingFirstColumn();
                // The group date is formatted with two-digit day and month and a four-digit year,
                // separated by dots.
                string demandForPaymentByDateTitle = string.Format(GetLocalizedString("DemandForPaymentByDateTitle"), demandForPaymentByDate.Key.ToString("dd.MM.yyyy"));                
                StringApperance.Font = ArialBold;
                // This sets the size on the font object just assigned, so the shared ArialBold
                // itself is changed to size 8.
                StringApperance.Font.Size = 8;
                var sizeOfText = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(demandForPaymentByDateTitle, StringApperance.Font);
                StringLayout.Height = sizeOfText.Height;
                // Unlike the other titles, the date title's box is narrowed to its measured width
                // rather than the 15% column width.
                StringLayout.Width = sizeOfText.Width;
                DrawTextAndCheckPageOverflow(demandForPaymentByDateTitle, sizeOfText);
                // Each drawn line advances Y by 1.3 times its text height, leaving a gap of 30% of
                // the line height.
                StringLayout.Y += sizeOfText.Height * 1.3;

                var DemandForPaymentByOrder = demandForPaymentByDate.GroupBy(d => d.Order);
                foreach (var demandForPaymentByOrder in DemandForPaymentByOrder)
                {
                    SetDrawingFirstColumn();
                    string orderTitle = string.Format(GetLocalizedString("OrderDemandForPaymentTitle"), demandForPaymentByOrder.Key);
                    StringApperance.Font = ArialBold;
                    StringApperance.Font.Size = 8;
                    sizeOfText = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(orderTitle, StringApperance.Font);
                    StringLayout.Height = sizeOfText.Height;                    
                    DrawTextAndCheckPageOverflow(orderTitle, sizeOfText);                    
                    StringLayout.Y += sizeOfText.Height * 1.3;

                    foreach (var demandForPayment in demandForPaymentByOrder)
                    {
                        // The font is switched back to regular Arial for each item row, because
                        // the title steps above leave ArialBold in StringApperance.
                        StringApperance.Font = Arial;
                        StringApperance.Font.Size = 8;
                        SetDrawingFirstColumn();
                        string documentNumber = demandForPayment.DocumentNumber;
                        sizeOfText = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(documentNumber, StringApperance.Font);
                        StringLayout.Height = sizeOfText.Height;
                        DrawTextAndCheckPageOverflow(documentNumber, sizeOfText);

                        SetDrawingSecondColumn();
                        string varSym = demandForPayment.VarSym;
                        sizeOfText = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(varSym, StringApperance.Font);
                        StringLayout.Height = sizeOfText.Height;
                        DrawTextAndCheckPageOverflow(varSym, sizeOfText);


                        SetDrawingThirdColumn();
                        string dueDate = demandForPayment.DateDue.ToString("dd.MM.yyyy");
                        sizeOfText = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(dueDate, StringApperance.Font);
                        StringLayout.Height = sizeOfText.Height;
                        DrawTextAndCheckPageOverflow(dueDate, sizeOfText);


                        SetDrawingFourthColumn();
                        // The days-past-due count is printed as a plain integer in the
                        // right-aligned fourth column.
                        string dueInDate = demandForPayment.NumberOfDatesAfterDue.ToString();
                        sizeOfText = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(dueInDate, StringApperance.Font);
                        StringLayout.Height = sizeOfText.Height;
                        DrawTextAndCheckPageOverflow(dueInDate, sizeOfText);


                        SetDrawingFifthColumn();
                        // "N2" gives two decimals with group separators in the current culture,
                        // for example 1234.5 becomes 1,234.50 in an en-US culture.
                        string price = demandForPayment.DemandForPaymentAmountInDocumentCurrency.ToString("N2");
                        sizeOfText = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(price, StringApperance.Font);
                        StringLayout.Height = sizeOfText.Height;
                        DrawTextAndCheckPageOverflow(price, sizeOfText);


                        SetDrawingSixththColumn();
                        string priceToPay = demandForPayment.AmounToPay.ToString("N2");
                        sizeOfText = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(priceToPay, StringApperance.Font);
                        StringLayout.Height = sizeOfText.Height;
                        DrawTextAndCheckPageOverflow(priceToPay, sizeOfText);
                        // Y advances only after the sixth cell, so all six cells of an item share
                        // one line.
                        StringLayout.Y += sizeOfText.Height * 1.3;
                        // After the last item of an order group, 3 extra units separate it from
                        // the next order's title.
                        if (demandForPayment == demandForPaymentByOrder.Last())
                        {
                            StringLayout.Y += 3;
                        }
                    }
                }
            }
            // The separator is drawn 1 unit below the current Y, after all date groups of this
            // currency.
            PdfPage.Graphics.DrawLine(PdfRendererConstants.LightBlackLine, 0.05f * PdfPage.Width, (StringLayout.Y + 1), 0.95f * PdfPage.Width, (StringLayout.Y + 1));

            //Suma celkem            
            SetDrawingFifthColumn();
            StringLayout.Y += 3;
            // The total label goes in the fifth column and the amount in the sixth, so they line
            // up under the "RemindedAmount" and "RemainsToBePaid" columns. The label includes the
            // currency symbol.
            string sumToalAmountTitle = String.Format(GetLocalizedString("DemandForPaymentSumToalAmountTitle"), demandForPaymentses.CurrencySymbol);
            // The font here is whatever the last drawn line left in StringApperance: regular Arial
            // 8 after item rows.
            var textHeight = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(sumToalAmountTitle, StringApperance.Font);
            StringLayout.Height = textHeight.Height;
            DrawTextAndCheckPageOverflow(sumToalAmountTitle, textHeight);

            SetDrawingSixththColumn();
            var sumPrice = String.Format("{0}", demandForPaymentses.TotalAmount.ToString("N2"));
            textHeight = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(sumPrice, StringApperance.Font);
            StringLayout.Height = textHeight.Height;
            DrawTextAndCheckPageOverflow(sumPrice, textHeight);
            return StringLayout.Y + relativeSizeOfFooter10;
        }

        /// <summary>
        /// Places RegisterInformation at the bottom, ending at LowerLimitForRenderingContent, with
        /// the stamp 10 units above it. If usedHeight leaves too little room for both plus 10, it
        /// first moves to a new page. For example, with an 842-high page the limit is 816.74. A
        /// register height of 20 puts the text at 796.74 and the stamp's lower bound at 786.74.
        /// </summary>
        private void AddRegistrInformationAndStamp(double usedHeight)
        {
            Arial.Size = 7;
            // The cast reaches RegisterInformation as declared on ReportBase; its measured width
            // and height size the layout box below.
            var textSize = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(((Velsara.Pdf.Model.ReportBase)ReportData).RegisterInformation, Arial);
            StringApperance.Brush = PdfRendererConstants.BlackBrush;
            StringApperance.Font = Arial;
            StringLayout.Y = usedHeight;

            var registerInformationHeight = CalculateRegistrInformationHeight();

            StampComponent stampComponent = new StampComponent();
            double lowerBoundY = LowerLimitForRenderingContent - registerInformationHeight - 10;
            double relativePositionX = 0.91f * PdfPage.Width;
            // The stamp is positioned before the possible page break. Its coordinates depend only
            // on the page bottom, so they stay valid on a new page.
            stampComponent.Init(this, relativePositionX, lowerBoundY, new StampModel()
            {
                StampImage = ReportData.SupplierModel.Stamp
            });
            double stampHeight = stampComponent.CalculateHeight();

            // This checks room for the register text, the stamp and the 10-unit gap together, so
            // both land on the same page.
            bool hasSpaceOnPage = ExistsSpaceOnPage(usedHeight, registerInformationHeight + stampHeight + 10);            
            if (!hasSpaceOnPage)
            {
                usedHeight = AddPage();
                StringLayout.Y = usedHeight;
            }
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            StringLayout.VerticalAlign = 0;
            StringLayout.Height = textSize.Height;
            StringLayout.Width = textSize.Width;
            StringLayout.X = 0.07f * PdfPage.Width;
            // This overrides the Y set earlier: the register text is always anchored to the bottom
            // limit, not to usedHeight.
            StringLayout.Y = LowerLimitForRenderingContent - registerInformationHeight;
            PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(((Velsara.Pdf.Model.ReportBase)ReportData).RegisterInformation, StringApperance, StringLayout);
            stampComponent.PrintComponent();
        }

        /// <summary>
        /// The first two columns are left-aligned. Columns three to six use right alignment, so
        /// dates, day counts and amounts line up on the right edge of their boxes.
        /// </summary>
        private void SetDrawingFirstColumn()
        {            
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            StringLayout.X = this.firstRowAbsolutePositionX;
            StringLayout.Width = this.firstRowWidth;
        }

        private void SetDrawingSecondColumn()
        {
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            StringLayout.X = this.secondRowAbsolutePositionX;
            StringLayout.Width = this.secondRowWidth;
        }

        private void SetDrawingThirdColumn()
        {            
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            StringLayout.X = this.thirdRowAbsolutePositionX;
            StringLayout.Width = this.thirdRowWidth;
        }

        private void SetDrawingFourthColumn()
        {
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            StringLayout.X = this.fourthRowAbsolutePositionX;
            StringLayout.Width = this.fourthRowWidth;
        }

        private void SetDrawingFifthColumn()
        {            
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            StringLayout.X = this.fifthRowAbsolutePositionX;
            StringLayout.Width = this.fifthRowWidth;
        }

        private void SetDrawingSixththColumn()
        {            
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            StringLayout.X = this.sixthRowAbsolutePositionX;
            StringLayout.Width = this.sixthRowWidth;
        }

        /// <summary>
        /// Places the block at 5% of the page width and at the given absolute Y. It returns the Y
        /// that PrintComponent reports, which GenerateBody treats as absolute.
        /// </summary>
        protected double AddCustomerAndSupplierComponent(double usedHeightOfPage, CustomerAndSupplierModel customerAndSupplierModel)
        {
            CustomerAndSupplierComponent component = new CustomerAndSupplierComponent();
            double relativeX = 0.05f * PdfPage.Width;
            double relativeY = usedHeightOfPage;
            component.Init(this, relativeX, relativeY, customerAndSupplierModel);
            return component.PrintComponent();            
        }

        /// <summary>
        /// Works from the StringLayout state it finds on entry. It moves X to the right edge of the
        /// previous box and Y down by the font size of 10, then widens the box to end at 93% of the
        /// page. For example, X=42 and Width=90 on a 600-wide page become X=132 and Width=426.
        /// </summary>
        protected override void AddPagination()
        {
            Arial.Size = 10;
            StringApperance.Font = Arial;
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            StringLayout.VerticalAlign = 0;
            StringLayout.X += StringLayout.Width;
            StringLayout.Y += Arial.Size;
            StringLayout.Height = Arial.Size;
            StringLayout.Width = 0.93f * PdfPage.Width - StringLayout.X;

            string page = GetLocalizedString("PageLabel");
            string documentNumberLabel = GetLocalizedString("DocumentLabelPaging");
            // cislo strany + cislo dokladu na ktere se toto strankovani vztahuje
            string paging = !string.IsNullOrWhiteSpace(ReportData.DocumentNumber) ?
                $"{page} {pageCount} {documentNumberLabel} {ReportData.DocumentNumber}" :
                $"{page} {pageCount}";

            // The right-aligned text reads the page label and pageCount, followed by the document
            // label and number only when DocumentNumber is not blank.
            PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(paging, StringApperance, StringLayout);            
        }

        /// <summary>
        /// Every page break through this override increments pageCount before the base class adds
        /// the page, and returns the base class's starting Y.
        /// </summary>
        protected override double AddPage()
        {
            pageCount++;
            return base.AddPage();
        }

        /// <summary>
        /// Sets pageCount to the given number instead of incrementing it. GenerateBody passes 1 so
        /// that each customer's pages are numbered from 1.
        /// </summary>
        private double AddPage(int pageOrder)
        {
            pageCount = pageOrder;
            return base.AddPage();          
        }       
    }
}
