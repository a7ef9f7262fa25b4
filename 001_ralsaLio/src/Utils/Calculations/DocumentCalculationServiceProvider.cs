using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Providers;
using Velsara.Calculations.VatCalculation.Constants;
using Velsara.Calculations.VatCalculation.DataModels;
using System;

namespace ralsaLio.Utils.Calculations
{
    public class DocumentCalculationServiceProvider
    {
        #region private static fields

        static DocumentCalculationServiceProvider instance;

        #endregion

        #region public static properties

        public static DocumentCalculationServiceProvider Instance
        {
            get
            {
                if (instance is null)
                {
                    instance = new DocumentCalculationServiceProvider();
                }

                return instance;
            }
        }

        #endregion

        #region public methods

        public DocumentCalculationService CreateDocumentCalculationService(Document document)
        {
            // The document date serves as the VAT date.
            return CreateDocumentCalculationService(document.Date.DateTime);
        }

        /// <summary>
        /// The method is always Unknown, so the date decides it. The object comes from the
        /// container, so with singleton registration this re-initializes the shared instance for
        /// every holder. See
        /// InitializeVatCalculationMethodDeterminingInfo for when the new date takes effect.
        /// </summary>
        public DocumentCalculationService CreateDocumentCalculationService(DateTime documentVatDate)
        {
            var distributiveOperations = CreateDocumentCalculationService();

            var vatCalculationMethod = VatCalculationMethodEnum.Unknown;

            distributiveOperations.InitializeVatCalculationMethodDeterminingInfo(
                VatCalculationMethodDeterminingInfo.Create(vatCalculationMethod, documentVatDate));

            return distributiveOperations;
        }

        #endregion

        #region private methods

        DocumentCalculationService CreateDocumentCalculationService()
        {
            return ContainerProvider.Resolve<DocumentCalculationService>();
        }

        #endregion
    }
}
