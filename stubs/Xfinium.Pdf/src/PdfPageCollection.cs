// Stand-in for Xfinium.Pdf's page collection of a PdfFixedDocument (Add and Count).
using System.Collections;
using System.Collections.Generic;

namespace Xfinium.Pdf
{
    public class PdfPageCollection : IEnumerable<PdfPage>
    {
        private readonly List<PdfPage> pages = new List<PdfPage>();

        public int Count => pages.Count;

        /// <summary>
        /// Appends a new A4 portrait page and returns it.
        /// </summary>
        public PdfPage Add()
        {
            var page = new PdfPage();
            pages.Add(page);
            return page;
        }

        public IEnumerator<PdfPage> GetEnumerator() => pages.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
