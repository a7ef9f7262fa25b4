namespace ralsaLio.Database
{
    /// <summary>
    /// The single company database file of the versions before company units.
    /// </summary>
    public interface IOldCompanyDatabase : IDatabase
    {
    }
}
