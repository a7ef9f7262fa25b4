/*
 * Period lengths from Daily (0) to Yearly (4).
 */
namespace ralsaLio.Constants
{
    public enum PeriodType
    {
        Daily,
        Weekly,
        Monthly,
        Quarterly,
        Yearly,
    }
}
