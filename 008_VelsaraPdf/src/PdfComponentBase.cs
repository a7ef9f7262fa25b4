using System;
using Velsara.Pdf.PDF;

namespace Velsara.Pdf
{
    /// <summary>
    /// A block of a page (headline, stamp, customer and supplier) drawn from a data model at a
    /// start point, through the shared font, appearance and layout of its PdfSet.
    /// </summary>
    public abstract class PdfComponentBase<TDataModel>
    {
        protected PdfSet PdfSet { get; private set; }

        protected TDataModel DataModel { get; private set; }

        public double AbsoluteStartPointX { get; set; }

        public double AbsoluteStartPointY { get; set; }

        protected BasicPdfRenderer BasicRenderer => PdfSet.BasicPdfRenderer;

        public void Init(PdfSet pdfSet, double absoluteStartPointX, double absoluteStartPointY, TDataModel dataModel)
        {
            PdfSet = pdfSet;
            AbsoluteStartPointX = absoluteStartPointX;
            AbsoluteStartPointY = absoluteStartPointY;
            DataModel = dataModel;
        }

        /// <summary>
        /// Height the component will take, measured without drawing.
        /// </summary>
        public virtual double CalculateHeight()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Draws the component and returns its height or bottom position (see the component).
        /// </summary>
        public abstract double PrintComponent();
    }
}
