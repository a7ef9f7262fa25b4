/*
 * Keeps the loaded broadcast and camera scanners, each created through its scanner service on
 * first access. The constructor subscribes to change events. A change drops the cached scanner so
 * the next access reloads it, and a broadcast change also publishes ScannerBroadcastChanged.
 */
namespace ralsaLio.Services.Scanner;

using Events;
using Models.Scanners;
using Providers;
using Utils.Attributes;

[IocRegisterIncludingInterfacesAsSingleton]
public class ScannerCache
{
    private BroadcastScanner broadcastScanner;
    private CameraScanner cameraScanner;
    
    public BroadcastScanner BroadcastScanner => broadcastScanner ?? (broadcastScanner = ContainerProvider.Resolve<BroadcastScannerService>().GetOrCreateScanner());
    public CameraScanner CameraScanner => cameraScanner ?? (cameraScanner = ContainerProvider.Resolve<CameraScannerService>().GetOrCreateScanner());

    public ScannerCache()
    {
        EventSystem.Subscribe<BroadcastScannerSettingsChanged>(OnBroadcastScannerChanged);
        EventSystem.Subscribe<CameraScannerChangedEvent>(OnCameraScannerChanged);
    }

    private void OnBroadcastScannerChanged()
    {
        broadcastScanner = null;
        EventSystem.Publish<ScannerBroadcastChanged>();
    }
    
    private void OnCameraScannerChanged()
    {
        cameraScanner = null;
    }
}
