/*
 * Print configuration with no settings beyond the shared base ones.
 */
using ralsaLio.Constants;
using ralsaLio.Utils;

namespace ralsaLio.Services.DocumentAction.Print
{
    public class SaleVoucherPrintConfiguration : DocumentPrintConfigurationBase
    {
    }
}
