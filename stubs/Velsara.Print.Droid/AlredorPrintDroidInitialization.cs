// Stands in for Velsara.Print.Droid's AlredorPrintDroidInitialization, which registered the Android
// print service; here the service prints over TCP, its system printer writes PDF files to a folder,
// and it has no Bluetooth, USB or Android print dialog.
using Velsara.Common.Util;
using Velsara.Print.Interfaces;

namespace Velsara.Print.Droid
{
    public static class AlredorPrintDroidInitialization
    {
        /// <summary>
        /// The system printer writes to <paramref name="pdfFolder"/> and draws receipts with the
        /// given monospaced TrueType fonts.
        /// </summary>
        public static void RegisterTypesToDependencyInjectionContainer(string pdfFolder, string monospaceFontPath, string monospaceBoldFontPath)
        {
            PrintService.PdfFolder = pdfFolder;
            PrintService.MonospaceFontPath = monospaceFontPath;
            PrintService.MonospaceBoldFontPath = monospaceBoldFontPath;
            AlredorDependencyContainerProvider.Container.RegisterType<IPrintService, PrintService>();
        }
    }
}
