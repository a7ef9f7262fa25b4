/*
 * Sends a support report with one zip attachment. Initialize must run first: it takes the platform
 * file service and picks random names for the temp folder and the zip. While the base class sends,
 * the code writes JSON dumps of app and device info into the temp folder. When a database is
 * requested, it also writes app properties and a copy of the company database. It then zips the
 * folder and attaches the zip as Base64. FinalizeSendData deletes the temp folder and the zip
 * afterwards, whether or not sending succeeded.
 */
using ralsaLio.AppProperties;
using ralsaLio.Database;
using ralsaLio.Database.Providers.ConnectionProviders;
using ralsaLio.Database.Providers;
using ralsaLio.Providers;
using ralsaLio.Services;
using ralsaLio.ServiceBox.Data;
using ralsaLio.ServiceBox.XmlRequest;
using ralsaLio.Utils;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ralsaLio.ServiceBox.Service
{
    public class ServiceBoxService : ServiceBoxServiceBase<ServiceBoxDataContainer, ServiceBoxXmlRequest>
    {
        private const string AppInfoFileName = "appinfo.txt";
        private const string DeviceInfoFileName = "deviceinfo.txt";
        private const string PropertiesFileName = "properties.txt";

        private IFileService FileService { get; set; }
        private string ZipPath { get; set; }
        /// <summary>
        /// Read when the attachment is built, so the name sent reflects AttachDatabase at that
        /// moment, not the random local file name.
        /// </summary>
        private string ZipFileName
        {
            get
            {
                return DataContainer.AttachDatabase ?
                    "DATA.ZIP" :
                    "INFO.ZIP";
            }
        }
        private string ZipTempFileName { get; set; }
        private string TempSubdir { get; set; }
        private string TempDir { get; set; }

        public override void Initialize(ServiceBoxDataContainer dataContainer)
        {
            base.Initialize(dataContainer);

            FileService = DependencyService.Get<IFileService>();

            // Fresh GUIDs, in 32-hex-digit "N" format, keep the temp folder and the zip of one
            // instance apart from those of any other instance.
            ZipTempFileName = $"{Guid.NewGuid():N}.zip";
            TempSubdir = Guid.NewGuid().ToString("N");
            // ZipFile below receives TempPath and TempSubdir separately, so the two must stay
            // consistent with TempDir.
            TempDir = Path.Combine(FileService.TempPath, TempSubdir);
        }

        protected override async Task FillDataContainerWithAdditionalData()
        {
            // Get the zip file
            ZipPath = await CreateZipFile();

            // Put the zip file to the data container
            DataContainer.Files = new System.Collections.Generic.List<ServiceBoxFile>
            {
                await GetServiceBoxFile(ZipPath)
            };
        }

        /// <summary>
        /// Each step is guarded. If zipping threw, ZipPath is still null and only the folder is
        /// removed.
        /// </summary>
        protected override void FinalizeSendData()
        {
            if (!string.IsNullOrEmpty(TempDir))
            {
                FileService.DeleteDir(TempDir);
            }

            if (!string.IsNullOrEmpty(ZipPath))
            {
                FileService.DeleteFromPath(ZipPath);
            }
        }

        #region Body

        /// <summary>
        /// All files must be written into TempDir before the zip call, because the zip covers the
        /// whole subfolder.
        /// </summary>
        private async Task<string> CreateZipFile()
        {
            await CreateTextInfoFile(AppInfo.Instance, AppInfoFileName);
            await CreateTextInfoFile(DeviceInfo.Instance, DeviceInfoFileName);
            if (DataContainer.AttachDatabase)
            {
                await CreateTextInfoFile(ApplicationProperty.ApplicationProperties, PropertiesFileName);
                CopyDatabaseFile();
            }

            return await FileService.ZipFile(
                FileService.TempPath, TempSubdir,
                FileService.TempPath, ZipTempFileName, null, false);
        }

        private async Task CreateTextInfoFile(object data, string fileName)
        {
            var json = JsonConvert.SerializeObject(data);

            await FileService.SaveDataAsFile(
                fileName,
                json,
                TempDir,
                Encoding.UTF8.WebName);
        }

        /// <summary>
        /// Vacuums the company database, then closes the shared connection while the file is
        /// copied, overwriting any earlier copy. The finally block reopens the connection even when
        /// the copy throws. A failure in Vacuum happens before the close, so the connection is left
        /// as it was.
        /// </summary>
        private void CopyDatabaseFile()
        {
            var path = ContainerProvider.Resolve<IActiveDatabasePathProvider<ICompanyDatabase>>().Path;
            var provider = ContainerProvider.Resolve<ISingletonConnectionProvider<ICompanyDatabase>>();

            provider.GetConnection().Vacuum();
            try
            {
                provider.Close();
                FileService.CopyFile(path, Path.Combine(TempDir, Path.GetFileName(path)), true);
            }
            finally
            {
                provider.EnsureOpenedConnection();
            }
        }

        private async Task<ServiceBoxFile> GetServiceBoxFile(string filePath)
        {
            // The local zip has a random name, but the attachment is named DATA.ZIP or INFO.ZIP.
            var fileName = ZipFileName;
            var fileData = await FileService.ConvertFileToBase64String(filePath);

            return new ServiceBoxFile(fileName, fileData);
        }

        #endregion
    }
}
