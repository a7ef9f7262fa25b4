namespace ralsaLio.Database
{
    /// <summary>
    /// The database shared by all company units.
    /// </summary>
    public interface IGlobalDatabase : IDatabase
    {
    }
}
