/*
 * Builds the full path of a database file from a bare name. The directory and the extension are
 * resolved from the container on every call, so each lookup uses whatever providers are registered
 * at that moment.
 */
namespace ralsaLio.Database
{
    using System.IO;
    using ralsaLio.Database.Providers;
    using ralsaLio.Providers;
    using ralsaLio.Utils.Attributes;

    ///<inheritdoc cref="IDatabasePathProvider" />
    [IocRegisterIncludingInterfacesAsMultiInstance]
    internal class DatabasePathProvider : IDatabasePathProvider
    {
        private string DbFileExtension
            => ContainerProvider.Resolve<IDatabaseFileExtensionProvider>().Extension;

        public string GetPath(string dbFileName)
        {
            return Path.Combine(ContainerProvider.Resolve<IDatabaseDirectoryProvider>().DatabaseDirectory, dbFileName + '.' + this.DbFileExtension);
        }
    }
}
