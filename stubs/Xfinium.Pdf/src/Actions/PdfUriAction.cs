// Stand-in for Xfinium.Pdf's PdfUriAction: opens a web address.
namespace Xfinium.Pdf.Actions
{
    public class PdfUriAction
    {
        public string URI { get; set; }
    }
}
