/*
 * Payment kinds with lower-case member names, numbered 0 (foreignCurrency) to 8 (delivery).
 */
namespace ralsaLio.Constants
{
    public enum PaymentType
    {
        foreignCurrency,
        cash,
        other,
        creditCard,
        transfer,
        ticket,
        cheque,
        advance,
        delivery,
    }
}
