/*
 * Repository contract per IDatabase type with one parameterless Initialize call.
 */
using ralsaLio.Database;

namespace ralsaLio.Repositories
{
    public interface IRepository<TDatabase> where TDatabase : IDatabase
    {
        void Initialize();
    }
}
