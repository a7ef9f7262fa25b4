/*
 * An abstract base for document reports: before the base setup runs it creates a QR code manager
 * and loads it with the report's QrCode. Its body is one supplier and customer block that also
 * shows bank account, constant and variable symbols and the document numbers section. It returns
 * the Y that block reports.
 */
using Velsara.Common.Models;
using Velsara.Pdf.Components.CustomerAndSupplier;
using Velsara.Pdf.Constants;
using Velsara.Pdf.Interfaces;
using Velsara.Pdf.Model;
using Velsara.Pdf.QrCode;
using System.Collections.Generic;
using Xfinium.Pdf.Graphics;


namespace Velsara.Pdf.PDF
{
    public abstract class PdfDocumentBase<TReportData> : PdfReportBase<TReportData> where TReportData : DocumentReportBase
    {
        protected IPdfQrCodeManager PdfQrCodeManager;

        public PdfDocumentBase(TReportData reportData, Dictionary<string, object> context, LanguageTypeEnum language) : base(reportData, context, language)
        {
        }

        /// <summary>
        /// The QR manager is created and initialised before base.InitDocument is called, so it
        /// exists when the rest of document setup runs.
        /// </summary>
        protected override void InitDocument()
        {
            this.PdfQrCodeManager = new PdfQrCodeManager();
            this.PdfQrCodeManager.InitializeData(null, this.ReportData.QrCode, false);
            base.InitDocument();
        }

        protected override double GenerateBody(double usedHeight)
        {
            return AddCustomerAndSupplierComponent(usedHeight);
        }

        /// <summary>
        /// Unlike the demand-for-payment report, this block sets ShowDocumentNumbersSection to true
        /// and passes both symbols. It is drawn at 5% of the page width.
        /// </summary>
        private double AddCustomerAndSupplierComponent(double usedHeightOfPage)
        {
            var customerAndSupplierModel = new CustomerAndSupplierModel
            {
                SupplierModel = ReportData.SupplierModel,
                CustomerModel = ReportData.CustomerModel,
                BankAccountModel = ReportData.BankAccountModel,
                SymConst = ReportData.SymConst,
                SymVar = ReportData.SymVar,
                ShowDocumentNumbersSection = true
            };

            CustomerAndSupplierComponent component = new CustomerAndSupplierComponent();
            double relativeX = 0.05f * PdfPage.Width;
            double relativeY = usedHeightOfPage;
            component.Init(this, relativeX, relativeY, customerAndSupplierModel);
            return component.PrintComponent();
        }
    }
}
