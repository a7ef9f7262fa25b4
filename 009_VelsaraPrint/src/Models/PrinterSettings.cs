namespace Velsara.Print.Models
{
    /// <summary>
    /// Class represents a printer settings data object - printer settings
    /// </summary>
    public class PrinterSettings
    {
        /// <summary>
        /// Settings that control the byte stream. NumberOfCharsPrintedOnRow sets the line width
        /// used for padding and wrapping. NumberOfAppendedLines sets the blank lines fed at the
        /// end.
        /// </summary>
        public int SelectedPrinterType { get; set; }
        public bool IsPrintedWithoutDiacritic { get; set; }
        public int NumberOfCharsPrintedOnRow { get; set; }
        public int NumberOfAppendedLines { get; set; }
        public bool IsPaperCut { get; set; }
        public bool IsCashDrawerOpened { get; set; }
    }
}
