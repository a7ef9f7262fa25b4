/*
 * Supplies the default camera scanner for the shared scanner service base. It sets an interval of
 * 2000, continuous scanning, sound, a non-automatic torch and the in-use flag, then inserts the
 * scanner into the database before returning it.
 */
using ralsaLio.Constants;
using ralsaLio.Models.Scanners;

namespace ralsaLio.Services.Scanner
{
    public class CameraScannerService : ScannerServiceBase<CameraScanner>
    {
        protected override ScannerTypeEnum ScannerType => ScannerTypeEnum.Camera;

        protected override CameraScanner CreateScannerDefaults()
        {
            var cameraScanner = new CameraScanner
            {
                Interval = 2000,
                IsContinuousScanningActive = true,
                IsSoundAllowed = true,
                IsTorchAutomatic = false,
                IsUsed = true,
            };

            InsertScannerToDatabase(cameraScanner);

            return cameraScanner;
        }
    }
}
