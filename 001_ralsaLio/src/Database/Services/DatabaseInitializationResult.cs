namespace ralsaLio.Database.Services
{
    /// <summary>
    /// Provides result of initializing database.
    /// </summary>
    public class DatabaseInitializationResult
    {
        /// <summary>
        ///  Gets a value indicating whether it is not necessary do anything with database. It is ready to work.
        /// </summary>
        public bool Success { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseInitializationResult"/> class.
        /// </summary>
        /// <param name="success">Tells whether it is not necessary do anything with database. It is ready to work.</param>
        public DatabaseInitializationResult(bool success)
        {
            // False means the database still needs work before use, and the company initialization
            // service then skips its event.
            this.Success = success;
        }
    }
}
