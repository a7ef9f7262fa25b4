/*
 * Registers the calculation services in the shared dependency container and picks the VAT
 * implementation by application locale. Czech maps to CzAlredorVatCalculationService and Slovak to
 * SkAlredorVatCalculationService. Any other locale throws before anything else is registered.
 */
using System;
using Velsara.Calculations.DocumentCalculation;
using Velsara.Calculations.Rounding.Services;
using Velsara.Calculations.VatCalculation;
using Velsara.Common.Constants.Enums;
using Velsara.Common.Util;

namespace Velsara.Calculations
{
    public class AlredorCalculationInitialization
    {
        /// <summary>
        /// Call this before resolving AlredorDocumentCalculationService. Its constructor resolves
        /// both the rounding and the VAT service from the container.
        /// </summary>
        public static void RegisterTypesToDependencyInjectionContainer(AlredorApplicationLocaleEnum applicationLocale)
        {
            // VAT registration runs first, so an unsupported locale throws before the document and
            // rounding services are registered.
            RegisterVatCalculationService(applicationLocale);

            AlredorDependencyContainerProvider.Container.RegisterType<AlredorDocumentCalculationService, AlredorDocumentCalculationService>();
            // The document service and the VAT service base both resolve NumberRoundingService in
            // their constructors, so this registration must exist before either of them is
            // resolved.
            AlredorDependencyContainerProvider.Container.RegisterType<NumberRoundingService, NumberRoundingService>();
        }

        private static void RegisterVatCalculationService(AlredorApplicationLocaleEnum applicationLocale)
        {
            switch (applicationLocale)
            {
                case AlredorApplicationLocaleEnum.Czech:
                    AlredorDependencyContainerProvider.Container.RegisterType<IAlredorVatCalculationService, CzAlredorVatCalculationService>();
                    break;
                case AlredorApplicationLocaleEnum.Slovak:
                    AlredorDependencyContainerProvider.Container.RegisterType<IAlredorVatCalculationService, SkAlredorVatCalculationService>();
                    break;
                default:
                    throw new Exception("Unknown locale for registering VAT calculation service");
            }
        }
    }
}
