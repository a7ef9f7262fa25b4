/*
 * Supplies "sqlite" as the file extension for database files.
 */
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Database.Providers
{
    [IocRegisterIncludingInterfacesAsSingleton]
    class DatabaseFileExtensionProvider : IDatabaseFileExtensionProvider
    {
        public string Extension => "sqlite";
    }
}
