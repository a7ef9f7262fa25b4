/*
 * Report layouts of an issue slip: standard or bill of delivery.
 */
namespace ralsaLio.Constants
{
    public enum IssueSlipReportType
    {
        Standard,
        BillOfDelivery
    }
}
