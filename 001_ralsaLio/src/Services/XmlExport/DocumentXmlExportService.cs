/*
 * Exports documents to an XML file and offers to share it. It serializes the documents on the
 * thread pool, then saves only the first resulting XML document under the given file name inside a
 * storage-permission wrapper. It reports the saved path in a dialog whose Share choice hands the
 * file to external storage.
 */
using ralsaLio.Models.Documents;
using ralsaLio.Providers;
using ralsaLio.Utils;
using ralsaLio.Utils.Attributes;
using ralsaLio.Xml.SerializationServices.Documents;
using Velsara.Common.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Unity;
using Xamarin.Forms;
using Resources = ralsaLio.Resources.Strings;

namespace ralsaLio.Services.XmlExport
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    public class DocumentXmlExportService<TDocument, TDocumentItem> : IDocumentXmlExportService<TDocument, TDocumentItem>
        where TDocument : DocumentBase<TDocumentItem>, new()
        where TDocumentItem : DocumentItemBase, new()
    {
        public async Task ExportDocumentToXml(List<TDocument> documents, string fileName, Dictionary<Guid, List<TDocumentItem>> documentItems = null)
        {
            List<XDocument> xDocuments = null;

            await Task.Run(() =>
             {
                 // The documents and the optional items keyed by document id are serialized here;
                 // only the first XML document in the result gets saved.
                 xDocuments = ContainerProvider.Resolve<IDocumentXmlSerializationService<TDocument, TDocumentItem>>()
                                               .GetXmlDocuments(documents, documentItems, false)
                                               .ToList();
             });

            var fileService = DependencyService.Get<IFileService>();

            string resultPath = null;
            await Task.Run(async () =>
            {
                // A null or empty result path means the file was not saved, which later skips both
                // the dialog and the share step.
                resultPath = await PermissionContainer.DoInStoragePermissionContainer(() => fileService.SaveXmlAsFile(fileService.XmlPath, fileName, xDocuments.First()));
            });

            var fileNamePreview = resultPath;
            if (Device.RuntimePlatform == Device.iOS)
            {
                // On iOS the dialog shows only the file name instead of the full path.
                fileNamePreview = Path.GetFileName(resultPath);
            }

            var result = !string.IsNullOrEmpty(resultPath);

            var shareFile = result;
            if (result)
            {
                // The dialog returns true for Ok, so choosing Share is what turns sharing on.
                var isOkClicked = await DependencyService.Get<IDialogService>().ShowReversedDialog(Resources.Strings.Notification, string.Format(Resources.Strings.XmlFileSavedAs, fileNamePreview), Resources.Strings.Ok, Resources.Strings.Share);
                shareFile = !isOkClicked;
            }

            // Sharing happens only when the save succeeded and the user chose Share.
            if (shareFile)
            {
                await DependencyService.Get<IExternalStorageService>().ExportXml(resultPath);
            }
        }
    }
}
