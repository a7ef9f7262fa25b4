/*
 * Registers the table print-data generator in the shared dependency container, mapped to its own
 * concrete type, so it can be resolved later.
 */
using Velsara.Common.Util;
using Velsara.Print.TextFormatting.Tables;

namespace Velsara.Print
{
    public static class AlredorPrintInitialization
    {
        public static void RegisterTypesToDependencyInjectionContainer()
        {
            AlredorDependencyContainerProvider.Container.RegisterType<PrintableTablePrintDataGenerator, PrintableTablePrintDataGenerator>();
        }
    }
}
