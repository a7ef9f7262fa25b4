namespace ralsaLio.Database.Services
{
    using System.Threading.Tasks;
    using ralsaLio.Events;
    using ralsaLio.Resources;

    /// <summary>
    /// Service for initializing the company database.
    /// </summary>
    public class CompanyDatabaseInitializationService : DatabaseInitializationServiceBase<ICompanyDatabase>
    {
        /// <inheritdoc />
        protected override string StartProgressMessage => Strings.CompanyDatabaseInitialization;

        /// <inheritdoc />
        public override async Task<DatabaseInitializationResult> InitializeDatabase()
        {
            // The event is published only after the base initialization succeeds, so subscribers
            // can rely on a ready database.
            var result = await base.InitializeDatabase();
            if (result.Success)
            {
                // publish event on database fully initialized
                EventSystem.Publish<CompanyDatabaseInitializedEvent>();
            }

            return result;
        }
    }
}
