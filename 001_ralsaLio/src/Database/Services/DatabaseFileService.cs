namespace ralsaLio.Database.Services
{
    using System.IO;
    using System.Text;
    using Database.Providers;
    using ralsaLio.Providers;
    using ralsaLio.Utils.Attributes;

    ///<inheritdoc cref="IDatabaseFileService"/>
    [IocRegisterIncludingInterfacesAsMultiInstance]
    internal class DatabaseFileService : IDatabaseFileService
    {
        /// <summary>
        /// Checks the header of a file baseon provided path and determines whether it is or is not a database file.
        /// </summary>
        /// <param name="path">path which file to check.</param>
        /// <returns> <c>true</c> when the tested file is a database file, <c>false</c> otherwise.</returns>
        public bool IsDbFile(string path)
        {
            // The 17th byte stays zero, so at most 16 header bytes are decoded; a file shorter
            // than 16 bytes leaves zeros and reads as not a database.
            var header = new byte[17];
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                fs.Read(header, 0, 16);
                fs.Close();
            }

            // Matches the text at the start of the SQLite file header; a missing file throws
            // instead of returning false.
            return Encoding.ASCII.GetString(header).Contains("SQLite format");
        }
    }
}
