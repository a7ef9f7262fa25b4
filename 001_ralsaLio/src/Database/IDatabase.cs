namespace ralsaLio.Database
{
    /// <summary>
    /// Marks a kind of database file; providers, repositories and migrations are typed by it.
    /// </summary>
    public interface IDatabase
    {
    }
}
