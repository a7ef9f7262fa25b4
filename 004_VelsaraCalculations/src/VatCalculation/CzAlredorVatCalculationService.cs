/*
 * Restricts Czech documents to the calculation methods allowed for their tax date. Two boundary
 * dates split time into three periods. Before the first only RoundedCoefficient is accepted,
 * between them both methods are, and from the second on only ExactCoefficient. A rejected request
 * is replaced by a method picked from the tax date alone, with ExactCoefficient from the first
 * boundary on.
 */
using System;
using Velsara.Calculations.VatCalculation.Constants;
using Velsara.Calculations.VatCalculation.DataModels;

namespace Velsara.Calculations.VatCalculation
{
    public class CzAlredorVatCalculationService : AlredorVatCalculationServiceBase
    {
        private static readonly DateTime NewVatCalculationMethodStartDate = new DateTime(2019, 4, 1);

        private static readonly DateTime NewVatCalculationMethodForcedStartDate = new DateTime(2019, 10, 1);

        public override bool CanUseVatCalculationMethod(VatCalculationMethodEnum vatCalculationMethod, DateTime? documentTaxDate)
        {
            if (vatCalculationMethod == VatCalculationMethodEnum.Unknown)
            {
                return false;
            }

            // Without a tax date any known method is accepted. An Unknown one then reaches
            // DetermineCalculationMethod, which throws.
            if (documentTaxDate == null)
            {
                return true;
            }

            if (vatCalculationMethod == VatCalculationMethodEnum.ExactCoefficient && documentTaxDate < NewVatCalculationMethodStartDate)
            {
                return false;
            }

            if (vatCalculationMethod == VatCalculationMethodEnum.RoundedCoefficient && documentTaxDate >= NewVatCalculationMethodForcedStartDate)
            {
                return false;
            }

            return true;
        }

        protected override VatCalculationMethodEnum DetermineCalculationMethod(VatCalculationMethodDeterminingInfo info)
        {
            if (info.DocumentTaxDate == null)
            {
                throw new Exception("Cannot determine VAT calculation method, document date was not specified.");
            }

            return info.DocumentTaxDate >= NewVatCalculationMethodStartDate
                ? VatCalculationMethodEnum.ExactCoefficient
                : VatCalculationMethodEnum.RoundedCoefficient;
        }
    }
}
