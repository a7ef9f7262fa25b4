/*
 * Ties a class to the container of the given sync type through the base constructor.
 */
using ralsaLio.Constants;

namespace ralsaLio.Utils.Attributes
{
    public class IocSyncTypeDependencyAttribute : IocSyncTypeDependencyAttributeBase
    {
        public IocSyncTypeDependencyAttribute(SyncTypeEnum syncType)
            :
            base(syncType)
        {

        }
    }
}
