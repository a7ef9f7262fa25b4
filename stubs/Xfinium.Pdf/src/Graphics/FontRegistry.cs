// Part of the Xfinium.Pdf stand-in: serves the fonts read from streams to PdfSharpCore, each
// under a family name made from its content, so the same font file loaded again is shared.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

using PdfSharpCore.Fonts;

namespace Xfinium.Pdf.Graphics
{
    internal sealed class FontRegistry : IFontResolver
    {
        private static readonly object Sync = new object();
        private static readonly Dictionary<string, byte[]> Fonts = new Dictionary<string, byte[]>();
        private static bool installed;

        public string DefaultFontName => null;

        internal static string Register(byte[] fontData)
        {
            string name;
            using (var sha = SHA1.Create())
            {
                name = "Font" + BitConverter.ToString(sha.ComputeHash(fontData)).Replace("-", string.Empty);
            }

            lock (Sync)
            {
                if (!Fonts.ContainsKey(name))
                {
                    Fonts.Add(name, fontData);
                }

                if (!installed)
                {
                    GlobalFontSettings.FontResolver = new FontRegistry();
                    installed = true;
                }
            }

            return name;
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            lock (Sync)
            {
                return Fonts.ContainsKey(familyName) ? new FontResolverInfo(familyName) : null;
            }
        }

        public byte[] GetFont(string faceName)
        {
            lock (Sync)
            {
                return Fonts.TryGetValue(faceName, out var data) ? data : null;
            }
        }
    }
}
