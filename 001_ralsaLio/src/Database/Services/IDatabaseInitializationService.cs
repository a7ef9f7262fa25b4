/*
 * Takes general and migration progress sinks, and initializes a database of one type
 * asynchronously, returning a DatabaseInitializationResult.
 */
using System;
using System.Threading.Tasks;

namespace ralsaLio.Database.Services
{
    public interface IDatabaseInitializationService<TDatabase>
        where TDatabase : IDatabase
    {
        void InitializeService(IProgress<string> progress, IProgress<string> migrationProgress);
        Task<DatabaseInitializationResult> InitializeDatabase();
    }
}
