/*
 * Produces PDFs on Android and then either shares them or opens them in a viewer. ExportAsPdf
 * hands rendering and saving to the base class's SaveAsPdf and turns the returned path into a
 * content URI for the share or view step. The protected overrides supply the target path, the font
 * streams and user name, and the actual file write used by ExportServiceBase. Fonts are copied
 * once from the app assets into a Fonts folder in the personal directory, so that each can be
 * opened as an ordinary file stream.
 */
using ralsaLio.Constants;
using ralsaLio.Droid.Utils;
using ralsaLio.Exceptions;
using ralsaLio.Models;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Utils;

using Plugin.CurrentActivity;

using Velsara.Common.Util;
using Velsara.Pdf.PDF;

using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

using Xamarin.Forms;

using Environment = System.Environment;
using Platform = Android.App.Application;

namespace ralsaLio.Droid.Services
{
    public class DroidExportService : ExportServiceBase, IExportService
    {
        private const string PdfDataType = "application/pdf";

        public async Task ExportAsPdf(IPrintable printable, bool useTempDir, bool share, IPdfPrinter printer)
        {
            string pdfPath = await base.SaveAsPdf(printable, useTempDir, printer);

            // A null or empty path ends the export without sharing or opening anything.
            if (string.IsNullOrEmpty(pdfPath))
            {
                return;
            }

            // The share and view targets receive a content URI from DroidFileService, not the raw
            // file path.
            Android.Net.Uri pdfUri = DroidFileService.GetContentUri(pdfPath);

            if (share)
            {
                SharePdf(pdfUri, printable.GetSharePdfEmailContainer(pdfPath));
            }
            else
            {
                ShowPdf(pdfUri);
            }
        }

        public Task SendPdfViaEmail(IPrintable printable, IPdfPrinter printer)
        {
            throw new NotImplementedException();
        }

        protected override Task<Dictionary<string, object>> CreateDictionary(string userFullName, PrintFormat printFormat)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();

            // The Fonts folder is created on first use; later calls find it and skip creation.
            string fontDirPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Fonts");
            if (!Directory.Exists(fontDirPath))
            {
                Directory.CreateDirectory(fontDirPath);
            }
            // Format80 opens three Arial font files and Format57 two Courier Prime Sans files
            // under fixed dictionary keys; any other format throws NotImplementedException before
            // the user name is added.
            if (printFormat == PrintFormat.Format80)
            {
                string arialPath = GetFontPath("arial.ttf", fontDirPath);
                string arialBoldPath = GetFontPath("arialBold.ttf", fontDirPath);
                string arialNarrowPath = GetFontPath("arialNarrow.ttf", fontDirPath);
                Stream arialStream = new FileStream(arialPath, FileMode.Open, FileAccess.Read, FileShare.Read);
                Stream arialBoldStream = new FileStream(arialBoldPath, FileMode.Open, FileAccess.Read, FileShare.Read);
                Stream arialNarrowStream = new FileStream(arialNarrowPath, FileMode.Open, FileAccess.Read, FileShare.Read);

                parameters.Add("arialStream", arialStream);
                parameters.Add("arialBoldStream", arialBoldStream);
                parameters.Add("arialNarrowStream", arialNarrowStream);
            }
            else if (printFormat == PrintFormat.Format57)
            {
                string courierPath = GetFontPath("Courier-Prime-Sans.ttf", fontDirPath);
                string courierBoldPath = GetFontPath("Courier-Prime-Sans-Bold.ttf", fontDirPath);
                Stream courierStream = new FileStream(courierPath, FileMode.Open, FileAccess.Read, FileShare.Read);
                Stream courierBoldStream = new FileStream(courierBoldPath, FileMode.Open, FileAccess.Read, FileShare.Read);

                parameters.Add("courierStream", courierStream);
                parameters.Add("courierBoldStream", courierBoldStream);
            }
            else
            {
                throw new NotImplementedException();
            }

            // The user name is added for every supported format, after the font streams.
            parameters.Add("UserFullName", userFullName);

            return Task.FromResult(parameters);
        }

        private string GetFontPath(string fontName, string fontDirPath)
        {
            Android.Content.Context context = CrossCurrentActivity.Current.Activity;
            Android.Content.Res.AssetManager assets = context.Assets;
            string arialPath = Path.Combine(fontDirPath, fontName);
            // The asset is copied only when the file is missing, so later exports reuse the
            // existing copy and never refresh it from the assets.
            if (!File.Exists(arialPath))
            {
                Stream arial = assets.Open(fontName);
                using (FileStream fs = File.OpenWrite(arialPath))
                {
                    arial.CopyTo(fs);
                }
            }

            return arialPath;
        }

        protected override async Task<string> SaveAsPdf(string pdfPath, PdfSet pdfSet)
        {
            // When a file with this name already exists, the file service may change the path
            // using the ({0}) suffix pattern; the adjusted path is the one written and returned.
            pdfPath = await DependencyService.Get<IFileService>().AddSuffixIfFileExists(pdfPath, "({0})");

            // GetDirectoryName can return null for a root path, so null is replaced with an empty
            // string before the existence check.
            string pdfDir = Path.GetDirectoryName(pdfPath) ?? string.Empty;
            if (!Directory.Exists(pdfDir))
            {
                Directory.CreateDirectory(pdfDir);
            }

            using (Stream stream = new FileStream(pdfPath, FileMode.Create))
            {
                // The path is returned only when TrySaveAsFile succeeds; a false result becomes a
                // Java IOException carrying the localized failure text.
                if (pdfSet.TrySaveAsFile(stream))
                {
                    //Make file visible if user connects his device to some pc

                    Android.Media.MediaScannerConnection.ScanFile(Platform.Context, new string[] { pdfPath }, null, null);
                    return pdfPath;
                }

                throw new Java.IO.IOException(Strings.ExportPdfFailed);
            }
        }

        private void SharePdf(Android.Net.Uri pdfUri, EmailContainer emailContainer)
        {
            ShareHelper.Share(pdfUri, PdfDataType, emailContainer);
        }

        private void ShowPdf(Android.Net.Uri pdfUri)
        {
            Android.Content.Intent intente = new Android.Content.Intent(Android.Content.Intent.ActionView);

            intente.SetDataAndType(pdfUri, PdfDataType);
            // NewTask starts the viewer in its own task, GrantReadUriPermission lets it read the
            // content URI, and NoHistory with ClearWhenTaskReset keep it from lingering in the
            // history.
            intente.SetFlags(Android.Content.ActivityFlags.NewTask | Android.Content.ActivityFlags.NoHistory | Android.Content.ActivityFlags.ClearWhenTaskReset | Android.Content.ActivityFlags.GrantReadUriPermission);

            try
            {
                CrossCurrentActivity.Current.Activity.StartActivity(intente);
            }
            catch (Android.Content.ActivityNotFoundException)
            {
                // When no installed app can display PDFs, the Android exception is turned into the
                // app's own exception type for callers.
                throw new NoPdfApplicationAvailableException();
            }
        }

        protected override string GetPdfFilePath(string fileName, bool useTempDir)
        {
            DroidFileService fileService = new DroidFileService();
            // useTempDir chooses the file service's temp folder over its PDF folder; only the
            // folder changes and the given file name is kept.
            return Path.Combine(useTempDir ? fileService.TempPath : fileService.PdfPath, fileName);
        }
    }
}
