namespace ralsaLio.Services.Restore
{
    /// <summary>
    /// Restore from the init page, where no company unit is open yet.
    /// </summary>
    public interface IInitRestoreService : IRestoreService
    {
    }
}
