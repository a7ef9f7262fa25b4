/*
 * Export targets: preview, share, print or PDF export, numbered 0 to 3.
 */
namespace ralsaLio.Constants
{
    public enum ExportTypeEnum
    {
        Preview,
        Share,
        Print,
        PdfExport,
    }
}
