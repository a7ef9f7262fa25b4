/*
 * File system operations: three directory paths and a package temp path that can be unset, saving
 * XML, ASCII, byte or encoded text data, loading XML from a file or directory, deletion, password
 * zip and unzip, file and directory pickers, copying, Base64 conversion, size and existence
 * checks, and moving.
 */
using ralsaLio.Constants;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace ralsaLio.Services
{
    public interface IFileService
    {
        string DocumentsPath { get; }

        string XmlPath { get; }

        string TempPath { get; }

        string GetPackageTempPath();

        void UnsetPackageTempPath();

        Task<string> SaveXmlAsFile(string outputDir, string fileName, XDocument xDocument);

        Task<string> SaveAsciiAsFile(string fileName, string asciiContent);

        XDocument LoadXmlFromFile(string path);

        List<XDocument> LoadXmlsFromDir(string path);

        Task<string> SaveDataAsFile(string fileName, byte[] data, string targetDir);

        /// <summary>
        /// This overload takes text plus an encoding name as a string, unlike the byte-array
        /// overload above.
        /// </summary>
        Task<string> SaveDataAsFile(string fileName, string data, string targetDir, string encoding);

        void Delete(string fileName);

        void DeleteFromPath(string path);

        void DeleteDir(string path);

        Task<string> ZipFile(string path, string fileName, string outputDir, string zipFileName, string password, bool useAes);

        Task<Utils.UnzipResult> Unzip(string path, string destDir, string password);

        Task<string> SelectFileIntent(string fileExtension, string directory);

        Task<Tuple<string, string>> SelectDirectory(StorageItemToken storageItemToken);

        void CopyFile(string sourcePath, string targetPath, bool overwrite = true);

        Task<string> CopyFileToTempDir(string source, string fileName = null);

        Task<string> ConvertFileToBase64String(string path);

        long GetFileSize(string path);

        /// <summary>
        /// suffixFormat defaults to "({0})", a composite format string whose placeholder receives
        /// the suffix.
        /// </summary>
        Task<string> AddSuffixIfFileExists(string path, string suffixFormat = "({0})");

        Task<bool> ExistsFile(string path);

        void Move(string sourceFilePath, string destFilePath);
    }
}
