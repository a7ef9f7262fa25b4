namespace ralsaLio.Services.Restore
{
    /// <summary>
    /// Restore from the backup page, over the open company unit or another one.
    /// </summary>
    public interface IRewriteRestoreService : IRestoreService
    {
    }
}
