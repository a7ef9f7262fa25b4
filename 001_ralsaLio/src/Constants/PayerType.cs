/*
 * VAT status of a payer: NonVatPayer is 0 and VatPayer is 1.
 */
namespace ralsaLio.Constants
{
    public enum PayerType
    {
        NonVatPayer,
        VatPayer,
    }
}
