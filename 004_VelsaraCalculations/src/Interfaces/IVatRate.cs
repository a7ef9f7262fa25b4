using System;
using Velsara.Calculations.Constants;

namespace Velsara.Calculations.Interfaces
{
    /// <summary>
    /// Vat rate interface
    /// </summary>
    public interface IVatRate
    {
        /// <summary>
        /// Vat valid from
        /// </summary>
        DateTime? ValidFrom { get; }

        /// <summary>
        /// Vat valid to
        /// </summary>
        DateTime? ValidTo { get; }

        /// <summary>
        /// Vat type
        /// </summary>
        VatRateTypeEnum VatRateType { get; }

        /// <summary>
        /// Vat rate 
        /// </summary>
        decimal VatTariff { get; }

        /// <summary>
        /// Vat coefficient for calculations
        /// </summary>
        decimal Coefficient { get; }
    }
}
