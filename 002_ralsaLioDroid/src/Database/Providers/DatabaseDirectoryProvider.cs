/*
 * Supplies the app's personal data folder as the directory for database files.
 */
using ralsaLio.Database.Providers;
using System;

namespace ralsaLio.Droid.Database.Providers
{
    internal class DatabaseDirectoryProvider : IDatabaseDirectoryProvider
    {
        public string DatabaseDirectory => Environment.GetFolderPath(Environment.SpecialFolder.Personal);
    }
}
