/*
 * Packs diagnostic files into a zip and sends it, together with the form data, as one XML envelope
 * request, then deletes the temporary files. The constructor picks a fresh temporary subdirectory
 * and zip name. SendData calls CreateZipFile, which writes JSON info files into that subdirectory,
 * plus properties and a database copy when the database is attached, and zips them. The zip is
 * then read back as Base64 and set as ServiceBoxData.Files before the request is built. A response
 * must arrive within 60 seconds, and an unsuccessful result is thrown as an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Utils;
using Newtonsoft.Json;
using Velsara.Common.Extensions;
using Velsara.Common.Interfaces;
using Velsara.Common.Util;
using Xamarin.Forms;

namespace ralsaLio.ServiceBox
{
    internal class ServiceBoxService
    {
        #region Constants

        private const string AppInfoFileName = "appinfo.txt";
        private const string DeviceInfoFileName = "deviceinfo.txt";
        private const string PropertiesFileName = "properties.txt";

        #endregion

        #region Properties

        private IFileService FileService { get; }

        private ServiceBoxDataContainer ServiceBoxData { get; }

        private bool AttachDatabase { get; }

        /// <summary>
        /// This is the file name sent to the server. It does not depend on the GUID-based name the
        /// zip has on disk.
        /// </summary>
        private string ZipFileName => AttachDatabase ? "DATA.ZIP" : "INFO.ZIP";

        private string ZipTempFileName { get; }

        private string TempSubdir { get; }

        private string TempDir { get; }

        #endregion

        #region Constructor

        internal ServiceBoxService(ServiceBoxDataContainer serviceBoxData, bool attachDatabase)
        {
            ServiceBoxData = serviceBoxData;
            AttachDatabase = attachDatabase;
            FileService = DependencyService.Get<IFileService>();
            // The zip and the subdirectory get separate GUIDs, so instances do not share temporary
            // paths.
            ZipTempFileName = $"{Guid.NewGuid():N}.zip";
            TempSubdir = Guid.NewGuid().ToString("N");
            TempDir = Path.Combine(FileService.TempPath, TempSubdir);
        }

        #endregion

        #region Methods

        internal async Task SendData()
        {
            // All the work runs on a pool thread, and any exception reaches the caller through the
            // awaited task.
            await Task.Run(async () =>
            {
                // zipPath stays null until the zip is created, so the finally block skips deleting
                // it when zipping fails.
                string zipPath = null;
                try
                {
                    zipPath = await CreateZipFile();
                    ServiceBoxData.Files = new List<ServiceBoxFile>
                    {
                        await GetServiceBoxFile(zipPath)
                    };
                    var request = new ServiceBoxServerRequest(new ServiceBoxXmlRequest(ServiceBoxData));

                    var cancellationTokenSource = new CancellationTokenSource();
                    // The request races a 60000 ms (60 second) delay, and whichever task finishes
                    // first decides the outcome.
                    var getResponseTask = request.GetResponse(CancellationToken.None);
                    var timeoutTask = Task.Delay(60000, cancellationTokenSource.Token);
                    if (await Task.WhenAny(getResponseTask, timeoutTask) == timeoutTask)
                    {
                        // On timeout the still-running request task is handed to
                        // IgnoreErrorsUntilCompleted and is not awaited here.
                        getResponseTask.IgnoreErrorsUntilCompleted();
                        throw new ServiceBoxException(Strings.ServiceBoxTimeouted);
                    }
                    var response = await getResponseTask;
                    // Cancelling the token ends the pending delay once the response has arrived.
                    cancellationTokenSource.Cancel();

                    var serviceBoxresponse = new ServiceBoxResponse(response);
                    var result = serviceBoxresponse.GetResult();
                    if (!result.Success)
                    {
                        // A result that reports failure becomes a plain Exception carrying the
                        // server's error message.
                        throw new Exception(result.ErrorMessage);
                    }
                }
                finally
                {
                    // The finally block runs on success, on timeout and on failure, removing the
                    // subdirectory and then the zip.
                    if (!string.IsNullOrEmpty(TempDir))
                    {
                        FileService.DeleteDir(TempDir);
                    }
                    if (!string.IsNullOrEmpty(zipPath))
                    {
                        FileService.DeleteFromPath(zipPath);
                    }
                }
            });
        }

        private async Task<string> CreateZipFile()
        {
            // App info and device info are written on every call. Properties and the database copy
            // are added only when AttachDatabase is set.
            await CreateTextInfoFile(AppInfo.Instance, AppInfoFileName);
            await CreateTextInfoFile(DeviceInfo.Instance, DeviceInfoFileName);

            if (AttachDatabase)
            {
                await CreateTextInfoFile(Constants.ApplicationProperty.ApplicationProperties, PropertiesFileName);
                CopyDatabaseFile();
            }

            // The archive is written to TempPath, outside the subdirectory being zipped, so it
            // never contains itself.
            var zip = await FileService.ZipFile(FileService.TempPath, TempSubdir, FileService.TempPath, ZipTempFileName);
            return zip;
        }

        private async Task CreateTextInfoFile(object data, string fileName)
        {
            var json = JsonConvert.SerializeObject(data);
            // The JSON is passed through the resolved IStringEncoder with the UTF-8 web name
            // before it is saved under TempDir.
            var content = AlredorDependencyContainerProvider.Container.Resolve<IStringEncoder>().EncodeString(json, Encoding.UTF8.WebName);
            await FileService.SaveDataAsFile(fileName, content, TempDir);
        }

        private void CopyDatabaseFile()
        {
            //file which is used to connect to DB needs to be closed
            var dbProvider = DependencyService.Get<SqliteConnectionProviderBase>();
            var dbConnection = dbProvider.GetConnection();
            if (dbConnection != null)
            {
                // Vacuum runs while the connection is still open, and Close follows so the file
                // can be copied.
                dbConnection.Vacuum();
                dbConnection.Close();
            }
            var dbPath = dbProvider.GetDatabasePath();
            // The copy keeps the database's file name and overwrites any existing file in TempDir.
            FileService.CopyFile(dbPath, Path.Combine(TempDir, Path.GetFileName(dbPath)), true);
        }

        private async Task<ServiceBoxFile> GetServiceBoxFile(string filePath)
        {
            var data = await FileService.ConvertFileToBase64String(filePath);
            // The Base64 zip content is labelled with ZipFileName, not with its temporary disk
            // name.
            return new ServiceBoxFile(ZipFileName, data);
        }

        #endregion
    }
}
