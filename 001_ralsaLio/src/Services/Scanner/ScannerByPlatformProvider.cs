/*
 * Tells callers which scanners and scanner types the current platform supports. Android gets the
 * broadcast and camera scanners and every ScannerTypeEnum value, while iOS and UWP get only the
 * camera. Scanner instances come from the lazily resolved ScannerCache, and any other platform
 * throws NotImplementedException.
 */
namespace ralsaLio.Services.Scanner;

using System.Collections.Generic;
using Constants;
using Models.Scanners;
using Providers;
using Utils.Attributes;
using Xamarin.Forms;

[IocRegisterIncludingInterfacesAsSingleton]
public class ScannerByPlatformProvider
{
    private ScannerCache scannerCache;
    
    /// <summary>
    /// Resolved once on first use; the cache itself keeps the scanner instances current.
    /// </summary>
    public ScannerCache ScannerCache => scannerCache ?? (scannerCache = ContainerProvider.Resolve<ScannerCache>());

    public List<IScanner> GetScannerListByPlatform() =>
        Device.RuntimePlatform switch
        {
            Device.Android => new List<IScanner> { ScannerCache.BroadcastScanner, ScannerCache.CameraScanner },
            Device.iOS => new List<IScanner> { ScannerCache.CameraScanner },
            Device.UWP => new List<IScanner> { ScannerCache.CameraScanner },
            _ => throw new System.NotImplementedException()
        };

    public List<ScannerTypeEnum> GetScannerTypeListByPlatform() =>
        Device.RuntimePlatform switch
        {
            Device.Android => Velsara.Common.Util.EnumHelper.GetEnumValuesAsList<ScannerTypeEnum>(),
            Device.iOS => new List<ScannerTypeEnum> { ScannerTypeEnum.Camera },
            Device.UWP => new List<ScannerTypeEnum> { ScannerTypeEnum.Camera },
            _ => throw new System.NotImplementedException()
        };
}
