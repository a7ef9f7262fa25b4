/*
 * Agendas for numerical series; SaleVoucher is the only member, fixed at 0.
 */
namespace ralsaLio.Constants
{
    public enum NumericalSeriesAgenda
    {
        SaleVoucher = 0
    }
}
