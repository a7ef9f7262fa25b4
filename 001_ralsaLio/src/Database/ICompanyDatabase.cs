namespace ralsaLio.Database
{
    /// <summary>
    /// The database of one company unit.
    /// </summary>
    public interface ICompanyDatabase : IDatabase
    {
    }
}
