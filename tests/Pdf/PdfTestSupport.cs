using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace ralsaLio.Tests.Pdf
{
    /// <summary>
    /// Font streams the way the platform export service hands them over (Liberation, metric
    /// twins of Arial and Courier, from Debian's fonts-liberation), and the text of a PDF read
    /// back with pdftotext (poppler-utils).
    /// </summary>
    internal static class PdfTestSupport
    {
        private const string FontDirectory = "/usr/share/fonts/truetype/liberation/";

        internal static Dictionary<string, object> Context()
        {
            return new Dictionary<string, object>
            {
                ["arialStream"] = File.OpenRead(FontDirectory + "LiberationSans-Regular.ttf"),
                ["arialBoldStream"] = File.OpenRead(FontDirectory + "LiberationSans-Bold.ttf"),
                ["arialNarrowStream"] = File.OpenRead(FontDirectory + "LiberationSansNarrow-Regular.ttf"),
                ["courierStream"] = File.OpenRead(FontDirectory + "LiberationMono-Regular.ttf"),
                ["courierBoldStream"] = File.OpenRead(FontDirectory + "LiberationMono-Bold.ttf"),
                ["UserFullName"] = string.Empty
            };
        }

        internal static string ReadText(Stream pdf, bool layout = true)
        {
            var path = Path.GetTempFileName();
            pdf.Position = 0;
            using (var file = File.Create(path))
            {
                pdf.CopyTo(file);
            }

            var process = Process.Start(new ProcessStartInfo("pdftotext", (layout ? "-layout " : string.Empty) + path + " -")
            {
                RedirectStandardOutput = true
            });
            var text = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            File.Delete(path);
            return text;
        }
    }
}
