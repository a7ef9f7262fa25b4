/*
 * Payment method identifier plus a nullable Eet flag, which may be unset.
 */
using ralsaLio.Models.Interfaces;

namespace ralsaLio.Models.Helpers
{
    public interface IPaymentMethodEetFlag : IPaymentMethodIdentifier
    {
        bool? Eet { get; set; }
    }
}
