// Stands in for 002's DatabaseDirectoryProvider: the databases lie in the app's private folder,
// here the data folder.
using Host.Platform;
using ralsaLio.Database.Providers;

namespace Host.Droid
{
    public class HostDatabaseDirectoryProvider : IDatabaseDirectoryProvider
    {
        public string DatabaseDirectory => HeadlessPlatform.DataDir;
    }
}
