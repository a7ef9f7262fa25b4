/*
 * Tags a class with IGlobalDatabase as its database type, which the base constructor checks
 * against IDatabase.
 */
namespace ralsaLio.Database.Attributes
{
    /// <inheritdoc cref="DatabaseAttributeBase"/>
    public class GlobalDatabaseAttribute : DatabaseAttributeBase
    {
        public GlobalDatabaseAttribute()
            : base(typeof(IGlobalDatabase))
        {

        }
    }
}
