/*
 * Carries the requested VAT calculation method and the document tax date into
 * InitializeCalculationMethod. Because the constructor is private, outside code creates instances
 * only through Create. Both properties stay publicly settable afterwards.
 */
using System;
using Velsara.Calculations.VatCalculation.Constants;

namespace Velsara.Calculations.VatCalculation.DataModels
{
    public class VatCalculationMethodDeterminingInfo
    {
        private VatCalculationMethodDeterminingInfo(VatCalculationMethodEnum vatCalculationMethod, DateTime? documentTaxDate)
        {
            this.VatCalculationMethod = vatCalculationMethod;
            this.DocumentTaxDate = documentTaxDate;
        }
        
        public static VatCalculationMethodDeterminingInfo Create(VatCalculationMethodEnum vatCalculationMethod, DateTime? documentTaxDate)
        {
            return new VatCalculationMethodDeterminingInfo(vatCalculationMethod, documentTaxDate);
        }

        public DateTime? DocumentTaxDate { get; set; }

        public VatCalculationMethodEnum VatCalculationMethod { get; set; }
    }
}
