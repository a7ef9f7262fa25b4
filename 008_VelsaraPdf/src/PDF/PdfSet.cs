/*
 * Base for building PDF documents: turns a context dictionary of font streams into Unicode
 * TrueType fonts and supplies localized strings. It owns one fixed document, the current page, and
 * the string appearance and layout options shared by all drawing code. A derived class calls
 * InitPage to add and size a page before drawing, because the padding properties read PdfPage. It
 * then saves the document to a caller's stream or to a new memory stream.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Threading;

using Velsara.Pdf.Constants;
using Velsara.Pdf.Resources;

using Xfinium.Pdf;
using Xfinium.Pdf.Graphics;
using Xfinium.Pdf.Graphics.Text;

namespace Velsara.Pdf.PDF
{
    public class PdfSet
    {
        public const string ArialStream = "arialStream";
        public const string ArialBoldStream = "arialBoldStream";
        public const string ArialNarrowStream = "arialNarrowStream";

        public const string CourierStream = "courierStream";
        public const string CourierBoldStream = "courierBoldStream";

        /// <summary>
        /// Caller's dictionary, kept by reference; font streams are read from it under the *Stream
        /// keys.
        /// </summary>
        protected readonly Dictionary<string, object> Context;

        public PdfUnicodeTrueTypeFont Arial;
        public PdfUnicodeTrueTypeFont ArialBold;
        public PdfUnicodeTrueTypeFont ArialNarrow;

        public readonly PdfFixedDocument PdfFixedDocument;

        public PdfPage PdfPage;

        public PdfStringAppearanceOptions StringApperance;
        public readonly PdfStringLayoutOptions StringLayout;

        private CultureInfo pdfCultureInfo;

        protected internal readonly LanguageTypeEnum Language;

        /// <summary>
        /// 5% of the page width; PdfPage has to be set by InitPage before this is read.
        /// </summary>
        protected virtual double AbsoluteSidePadding =>
            PdfPage.Width * 0.05f;

        protected double AbsoluteTopPadding =>
            PdfPage.Height * 0.033f;

        private ResourceManager pdfResourceManager;

        /// <summary>
        /// Returns a new renderer on each access.
        /// </summary>
        public BasicPdfRenderer BasicPdfRenderer => new BasicPdfRenderer();

        internal string HomeCurrencySymbol { get; set; }

        /// <summary>
        /// Falls back to the current culture on first read, and again after null is assigned.
        /// GetLocalizedString uses it for every resource lookup.
        /// </summary>
        public CultureInfo PdfCultureInfo
        {
            get => pdfCultureInfo ??= CultureInfo.CurrentCulture;
            set
            {
                if (pdfCultureInfo == value)
                {
                    return;
                }

                pdfCultureInfo = value;
            }
        }

        protected ResourceManager PdfResourceManager => pdfResourceManager ??= PdfStrings.ResourceManager;

        /// <summary>
        /// Adds empty-string entries for the two business-partner country keys when they are
        /// missing, which changes the passed dictionary. Context is assigned before the virtual
        /// LoadFonts call so overrides can read it. Language is assigned afterwards, so an override
        /// of LoadFonts still sees its default value.
        /// </summary>
        public PdfSet(Dictionary<string, object> context, LanguageTypeEnum language)
        {
            if (!context.ContainsKey("BusinessPartnerCountry"))
            {
                context.Add("BusinessPartnerCountry", string.Empty);
            }

            if (!context.ContainsKey("BusinessPartnerDeliveryCountry"))
            {
                context.Add("BusinessPartnerDeliveryCountry", string.Empty);
            }

            Context = context;

            LoadFonts();

            PdfFixedDocument = new PdfFixedDocument();

            StringApperance = new PdfStringAppearanceOptions();
            StringLayout = new PdfStringLayoutOptions();

            Language = language;
        }

        protected virtual void LoadFonts()
        {
            Arial = LoadArialFont(Context);
            ArialBold = LoadArialBoldFont(Context);
            ArialNarrow = LoadArialNarrowFont(Context);
        }

        /// <summary>
        /// Throws when the context is null, the key is missing, or the value is not a non-null
        /// Stream. The stream is disposed once the font has been built from it.
        /// </summary>
        protected PdfUnicodeTrueTypeFont LoadFont(Dictionary<string, object> context, string fontKey, double size)
        {
            if (context != null && context.ContainsKey(fontKey))
            {
                using (var stream = context[fontKey] as Stream)
                {
                    if (stream != null)
                    {
                        return new PdfUnicodeTrueTypeFont(stream, size, true);
                    }
                }
            }

            throw new Exception("Unable to load PDF font: " + fontKey + "!");
        }

        private PdfUnicodeTrueTypeFont LoadArialFont(Dictionary<string, object> context)
        {
            return LoadFont(context, ArialStream, 12);
        }

        private PdfUnicodeTrueTypeFont LoadArialBoldFont(Dictionary<string, object> context)
        {
            return LoadFont(context, ArialBoldStream, 12);
        }

        private PdfUnicodeTrueTypeFont LoadArialNarrowFont(Dictionary<string, object> context)
        {
            return LoadFont(context, ArialNarrowStream, 9);
        }

        /// <summary>
        /// Adds a new page and makes it current; earlier pages stay in the document. Then sets the
        /// page size and derives the culture-dependent values.
        /// </summary>
        protected void InitPage()
        {
            PdfPage = PdfFixedDocument.Pages.Add();

            SetPageSize(594.72, 841.68);
            
            SetPropertiesDependingOnCulture();
        }
        
        protected void SetPageSize(double width, double height)
        {
            PdfPage.Width = width;
            PdfPage.Height = height;
        }

        /// <summary>
        /// Returns true whenever Save finishes; an exception from Save is not caught and reaches
        /// the caller.
        /// </summary>
        public bool TrySaveAsFile(Stream stream)
        {
            PdfFixedDocument.Save(stream);

            return true;
        }

        /// <summary>
        /// The caller owns the returned MemoryStream.
        /// </summary>
        public Stream ExportAsPdf()
        {
            var ms = new MemoryStream();

            PdfFixedDocument.Save(ms);

            return ms;
        }

        public string GetLocalizedString(string resource)
        {
            return PdfResourceManager.GetString(resource, PdfCultureInfo);
        }

        /// <summary>
        /// Chooses the home currency by comparing the thread's UI culture with the cs-CZ comparison
        /// rules, not by PdfCultureInfo. The symbol text itself is still looked up in
        /// PdfCultureInfo.
        /// </summary>
        protected virtual void SetPropertiesDependingOnCulture()
        {
            HomeCurrencySymbol = Thread.CurrentThread.CurrentUICulture.CompareInfo.Equals(CultureInfo.GetCultureInfo("cs-CZ").CompareInfo)
                ? GetLocalizedString(nameof(PdfStrings.CzechCurrencySymbol))
                : GetLocalizedString(nameof(PdfStrings.EuCurrencyCode));
        }
    }
}
