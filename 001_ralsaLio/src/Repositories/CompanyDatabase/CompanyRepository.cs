/*
 * Treats the Company table as holding one working row: InsertOrUpdate overwrites the first
 * existing row, and GetActiveCompany reads it back, or null when the table is empty.
 */
using ralsaLio.Database.Connections;
using ralsaLio.Models;
using Unity;

namespace ralsaLio.Repositories.CompanyDatabase
{
    public class CompanyRepository : CompanyDatabaseRepositoryBase<Company>
    {
        [InjectionConstructor]
        public CompanyRepository()
        {
        }

        public CompanyRepository(DatabaseConnection connection) : base(connection)
        {
        }
        
        public Company InsertOrUpdate(Company entity)
        {
            var existingEntity = GetQuery().FirstOrDefault();

            if (existingEntity == null)
            {
                return Insert(entity);
            }

            // Copying the existing Id onto the entity makes Update overwrite that row instead of
            // adding another one. With an empty table the entity is inserted instead.
            entity.Id = existingEntity.Id;
            return Update(entity);
        }

        public Company GetActiveCompany()
        {
            return GetQuery().FirstOrDefault();
        }
    }
}
