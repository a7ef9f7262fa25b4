/*
 * Supplies the default broadcast scanner for the shared scanner service base. When defaults are
 * requested, it builds a scanner with a fixed broadcast action and data field name, inserts it
 * into the database and returns it.
 */
using ralsaLio.Constants;
using ralsaLio.Models.Scanners;

namespace ralsaLio.Services.Scanner
{
    public class BroadcastScannerService : ScannerServiceBase<BroadcastScanner>
    {
        protected override ScannerTypeEnum ScannerType => ScannerTypeEnum.Broadcast;

        protected override BroadcastScanner CreateScannerDefaults()
        {
            var broadcastScanner = new BroadcastScanner
            {
                ScannerBroadcast = "com.scanner.broadcast",
                ScannerDataField = "data",
            };

            InsertScannerToDatabase(broadcastScanner);

            return broadcastScanner;
        }
    }
}
