/*
 * Printable report kinds: sales report (0) or items report (1).
 */
namespace ralsaLio.Constants
{
    public enum PrintReportType
    {
        SalesReport,
        ItemsReport,
    }
}
