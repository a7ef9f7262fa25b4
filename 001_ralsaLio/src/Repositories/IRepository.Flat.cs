namespace ralsaLio.Repositories
{
    /// <summary>
    /// Repositories set up their storage here.
    /// </summary>
    public interface IRepository
    {
        /// <summary>
        /// Creates all the schemas (tables including indices).
        /// </summary>
        void Initialize();
    }
}
