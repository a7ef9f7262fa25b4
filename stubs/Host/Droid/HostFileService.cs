// Stands in for 002's DroidFileService: XML files, zip with password (SharpZipLib, as on the
// phone), copies and sizes over the data folder. The phone's file and folder pickers become a
// prompt on the text screen for a path (in the data folder, or absolute).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using Host.Platform;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using ralsaLio.Constants;
using ralsaLio.Exceptions;
using ralsaLio.Services;
using ralsaLio.Utils;
using Velsara.Common.Extensions;
using Xamarin.Essentials;
using SharpZipFile = ICSharpCode.SharpZipLib.Zip.ZipFile;

namespace Host.Droid
{
    public class HostFileService : FileServiceBase, IFileService
    {
        /// <summary>
        /// The phone's app folder on external storage; like Android's, it is made when asked for.
        /// </summary>
        public override string DocumentsPath => Directory.CreateDirectory(Path.Combine(HeadlessPlatform.DataDir, "Documents")).FullName;

        public override string XmlPath => Path.Combine(DocumentsPath, "xml");

        /// <summary>
        /// The phone's cache folder.
        /// </summary>
        public override string TempPath => Path.Combine(HeadlessPlatform.DataDir, "cache", "temp");

        internal string PdfPath => Path.Combine(DocumentsPath, "pdf");

        internal string PackagePath => Path.Combine(DocumentsPath, "balicky");

        /// <summary>
        /// Fails if the file exists. Characters the declared encoding lacks become '?'.
        /// </summary>
        public override Task<string> SaveXmlAsFile(string outputDir, string fileName, XDocument xDocument)
        {
            CreateDirectory(outputDir);

            string filePath = Path.Combine(outputDir, fileName);
            using (StreamWriter writer = new StreamWriter(File.Open(filePath, FileMode.CreateNew), Encoding.GetEncoding(xDocument.Declaration.Encoding, new EncoderReplacementFallback("?"), DecoderFallback.ReplacementFallback)))
            {
                writer.Write(ConvertXDocumentToStringFileContent(xDocument));
            }

            return Task.FromResult(filePath);
        }

        /// <summary>
        /// Writes the text in ASCII to the documents folder, under a free name.
        /// </summary>
        public override async Task<string> SaveAsciiAsFile(string fileName, string asciiContent)
        {
            CreateDirectory(DocumentsPath);
            string filePath = await AddSuffixIfFileExists(Path.Combine(DocumentsPath, fileName));
            File.WriteAllText(filePath, asciiContent, Encoding.ASCII);
            return filePath;
        }

        /// <summary>
        /// Files are read as windows-1250, whatever their declaration names.
        /// </summary>
        public override XDocument LoadXmlFromFile(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException();
            }

            using (StreamReader reader = new StreamReader(path, Encoding.GetEncoding("windows-1250")))
            {
                return XDocument.Load(reader);
            }
        }

        public override List<XDocument> LoadXmlsFromDir(string path)
        {
            if (!Directory.Exists(path))
            {
                throw new DirectoryNotFoundException();
            }

            return Directory.GetFiles(path, "*.xml", SearchOption.TopDirectoryOnly).Select(LoadXmlFromFile).ToList();
        }

        public override void Delete(string fileName)
        {
            DeleteFromPath(Path.Combine(DocumentsPath, fileName));
        }

        public override void DeleteFromPath(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        public override void DeleteDir(string path)
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }

        /// <summary>
        /// Zips a file, or a folder with its subfolders, into outputDir; returns the path written,
        /// with a "(n)" suffix when the name is taken. A password encrypts with AES-128 or ZipCrypto.
        /// </summary>
        public override async Task<string> ZipFile(string path, string fileName, string outputDir, string zipFileName, string password, bool useAes)
        {
            string inputPath = Path.Combine(path, fileName);
            bool isDir = Directory.Exists(inputPath);

            if (!File.Exists(inputPath) && !isDir)
            {
                throw new FileNotFoundException($"Nelze provést zazipování. {inputPath} neexistuje!");
            }

            string zipFilePath = await AddSuffixIfFileExists(Path.Combine(outputDir, zipFileName), "({0})");
            CreateDirectory(outputDir);

            List<string> files = isDir
                ? Directory.GetFiles(inputPath, "*", SearchOption.AllDirectories).ToList()
                : new List<string> { inputPath };

            using (ZipOutputStream zipStream = new ZipOutputStream(File.Create(zipFilePath)))
            {
                zipStream.UseZip64 = UseZip64.Off;
                if (!string.IsNullOrEmpty(password))
                {
                    zipStream.Password = password;
                }

                foreach (string file in files)
                {
                    ZipEntry entry = new ZipEntry(isDir ? Path.GetRelativePath(inputPath, file).Replace('\\', '/') : Path.GetFileName(file));
                    if (!string.IsNullOrEmpty(zipStream.Password))
                    {
                        entry.AESKeySize = useAes ? 128 : 0;
                    }

                    zipStream.PutNextEntry(entry);
                    using (FileStream input = File.OpenRead(file))
                    {
                        input.CopyTo(zipStream);
                    }
                }
            }

            return zipFilePath;
        }

        /// <summary>
        /// path is taken in the documents folder when relative. The returned password is null when
        /// the archive's entries were not encrypted.
        /// </summary>
        public override Task<UnzipResult> Unzip(string path, string destDir, string password)
        {
            List<string> unzippedFiles = new List<string>();
            string filePath = Path.Combine(DocumentsPath, path);
            if (!File.Exists(filePath))
            {
                throw new FileNotFoundException();
            }

            try
            {
                using (FileStream stream = File.OpenRead(filePath))
                using (SharpZipFile archive = new SharpZipFile(stream))
                {
                    string givenPassword = password;
                    if (!string.IsNullOrEmpty(password))
                    {
                        archive.Password = password;
                    }

                    foreach (ZipEntry zipEntry in archive)
                    {
                        if (zipEntry.IsCrypted)
                        {
                            if (string.IsNullOrEmpty(givenPassword))
                            {
                                throw new InvalidZipPasswordException();
                            }
                        }
                        else if (!string.IsNullOrEmpty(password))
                        {
                            password = null;
                        }

                        if (!zipEntry.IsFile)
                        {
                            continue;
                        }

                        string outputPath = Path.Combine(destDir, zipEntry.Name);
                        // Entries whose path would end up outside destDir are skipped.
                        if (!IsInsideDirectory(destDir, outputPath))
                        {
                            continue;
                        }

                        string outputFolder = Path.GetDirectoryName(outputPath);
                        if (!string.IsNullOrEmpty(outputFolder))
                        {
                            Directory.CreateDirectory(outputFolder);
                        }

                        try
                        {
                            using (FileStream output = File.Create(outputPath))
                            {
                                StreamUtils.Copy(archive.GetInputStream(zipEntry), output, new byte[4096]);
                            }

                            unzippedFiles.Add(outputPath);
                        }
                        catch (ZipException ze)
                        {
                            if (ze.Message.In(InvalidAesPassword, InvalidPassword))
                            {
                                throw new InvalidZipPasswordException();
                            }

                            throw;
                        }
                    }
                }
            }
            catch (ZipException ze)
            {
                if (ze.Message == CannotFindCentralDirectory)
                {
                    throw new NotZipFileException();
                }

                throw;
            }

            return Task.FromResult(new UnzipResult
            {
                ZipedFilePath = filePath,
                UnzippedFilePaths = unzippedFiles,
                Password = password
            });
        }

        /// <summary>
        /// The phone's file picker: the user names the file; it is copied into the temp folder.
        /// Empty when cancelled or when no such file exists.
        /// </summary>
        public override async Task<string> SelectFileIntent(string fileExtension, string directory)
        {
            string path = await AskForPath("choose file", "path of the " + fileExtension + " file (in the data folder, or absolute; " + Shorten(directory) + ")", directory);
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return string.Empty;
            }

            return await CopyFileToTempDir(path, Path.GetFileName(path));
        }

        /// <summary>
        /// The phone's folder picker: the user names the folder. Item1 is what the phone gives as
        /// the folder's address, Item2 its path; both empty when cancelled.
        /// </summary>
        public override async Task<Tuple<string, string>> SelectDirectory(StorageItemToken storageItemToken)
        {
            string path = await AskForPath("choose folder", "path of the folder (in the data folder, or absolute)", HeadlessPlatform.DataDir);
            if (string.IsNullOrEmpty(path))
            {
                return new Tuple<string, string>(string.Empty, string.Empty);
            }

            Directory.CreateDirectory(path);
            return new Tuple<string, string>(path, path);
        }

        public override void CopyFile(string sourcePath, string targetPath, bool overwrite = true)
        {
            File.Copy(sourcePath, targetPath, overwrite);
        }

        /// <summary>
        /// A blank source gives an empty string. Letters, digits, "_", "." and "-" stay in the name,
        /// the rest become "_"; a temp file of that name is overwritten.
        /// </summary>
        public override async Task<string> CopyFileToTempDir(string source, string fileName = null)
        {
            if (string.IsNullOrWhiteSpace(source))
            {
                return string.Empty;
            }

            return await Task.Run(() =>
            {
                if (string.IsNullOrEmpty(fileName))
                {
                    fileName = Path.GetFileName(source);
                }

                fileName = new Regex("[^0-9a-zA-Z_\\.-]").Replace(fileName, "_");
                Directory.CreateDirectory(TempPath);
                string tempPath = Path.Combine(TempPath, fileName);
                File.Copy(source, tempPath, true);
                return tempPath;
            });
        }

        public override Task<string> ConvertFileToBase64String(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException(path);
            }

            return Task.FromResult(Convert.ToBase64String(File.ReadAllBytes(path)));
        }

        /// <summary>
        /// 0 for a file that does not exist.
        /// </summary>
        public override long GetFileSize(string path)
        {
            return File.Exists(path) ? new FileInfo(path).Length : 0;
        }

        public override Task<bool> ExistsFile(string path)
        {
            return Task.FromResult(File.Exists(path));
        }

        /// <summary>
        /// A prompt on the screen for a path; a relative one is taken in the data folder. Null when
        /// cancelled.
        /// </summary>
        internal static async Task<string> AskForPath(string title, string message, string initial)
        {
            TaskCompletionSource<string> result = new TaskCompletionSource<string>();
            OpenDialog dialog = new OpenDialog { Kind = "prompt", Title = title, Message = message, HasInput = true, Input = string.Empty };
            dialog.Buttons.Add("OK");
            dialog.Buttons.Add("Cancel");
            dialog.Answer = button => result.TrySetResult(button == "OK" ? dialog.Input : null);
            dialog.Cancel = () => result.TrySetResult(null);
            await MainThread.InvokeOnMainThreadAsync(() => HeadlessPlatform.Dialogs.Show(dialog));

            string answer = await result.Task;
            if (string.IsNullOrWhiteSpace(answer))
            {
                return null;
            }

            return Path.GetFullPath(Path.Combine(HeadlessPlatform.DataDir, answer.Trim()));
        }

        private static string Shorten(string directory)
        {
            if (string.IsNullOrEmpty(directory))
            {
                return "data folder";
            }

            string relative = Path.GetRelativePath(HeadlessPlatform.DataDir, directory);
            return relative.StartsWith("..") ? directory : relative;
        }

        /// <summary>
        /// Both paths are made absolute first, so ".." is resolved; the trailing separator keeps
        /// "/data/out2" from matching "/data/out".
        /// </summary>
        private static bool IsInsideDirectory(string baseDir, string path)
        {
            string fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                fullBase += Path.DirectorySeparatorChar;
            }

            return Path.GetFullPath(path).StartsWith(fullBase, StringComparison.Ordinal);
        }
    }
}
