// Stands in for Velsara.Print.Droid's AlredorPrintDroidInitialization, which registered the Android
// print service; here the service prints over TCP and has no Bluetooth, USB or Android printing.
using Velsara.Common.Util;
using Velsara.Print.Interfaces;

namespace Velsara.Print.Droid
{
    public static class AlredorPrintDroidInitialization
    {
        public static void RegisterTypesToDependencyInjectionContainer()
        {
            AlredorDependencyContainerProvider.Container.RegisterType<IPrintService, PrintService>();
        }
    }
}
