/*
 * Czech-language report layout that adds a period range to the headline and an optional cash-box
 * label to the identification line, on top of the layout base's header. Both overrides draw their
 * extra text first and then return the base method's result, so only the base advances the
 * vertical position. The ReportBase alias selects the Common.Models type, which must satisfy the
 * base class's ReportLayoutData constraint for the generic inheritance to compile.
 */
using Velsara.Common.Extensions;
using Velsara.Common.Models;
using Velsara.Pdf.Constants;
using System.Collections.Generic;
using Xfinium.Pdf;
using Xfinium.Pdf.Graphics;
using Xfinium.Pdf.Graphics.Text;
using ReportBase = Velsara.Common.Models.ReportBase;

namespace Velsara.Pdf.PDF
{
    public abstract class PdfReportCommon<TReportData> : PdfReportLayoutBase<TReportData> where TReportData : ReportBase
    {
        protected PdfReportCommon(TReportData reportData, Dictionary<string, object> context, string createdInLabel) :
            base(reportData, context, createdInLabel, LanguageTypeEnum.Czech) { }

        protected override double AddHeadline(double usedHeight)
        {
            ArialBold.Size = 16;
            // The report name is measured at 16 only to find its height. The base PrintReportName
            // sets this size again before drawing the name.
            var headlineSize = PdfTextEngine.MeasureString(ReportData.ReportName, ArialBold);
            // AddHeadline of the report board
            var fromToLabel = string.Format(GetLocalizedString("FromToLabel"),
                ReportData.StartOfPeriod.ToString("dd.MM.yyyy"), ReportData.EndOfPeriod.ToString("dd.MM.yyyy"));
            ArialBold.Size = 9;
            var labelSize = PdfTextEngine.MeasureString(fromToLabel, ArialBold);
            StringApperance.Font = ArialBold;
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            StringLayout.VerticalAlign = PdfStringVerticalAlign.Middle;
            StringLayout.X = PdfPage.Width - AbsoluteSidePadding - labelSize.Width;
            // Aligns the bottom of the 9-point period label with the bottom of the report-name
            // line. For example, with usedHeight 30, a name height 20 and a label height 11, Y is
            // 39. X right-aligns the label to the side padding.
            StringLayout.Y = usedHeight + headlineSize.Height - labelSize.Height;
            StringLayout.Width = labelSize.Width;
            StringLayout.Height = labelSize.Height;
            PdfPage.Graphics.DrawString(fromToLabel, StringApperance, StringLayout);

            return base.AddHeadline(usedHeight);
        }

        protected override double AddIdentificationLine(double usedHeight)
        {
            Arial.Size = 9;
            StringApperance.Font = Arial;
            // When the cash-box name is hidden, an empty string is measured and drawn, so nothing
            // visible appears, and the base line is still printed.
            var cashBoxName = ReportData.IsCashBoxNameVisible ?
                GetLocalizedString("CashboxLabel") + " " + ReportData.CashBoxName : string.Empty;
            var labelSize = PdfTextEngine.MeasureString(cashBoxName, Arial);
            // The cash-box label starts at the horizontal middle of the page, on the same Y that
            // the base company name uses.
            StringLayout.X = PdfPage.Width / 2;
            StringLayout.Y = usedHeight;
            StringLayout.Width = labelSize.Width;
            StringLayout.Height = labelSize.Height;
            PdfPage.Graphics.DrawString(cashBoxName, StringApperance, StringLayout);

            return base.AddIdentificationLine(usedHeight);
        }
    }
}
