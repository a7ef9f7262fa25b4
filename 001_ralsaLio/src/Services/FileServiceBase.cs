/*
 * Declares the file operations that platform implementations must provide and adds shared helpers
 * built on them. The helpers cover a lazily created temporary subfolder, collision-free file
 * naming through the abstract ExistsFile check, turning XML into text, and writing bytes or
 * encoded strings to disk. The temp subfolder name lives in one static property, so every instance
 * of every subclass shares it. It stays fixed until UnsetPackageTempPath clears it, and the next
 * GetPackageTempPath call then makes a new one.
 */
using ralsaLio.Constants;
using ralsaLio.Utils;
using Velsara.Common.Extensions;
using Velsara.Common.Interfaces;
using Velsara.Common.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace ralsaLio.Services
{
    public abstract class FileServiceBase : IFileService
    {
        public abstract long GetFileSize(string path);
        public abstract Task<bool> ExistsFile(string path);
        public abstract Task<string> SaveXmlAsFile(string outputDir, string fileName, XDocument xDocument);
        public abstract Task<string> SaveAsciiAsFile(string fileName, string asciiContent);
        public abstract XDocument LoadXmlFromFile(string path);
        public abstract List<XDocument> LoadXmlsFromDir(string path);
        public abstract void Delete(string fileName);
        public abstract void DeleteFromPath(string path);
        public abstract void DeleteDir(string path);
        public abstract Task<string> ZipFile(string path, string fileName, string outputDir, string zipFileName, string password, bool useAes);
        public abstract Task<UnzipResult> Unzip(string path, string destDir, string password);
        public abstract Task<string> SelectFileIntent(string fileExtension, string directory);
        public abstract Task<Tuple<string, string>> SelectDirectory(StorageItemToken storageItemToken);
        public abstract void CopyFile(string sourcePath, string targetPath, bool overwrite = true);
        public abstract Task<string> CopyFileToTempDir(string source, string fileName = null);
        public abstract Task<string> ConvertFileToBase64String(string path);

        public abstract string DocumentsPath { get; }
        public abstract string XmlPath { get; }
        public abstract string TempPath { get; }

        /// <summary>
        /// Static, so it is shared across all instances and subclasses. Null or empty means no
        /// subfolder has been chosen yet.
        /// </summary>
        private static string TmpSubfolder { get; set; }

        /// <summary>
        /// Combines the abstract TempPath with the shared subfolder, creating that subfolder name
        /// on first use. Calls keep returning the same path until UnsetPackageTempPath runs. Only
        /// the path is built here, and no directory is created.
        /// </summary>
        public string GetPackageTempPath()
        {
            if (string.IsNullOrEmpty(TmpSubfolder))
            {
                // The "N" format gives 32 hex digits with no hyphens, so the name is a single safe
                // folder segment.
                TmpSubfolder = Guid.NewGuid().ToString("N");
            }

            return Path.Combine(TempPath, TmpSubfolder);
        }

        /// <summary>
        /// Loops on ExistsFile until it finds a free path. Each try adds the formatted index to the
        /// original name, so suffixes never pile up. For example, if "dir/a.xml" and "dir/a(1).xml"
        /// both exist, the result is "dir/a(2).xml". suffixFormat must contain {0} for the index to
        /// show up.
        /// </summary>
        public async Task<string> AddSuffixIfFileExists(string path, string suffixFormat = "({0})")
        {
            string requestedDirectoryPath = Path.GetDirectoryName(path);
            string requestedFileName = Path.GetFileNameWithoutExtension(path);
            string requestedExtension = Path.GetExtension(path);

            int pathIndex = 0;
            while (await ExistsFile(path))
            {
                pathIndex++;
                string fileName = requestedFileName + string.Format(suffixFormat, pathIndex);
                path = Path.Combine(requestedDirectoryPath, fileName) + requestedExtension;
            }

            return path;
        }

        public void UnsetPackageTempPath()
        {
            TmpSubfolder = null;
        }

        protected string ConvertXDocumentToStringFileContent(XDocument xDocument)
        {
            // XDocument.ToString leaves out the declaration, so it is added in front by hand. With
            // no declaration, the null-conditional gives null, which concatenates as empty and
            // leaves a leading newline. ZipFileEndHelper is always appended after the XML.
            return xDocument.Declaration?.ToString() + Environment.NewLine + xDocument + ZipFileEndHelper;
        }

        protected void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Directory.CreateDirectory does nothing if the directory already exists, and
        /// File.WriteAllBytes replaces any existing file. The work runs synchronously, and the path
        /// is returned as an already completed task.
        /// </summary>
        public virtual Task<string> SaveDataAsFile(string fileName, byte[] data, string targetDir)
        {
            CreateDirectory(targetDir);

            string path = Path.Combine(targetDir, fileName);
            File.WriteAllBytes(path, data);

            return Task.FromResult(path);
        }

        public Task<string> SaveDataAsFile(string fileName, string data, string targetDir, string encoding)
        {
            // The encoding name is passed as-is to the resolved encoder, so which names are valid
            // depends on that encoder.
            byte[] bytes = ConvertToBytes(data, encoding);

            return SaveDataAsFile(fileName, bytes, targetDir);
        }

        protected byte[] ConvertToBytes(string data, string encoding)
        {
            // Resolved from the container on every call instead of being cached in a field.
            IStringEncoder stringEncoder = AlredorDependencyContainerProvider.Container.Resolve<IStringEncoder>();
            byte[] bytes = stringEncoder.EncodeString(data, encoding);

            return bytes;
        }

        /// <summary>
        /// File.Move without an overwrite flag throws if destFilePath already exists.
        /// </summary>
        public void Move(string sourceFilePath, string destFilePath)
        {
            File.Move(sourceFilePath, destFilePath);
        }

        public const string InvalidAesPassword = "Invalid password for AES";
        public const string InvalidPassword = "Invalid password";
        public const string CannotFindCentralDirectory = "Cannot find central directory";
        public const string ZipFileEndHelper = "            ";
    }
}
