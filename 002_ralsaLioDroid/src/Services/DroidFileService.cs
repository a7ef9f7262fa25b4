/*
 * Performs the app's Android file work: writing and reading XML, deleting, zipping and unzipping
 * with an optional password, copying picked files into a temp folder, and copying, listing and
 * pruning files in storage-access-framework tree URIs through DocumentFile. DocumentsPath comes
 * from FileStorageHelper, and the XML, PDF and package folders sit under it, while TempPath lies
 * in the current activity's cache directory. Files written or deleted in shared storage are passed
 * to MediaScannerConnection.ScanFile so the media index follows the change. Most members read
 * CrossCurrentActivity.Current.Activity, so a current activity must exist when they run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.Content;
using Android.Media;
using AndroidX.Core.Content;
using AndroidX.DocumentFile.Provider;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

using ralsaLio.Constants;
using ralsaLio.Droid.Utils;
using ralsaLio.Exceptions;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Utils;

using Velsara.Common.Droid.Utils;
using Velsara.Common.Extensions;

using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

using Application = Android.App.Application;
using Encoding = System.Text.Encoding;
using Environment = Android.OS.Environment;
using File = System.IO.File;
using Uri = Android.Net.Uri;

namespace ralsaLio.Droid.Services
{
    public class DroidFileService : FileServiceBase, IFileService
    {
        /// <summary>
        /// The path is recomputed on every access, and the xml, pdf and balicky subfolders are
        /// combined onto it the same way.
        /// </summary>
        public string DocumentsPath => FileStorageHelper.GetExternalStorageDocumentsPath();
        public string XmlPath => Path.Combine(DocumentsPath, "xml");

        /// <summary>
        /// Needs a current activity. CopyFileToTempDir creates this folder before writing into it.
        /// </summary>
        public override string TempPath => Path.Combine(Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.CacheDir.AbsolutePath, "temp");

        internal string PdfPath => Path.Combine(DocumentsPath, "pdf");
        internal string PackagePath => Path.Combine(DocumentsPath, "balicky");

        #region Xml

        /// <summary>
        /// xDocument must carry a declaration naming an encoding, because Encoding.GetEncoding
        /// reads Declaration.Encoding before anything is written. FileMode.CreateNew makes the call
        /// throw IOException if the file already exists instead of overwriting it.
        /// </summary>
        public async Task<string> SaveXmlAsFile(string outputDir, string fileName, XDocument xDocument)
        {
            CreateDirectory(outputDir);

            string filePath = Path.Combine(outputDir, fileName);
            // Characters the declared encoding cannot represent go to DroidEncoderFallback;
            // decoding uses the standard replacement fallback.
            using (var sw = new StreamWriter(File.Open(filePath, FileMode.CreateNew), Encoding.GetEncoding(xDocument.Declaration.Encoding, new DroidEncoderFallback(), DecoderFallback.ReplacementFallback)))
            {
                // XDocument.ToString leaves out the declaration, so the declaration is written
                // first, then a newline, then the body followed by trailing spaces.
                sw.Write(xDocument.Declaration?.ToString() + System.Environment.NewLine + xDocument?.ToString() + "            ");
            }

            // Registers the new file with the media scanner so it appears to other apps without a
            // device rescan.
            Android.Media.MediaScannerConnection.ScanFile(Application.Context, new string[] { filePath }, null, null);
            return filePath;
        }

        public XDocument LoadXmlFromFile(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException();
            }

            // The text is decoded as windows-1250 whatever the declaration says; this StreamReader
            // constructor still lets a byte-order mark override that choice.
            using (var sr = new StreamReader(path, Encoding.GetEncoding("windows-1250")))
            {
                return XDocument.Load(sr);
            }
        }

        public List<XDocument> LoadXmlsFromDir(string path)
        {
            if (!Directory.Exists(path))
            {
                throw new DirectoryNotFoundException();
            }

            // Only *.xml files directly in the folder are loaded; one unreadable file throws and
            // no list is returned.
            return Directory.GetFiles(path, "*.xml", SearchOption.TopDirectoryOnly).ToList().Select(LoadXmlFromFile).ToList();
        }

        #endregion

        #region Delete

        /// <summary>
        /// fileName is resolved relative to DocumentsPath; a missing file is silently ignored by
        /// DeleteFromPath.
        /// </summary>
        public void Delete(string fileName)
        {
            var filePath = Path.Combine(DocumentsPath, fileName);
            DeleteFromPath(filePath);
        }

        public void DeleteFromPath(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
                Android.Media.MediaScannerConnection.ScanFile(Application.Context, new string[] { path }, null, null);
            }
        }

        /// <summary>
        /// Deletes the whole tree recursively; a missing directory is a no-op and, unlike file
        /// deletion, no media scan follows.
        /// </summary>
        public void DeleteDir(string path)
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }

        #endregion

        #region Zip

        /// <summary>
        /// path plus fileName may name a single file or a directory; a directory is zipped with all
        /// nested files, and a path that is neither throws FileNotFoundException.
        /// </summary>
        public async Task<string> ZipFile(string path, string fileName, string outputDir, string zipFileName, string password, bool useAes)
        {
            string inputPath = Path.Combine(path, fileName);
            var isDir = Directory.Exists(inputPath);

            if (!File.Exists(inputPath) && !isDir)
            {
                throw new FileNotFoundException($"Nelze provést zazipování. {inputPath} neexistuje!");
            }

            string zipFilePath = Path.Combine(outputDir, zipFileName);
            // The archive name is made unique by the base helper using the "({0})" suffix pattern
            // before the output folder is created.
            zipFilePath = await AddSuffixIfFileExists(zipFilePath, "({0})");
            CreateDirectory(outputDir);

            var files = new List<string>();
            if (isDir)
            {
                // Only files are listed, so empty subdirectories produce no entries in the
                // archive.
                files = Directory.GetFiles(inputPath, "*", SearchOption.AllDirectories).ToList();
            }
            else
            {
                files.Add(inputPath);
            }

            using (ZipOutputStream zipStream = new ZipOutputStream(File.Create(zipFilePath)))
            {
                // With Zip64 off, an archive that exceeds the classic ZIP size or entry limits
                // cannot be written.
                zipStream.UseZip64 = UseZip64.Off;
                if (!string.IsNullOrEmpty(password))
                {
                    zipStream.Password = password;
                }

                foreach (var file in files)
                {
                    // For a directory input "/docs/a", file "/docs/a/sub/x.txt" becomes
                    // "sub/x.txt"; for a single file "/docs/a.xml" the entry is "a.xml".
                    var entry = new ZipEntry(isDir ? file.Replace(inputPath + "/", "") : file.Substring(file.LastIndexOf("/", StringComparison.Ordinal) + 1)); // file path in zip archive, not absolute local file path
                    if (!string.IsNullOrEmpty(zipStream.Password))
                    {
                        // In SharpZipLib a key size of 0 keeps the classic PKZIP encryption, while
                        // 128 switches the entry to AES-128; without a password the entry is
                        // stored unencrypted.
                        entry.AESKeySize = useAes ? 128 : 0;
                    }

                    zipStream.PutNextEntry(entry);

                    byte[] buffer = new byte[4096];
                    using (FileStream fs = File.OpenRead(file))
                    {
                        int size = fs.Read(buffer, 0, buffer.Length);
                        while (size > 0)
                        {
                            zipStream.Write(buffer, 0, size);
                            size = fs.Read(buffer, 0, buffer.Length);
                        }
                        fs.Close();
                    }
                }
                zipStream.Close();
            }

            MediaScannerConnection.ScanFile(Application.Context, new string[] { zipFilePath }, null, null);

            return zipFilePath;
        }

        /// <summary>
        /// Works synchronously and returns a completed task. path is relative to DocumentsPath.
        /// Entries are extracted in archive order, so files written before an exception stay on
        /// disk.
        /// </summary>
        public Task<UnzipResult> Unzip(string path, string destDir, string password)
        {
            var unzippedFiles = new List<string>();
            var filePath = Path.Combine(DocumentsPath, path);
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException();
            }

            try
            {
                using (var fs = File.OpenRead(filePath))
                using (var archive = new ZipFile(fs))
                {
                    // The original password is kept here because password itself is cleared when
                    // an unencrypted entry appears.
                    var givenPassword = password;
                    if (!string.IsNullOrEmpty(password))
                    {
                        archive.Password = password;
                    }

                    foreach (ZipEntry zipEntry in archive)
                    {
                        // An encrypted entry with no password supplied throws
                        // InvalidZipPasswordException at that entry.
                        if (zipEntry.IsCrypted)
                        {
                            if (string.IsNullOrEmpty(givenPassword))
                            {
                                throw new InvalidZipPasswordException();
                            }
                        }
                        else if (!string.IsNullOrEmpty(password))
                        {
                            // If any entry is unencrypted, the returned Password is null; for
                            // example, password "x" with one encrypted and one plain entry yields
                            // null.
                            password = null;
                        }

                        // Directory entries are skipped; folders are created from the paths of the
                        // file entries instead.
                        if (zipEntry.IsFile)
                        {
                            string unzippedPath = zipEntry.Name;

                            // Takes all the sequences declared by the variable 'unzippedPath' and combines them to 'destDir'
                            string outputPath = Path.Combine(destDir, unzippedPath);

                            // Entries whose path would end up outside 'destDir' are skipped.
                            if (!IsInsideDirectory(destDir, outputPath))
                            {
                                continue;
                            }

                            // 'Path.GetDirectoryName' returns everything that is in 'outputPath' except for the last segment.
                            string outputFolder = Path.GetDirectoryName(outputPath);

                            if (!string.IsNullOrEmpty(outputFolder))
                            {
                                // If the output folder doesn't exist it creates one. If it does exist it doesn't.
                                Directory.CreateDirectory(outputFolder);
                            }

                            // Code to extract the file
                            try
                            {
                                // File.Create replaces any existing file of the same name in
                                // destDir.
                                using (FileStream streamWriter = File.Create(outputPath))
                                {
                                    StreamUtils.Copy(archive.GetInputStream(zipEntry), streamWriter, new byte[4096]);
                                    streamWriter.Close();
                                    unzippedFiles.Add(outputPath);
                                }
                            }
                            catch (ZipException ze)
                            {
                                // A wrong password surfaces from SharpZipLib as a ZipException
                                // with one of these messages, so the mapping depends on that exact
                                // text; any other ZipException is rethrown.
                                if (ze.Message.In("Invalid password for AES", "Invalid password"))
                                {
                                    throw new InvalidZipPasswordException();
                                }
                                throw;
                            }
                        }
                    }

                    archive.Close();
                    fs.Close();
                }
            }
            catch (ZipException ze)
            {
                // A file without a ZIP central directory is not an archive and is reported as
                // NotZipFileException.
                if (ze.Message == "Cannot find central directory")
                {
                    throw new NotZipFileException();
                }

                throw;
            }

            // ZipedFilePath is the full path of the archive under DocumentsPath, and
            // UnzippedFilePaths lists the extracted files in extraction order.
            return Task.FromResult(new UnzipResult
            {
                ZipedFilePath = filePath,
                UnzippedFilePaths = unzippedFiles,
                Password = password
            });
        }

        #endregion

        #region File Selecting & Copying

        /// <summary>
        /// When the current activity is not MainActivity, no picker opens and an empty string is
        /// returned; otherwise the picked content URI is copied into TempPath and that copy's path
        /// is returned.
        /// </summary>
        public async Task<string> SelectFileIntent(string fileExtension, string directory)
        {
            var path = string.Empty;

            if (Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity is MainActivity mainActivity)
            {
                (string uri, string fileName) = await mainActivity.SelectFileAsync();

                path = await CopyFileToTempDir(uri, fileName);
            }

            return path;
        }

        /// <summary>
        /// Returns the picked tree URI and a file-system path derived from it, both empty if
        /// nothing was picked or the activity is not MainActivity.
        /// </summary>
        public async Task<Tuple<string, string>> SelectDirectory(DirectoryToken directoryToken)
        {
            if ((int)Android.OS.Build.VERSION.SdkInt < 21) // Android versions older than 5.0 are not supported
            {
                throw new NotImplementedException();
            }

            var uri = string.Empty;
            var returnPath = string.Empty;

            if (Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity is MainActivity mainActivity)
            {
                uri = await mainActivity.SelectDirectoryAsync();

                if (!string.IsNullOrEmpty(uri))
                {
                    // taken from https://stackoverflow.com/a/39812118
                    string returnValue = uri.Substring(uri.IndexOf("/tree/", StringComparison.Ordinal));
                    // Only ':' and '/' are decoded. For example
                    // "…/tree/primary%3ADocuments%2FBackup" becomes "primary:Documents/Backup"
                    // once the "/tree/" prefix is removed.
                    returnValue = returnValue.Replace("%3A", ":").Replace("%2F", "/");

                    if (returnValue.StartsWith("/tree/"))
                    {
                        returnValue = returnValue.Remove(0, "/tree/".Length);
                        int index = returnValue.IndexOf(':');

                        if (index > -1)
                        {
                            string primary = returnValue.Substring(0, index);
                            string sd = string.Empty;

                            // When the colon is the last character, as in "primary:", sd stays
                            // empty and the result is the volume root.
                            if (index < returnValue.Length - 1)
                            {
                                sd = returnValue.Substring(index + 1, returnValue.Length - (index + 1));
                            }

                            // "primary" maps to the external storage directory, giving for example
                            // "/storage/emulated/0/Documents/Backup"; any other volume id such as
                            // "1234-5678" becomes "/storage/1234-5678".
                            primary = primary == "primary" ? Android.OS.Environment.ExternalStorageDirectory.AbsolutePath : Path.Combine("/storage", primary);

                            returnPath = Path.Combine(primary, sd);
                        }
                    }
                }
            }

            return new Tuple<string, string>(uri, returnPath);
        }

        /// <summary>
        /// With overwrite false, File.Copy throws IOException when the target exists.
        /// </summary>
        public void CopyFile(string sourcePath, string targetPath, bool overwrite)
        {
            File.Copy(sourcePath, targetPath, overwrite);
        }

        /// <summary>
        /// targetUri is a tree URI from SelectDirectory; targetPath is used only in error messages.
        /// </summary>
        internal Uri CopyFileToUri(string sourcePath, string targetPath, Uri targetUri)
        {
            var directory = DocumentFile.FromTreeUri(Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity, targetUri);

            return CopyFileToDocumentFileDirectory(sourcePath, targetPath, directory);
        }

        internal Uri CopyFileToDocumentFileDirectory(string sourcePath, string targetPath, DocumentFile targetDirDocumentFile)
        {
            if (!targetDirDocumentFile.IsDirectory)
            {
                throw new Exception(string.Format(Strings.BackupDirNotFound, Path.GetDirectoryName(targetPath)));
            }

            try
            {
                // The document is created with an empty MIME type and the source file's name. A
                // SecurityException here means access to the tree is not granted and becomes
                // UriWithoutPermissionException.
                targetDirDocumentFile = targetDirDocumentFile.CreateFile(string.Empty, Path.GetFileName(sourcePath));
            }
            catch (Java.Lang.SecurityException)
            {
                throw new UriWithoutPermissionException(targetPath);
            }

            CopyFileToUri(Uri.FromFile(new Java.IO.File(sourcePath)), targetDirDocumentFile.Uri);

            return targetDirDocumentFile.Uri;
        }

        private static void CopyFileToUri(Uri sourceUri, Uri targetUri)
        {
            using (var inputStream = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.ContentResolver.OpenInputStream(sourceUri))
            using (var outputStream = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.ContentResolver.OpenOutputStream(targetUri))
            {
                byte[] buffer = new byte[4096];
                int length = inputStream.Read(buffer, 0, buffer.Length);
                while (length > 0)
                {
                    outputStream.Write(buffer, 0, length);
                    length = inputStream.Read(buffer, 0, buffer.Length);
                }
                inputStream.Close();
                outputStream.Close();
            }
        }

        internal List<DateTime> GetLastModificationTimesOfFiles(Uri dirUri, Func<string, bool> fileNameFilter)
        {
            var directoryDocumentFile = DocumentFile.FromTreeUri(Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity, dirUri);

            return GetLastModificationTimesOfFiles(directoryDocumentFile, fileNameFilter);
        }

        /// <summary>
        /// Returns an empty list for a non-directory. LastModified is milliseconds since the Unix
        /// epoch, so 86400000 becomes 1970-01-02 00:00 UTC, which is then shifted to local time.
        /// </summary>
        internal List<DateTime> GetLastModificationTimesOfFiles(DocumentFile dirDocumentFile, Func<string, bool> fileNameFilter)
        {
            if (!dirDocumentFile.IsDirectory)
            {
                return Enumerable.Empty<DateTime>().ToList();
            }

            var files = dirDocumentFile.ListFiles().ToList()
                .Where(df => df.IsFile && fileNameFilter(df.Name));

            IEnumerable<DateTime> modificationTimesOfFiles = files.Select((df) =>
            {
                DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                dateTime = dateTime.AddMilliseconds(df.LastModified());
                return dateTime.ToLocalTime();
            });

            return modificationTimesOfFiles.ToList();
        }

        internal int DeleteFilesOnUri(Uri uri, Func<string, bool> fileNameFilter, int numberOfNewestFilesToKeep)
        {
            var directory = DocumentFile.FromTreeUri(Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity, uri);

            return DeleteFilesOnDocumentFileDir(directory, fileNameFilter, numberOfNewestFilesToKeep);
        }

        /// <summary>
        /// Matching files are sorted oldest first and the newest numberOfNewestFilesToKeep are
        /// skipped; with 5 matches and 2 to keep, the 3 oldest are deleted. The count covers each
        /// Delete call, whose boolean result is not checked, and is 0 when the URI is not a
        /// directory.
        /// </summary>
        internal int DeleteFilesOnDocumentFileDir(DocumentFile documentFileDir, Func<string, bool> fileNameFilter, int numberOfNewestFilesToKeep)
        {
            var numberOfFilesToDelete = 0;

            if (documentFileDir.IsDirectory)
            {
                var files = documentFileDir.ListFiles().ToList()
                    .Where(df => df.IsFile && fileNameFilter(df.Name))
                    .OrderBy(df => df.LastModified()).SkipLast(numberOfNewestFilesToKeep).ToList();

                foreach (var file in files)
                {
                    file.Delete();
                    numberOfFilesToDelete++;
                }
            }

            return numberOfFilesToDelete;
        }

        /// <summary>
        /// A blank source returns an empty string without touching the disk; otherwise the copy
        /// runs on the thread pool and returns the temp file path.
        /// </summary>
        public async Task<string> CopyFileToTempDir(string source, string fileName = null)
        {
            if (string.IsNullOrWhiteSpace(source))
            {
                return string.Empty;
            }

            return await Task.Run(() =>
            {
                Uri uri = Uri.Parse(source);
                if (string.IsNullOrEmpty(fileName))
                {
                    // Without a given name, the last segment of the URI path is used, extension
                    // included.
                    fileName = uri.Path.Substring(uri.Path.LastIndexOf("/", StringComparison.Ordinal) + 1); // takes name of file with extension
                }

                // Every character outside letters, digits, '_', '.' and '-' becomes '_', so "my
                // report (1).pdf" becomes "my_report__1_.pdf".
                fileName = new Regex("[^0-9a-zA-Z_\\.-]").Replace(fileName, "_"); // taken from https://stackoverflow.com/a/6097128
                Directory.CreateDirectory(TempPath);
                var tempPath = Path.Combine(TempPath, fileName);

                using (var input = Application.Context.ContentResolver.OpenInputStream(uri))
                using (var output = new Java.IO.FileOutputStream(tempPath))
                {
                    // The loop stops at the first read that returns 0 or less, which covers the
                    // end-of-stream signal; an existing temp file with the same name is
                    // overwritten.
                    var buffer = new byte[2048];
                    while (true)
                    {
                        var length = input.Read(buffer, 0, buffer.Length);
                        if (length <= 0)
                        {
                            break;
                        }

                        output.Write(buffer, 0, length);
                    }

                    input.Close();
                    output.Close();
                }

                return tempPath;
            });
        }

        /// <summary>
        /// The whole file is read into memory before encoding, so memory use grows with file size.
        /// </summary>
        public async Task<string> ConvertFileToBase64String(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException(path);
            }

            return Convert.ToBase64String(File.ReadAllBytes(path));
        }

        /// <summary>
        /// A missing file reports 0, the same as an empty file.
        /// </summary>
        public long GetFileSize(string path)
        {
            if (!File.Exists(path))
            {
                return 0;
            }

            return new Java.IO.File(path).Length();
        }

        #endregion

        private void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Both paths are made absolute, which resolves any "..". The separator appended to the
        /// base stops "/data/out" from matching "/data/outside/x". For destDir "/data/out" and
        /// entry "../evil.txt", the result "/data/evil.txt" fails the ordinal, case-sensitive
        /// prefix test. An empty baseDir means the current directory.
        /// </summary>
        private static bool IsInsideDirectory(string baseDir, string path)
        {
            string fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                // Without this separator a sibling folder sharing the base name as a prefix would
                // pass the check.
                fullBase += Path.DirectorySeparatorChar;
            }

            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullBase, StringComparison.Ordinal);
        }

        /// <summary>
        /// Creates the folder if needed and overwrites any existing file of that name before
        /// scanning it into the media index.
        /// </summary>
        public async Task<string> SaveDataAsFile(string fileName, byte[] data, string targetDir)
        {
            Directory.CreateDirectory(targetDir);
            var filePath = Path.Combine(targetDir, fileName);
            File.WriteAllBytes(filePath, data);
            Android.Media.MediaScannerConnection.ScanFile(Application.Context, new string[] { filePath }, null, null);
            return filePath;
        }

        // taken from https://forums.xamarin.com/discussion/18066/android-10-1-scoped-storage
        public static Uri GetContentUri(Uri uri)
        {
            // Copies the document behind uri into the activity cache directory under its display
            // name, then shares the copy through the FileProvider. The cache DocumentFile is
            // file-based, so the new file's URI path is a real file-system path.
            var cacheFile = DocumentFile.FromFile(new Java.IO.File(Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.CacheDir.AbsolutePath));

            var documentFile = DocumentFile.FromSingleUri(Plugin.CurrentActivity.CrossCurrentActivity.Current.AppContext, uri);

            var newCacheFile = cacheFile.CreateFile(null, documentFile.Name);

            CopyFileToUri(uri, newCacheFile.Uri);

            return GetUriFromFileProvider(new Java.IO.File(newCacheFile.Uri.Path));
        }

        /// <summary>
        /// Copies the file into the cache directory root, replacing a same-named copy, and returns
        /// a FileProvider URI for it.
        /// </summary>
        public static Uri GetContentUri(string filePath)
        {
            var newFilePath = System.IO.Path.Combine(Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.CacheDir.AbsolutePath, System.IO.Path.GetFileName(filePath));
            System.IO.File.Copy(filePath, newFilePath, true);

            return GetUriFromFileProvider(new Java.IO.File(newFilePath));
        }

        private static Uri GetUriFromFileProvider(Java.IO.File fileToShare)
        {
            // The authority is the package name plus ".fileprovider"; FileProvider throws if no
            // provider with that authority covers the file's location.
            var uri = FileProvider.GetUriForFile(Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity, AppInfo.Instance.PackageName + ".fileprovider", fileToShare);
            return uri;
        }

        /// <summary>
        /// File existence check used by the base class, for example when it picks a free name for a
        /// new archive.
        /// </summary>
        protected override async Task<bool> ExistsFile(string path)
        {
            return File.Exists(path);
        }
    }
}
