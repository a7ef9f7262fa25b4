namespace ralsaLio.Database.Providers.ConnectionProviders
{
    /// <summary>
    /// A short-lived connection to a database file using the fixed ralsaLio name.
    /// </summary>
    public class OldCompanyDatabaseTempConnectionProvicer : TempConnectionProviderBase<IOldCompanyDatabase>
    {
    }
}
