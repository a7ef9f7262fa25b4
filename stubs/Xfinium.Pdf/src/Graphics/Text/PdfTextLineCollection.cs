// Stand-in for Xfinium.Pdf's PdfTextLineCollection: the lines a string wrapped into.
using System.Collections.Generic;

namespace Xfinium.Pdf.Graphics.Text
{
    public class PdfTextLineCollection
    {
        private readonly IList<string> lines;

        internal PdfTextLineCollection(IList<string> lines)
        {
            this.lines = lines;
        }

        public int Count => lines.Count;

        public string this[int index] => lines[index];
    }
}
