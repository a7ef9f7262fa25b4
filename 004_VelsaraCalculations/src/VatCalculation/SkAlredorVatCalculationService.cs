/*
 * Accepts either known calculation method for Slovak documents, whatever the tax date. It falls
 * back to ExactCoefficient when the requested method is Unknown, so no tax date is needed.
 */
using System;
using Velsara.Calculations.VatCalculation.Constants;
using Velsara.Calculations.VatCalculation.DataModels;

namespace Velsara.Calculations.VatCalculation
{
    public class SkAlredorVatCalculationService : AlredorVatCalculationServiceBase
    {
        public override bool CanUseVatCalculationMethod(VatCalculationMethodEnum vatCalculationMethod, DateTime? documentTaxDate)
        {
            if (vatCalculationMethod == VatCalculationMethodEnum.Unknown)
            {
                return false;
            }

            return true;
        }

        protected override VatCalculationMethodEnum DetermineCalculationMethod(VatCalculationMethodDeterminingInfo info)
        {
            return VatCalculationMethodEnum.ExactCoefficient;
        }
    }
}
