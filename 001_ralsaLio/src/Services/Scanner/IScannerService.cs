/*
 * Gets or creates a scanner's settings and saves them back to the database.
 */
using ralsaLio.Models.Scanners;


namespace ralsaLio.Services.Scanner
{
    public interface IScannerService<TScanner>
        where TScanner : IScanner
    {
        TScanner GetOrCreateScanner();

        void UpdateScannerInDatabase(TScanner scannerSettings);
    }
}
