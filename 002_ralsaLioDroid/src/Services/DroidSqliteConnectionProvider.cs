/*
 * Places the SQLite database file, named "ralsaLio" plus DbFileExtension, in the Personal special
 * folder, and recognizes SQLite files by the text at the start of their header.
 */
using System;
using System.IO;
using System.Text;

using ralsaLio.Services;

namespace ralsaLio.Droid.Services
{
    public class DroidSqliteConnectionProvider : SqliteConnectionProviderBase
    {
        public override string GetDatabasePath()
        {
            return GetDatabasePath("ralsaLio" + DbFileExtension);
        }

        public override bool IsDbFile(string path)
        {
            // Only 16 bytes are read into a 17-byte buffer. A shorter file leaves zero bytes
            // behind and fails the check, and a missing path throws.
            byte[] b = new byte[17];
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                fs.Read(b, 0, 16);
                fs.Close();
            }

            // A SQLite file begins with "SQLite format 3" followed by a zero byte, so matching the
            // prefix text is enough.
            return Encoding.ASCII.GetString(b).Contains("SQLite format");
        }

        private static string GetDatabasePath(string dbFileName)
        {
            // Personal resolves to the app's private files directory on Android.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), dbFileName);
        }
    }
}
