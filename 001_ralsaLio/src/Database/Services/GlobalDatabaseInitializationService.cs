/*
 * Initializes the global database, reporting the global initialization message as progress.
 */
using ralsaLio.Database.Providers;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Database.Services
{
    public class GlobalDatabaseInitializationService : DatabaseInitializationServiceBase<IGlobalDatabase>
    {
        protected override string StartProgressMessage => Resources.Strings.GlobalDatabaseInitialization;
    }
}
