/*
 * Tags a class with ICompanyDatabase as its database type, which the base constructor checks
 * against IDatabase.
 */
namespace ralsaLio.Database.Attributes
{
    /// <inheritdoc cref="DatabaseAttributeBase"/>
    public class CompanyDatabaseAttribute : DatabaseAttributeBase
    {
        public CompanyDatabaseAttribute()
            : base(typeof(ICompanyDatabase))
        {

        }
    }
}
