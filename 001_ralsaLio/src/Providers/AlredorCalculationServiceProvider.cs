/*
 * Builds document calculation services. A lazily created shared instance resolves an
 * AlredorDocumentCalculationService from ContainerProvider, initializes its rounding from the
 * converted RoundingInfo, then initializes its VAT calculation method and returns the configured
 * service.
 */
using ralsaLio.Utils.Calculations;
using Velsara.Calculations.DocumentCalculation;
using Velsara.Calculations.VatCalculation.DataModels;

namespace ralsaLio.Providers
{
    public class AlredorCalculationServiceProvider
    {
        private static AlredorCalculationServiceProvider instance;

        public static AlredorCalculationServiceProvider Instance => instance ?? (instance = new AlredorCalculationServiceProvider());

        public AlredorDocumentCalculationService CreateDocumentCalculationService(RoundingInfo roundingInfo, VatCalculationMethodDeterminingInfo vatCalculationMethodDeterminingInfo)
        {
            AlredorDocumentCalculationService documentCalculationService = ContainerProvider.Resolve<AlredorDocumentCalculationService>();

            // RoundingInfo is converted through ToAlredorDocumentRoundingInfo before being handed
            // to the service.
            documentCalculationService.InitializeRounding(roundingInfo.ToAlredorDocumentRoundingInfo());
            documentCalculationService.InitializeVatCalculationMethod(vatCalculationMethodDeterminingInfo);

            return documentCalculationService;
        }
    }
}
