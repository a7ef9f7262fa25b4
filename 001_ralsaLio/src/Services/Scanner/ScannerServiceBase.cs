/*
 * Loads and stores scanner settings as JSON, one database row per scanner type. GetOrCreateScanner
 * deserializes the stored row for the subclass's ScannerType, or returns the subclass's defaults
 * when there is no row. InsertScannerToDatabase adds a row with a new Guid.
 * UpdateScannerInDatabase rewrites the JSON of the row found by the settings' own Type.
 */
namespace ralsaLio.Services.Scanner;

using Constants;
using Models.Scanners;
using Providers;
using Repositories.CompanyDatabase;
using Utils.Attributes;

[IocRegisterIncludingInterfacesAsMultiInstance]
public abstract class ScannerServiceBase<TScanner> : IScannerService<TScanner> where TScanner : IScanner
{
    private ScannerRepository scannerRepository;
    
    protected abstract ScannerTypeEnum ScannerType { get; }
    protected ScannerRepository ScannerRepository => scannerRepository ?? (scannerRepository = ContainerProvider.Resolve<ScannerRepository>());

    protected abstract TScanner CreateScannerDefaults();

    public TScanner GetOrCreateScanner()
    {
        var dbScanner = ScannerRepository.GetScannerByType(ScannerType);
        return dbScanner != null ? Newtonsoft.Json.JsonConvert.DeserializeObject<TScanner>(dbScanner.JsonSettings) : CreateScannerDefaults();
    }

    protected void InsertScannerToDatabase(TScanner scannerSettings)
    {
        // The whole settings object, including its Type, is serialized into JsonSettings. Type is
        // also stored on the row, which is what GetScannerByType looks it up by.
        var serializedScanner = new Scanner
        {
            Id = System.Guid.NewGuid(),
            Type = scannerSettings.Type,
            JsonSettings = Newtonsoft.Json.JsonConvert.SerializeObject(scannerSettings)
        };
        
        ScannerRepository.Insert(serializedScanner);
    }

    public void UpdateScannerInDatabase(TScanner scannerSettings)
    {
        var dbScanner = ScannerRepository.GetScannerByType(scannerSettings.Type);
        if (dbScanner == null)
        { 
            CreateScannerDefaults();

            dbScanner = ScannerRepository.GetScannerByType(scannerSettings.Type);
        }
        
        dbScanner.JsonSettings = Newtonsoft.Json.JsonConvert.SerializeObject(scannerSettings);
        
        ScannerRepository.Update(dbScanner);
    }
}
