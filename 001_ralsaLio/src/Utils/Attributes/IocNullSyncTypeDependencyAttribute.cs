/*
 * Ties the dependency to the container for no sync type by passing null to the base.
 */
namespace ralsaLio.Utils.Attributes
{
    internal class IocNullSyncTypeDependencyAttribute : IocSyncTypeDependencyAttributeBase
    {
        public IocNullSyncTypeDependencyAttribute()
            :
            base(null)
        {

        }
    }
}
