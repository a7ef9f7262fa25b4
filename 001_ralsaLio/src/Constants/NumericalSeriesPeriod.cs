/*
 * Numbering period of a series: Permament (0) or Yearly (1).
 */
namespace ralsaLio.Constants
{
    public enum NumericalSeriesPeriod
    {
        Permament,
        Yearly,
    }
}
