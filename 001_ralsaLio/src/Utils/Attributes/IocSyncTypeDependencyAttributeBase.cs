/*
 * Picks the dependency container for a sync type when the attribute is built and exposes it as
 * Container. Several of these attributes may sit on one class.
 */
using System;
using ralsaLio.Constants;
using ralsaLio.Exceptions;
using ralsaLio.Providers;
using Unity;

namespace ralsaLio.Utils.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public abstract class IocSyncTypeDependencyAttributeBase : Attribute
    {
        public IUnityContainer Container { get; }

        protected IocSyncTypeDependencyAttributeBase(SyncTypeEnum? syncType)
        {
            // Package, MServer and MPohoda each map to their own container and null maps to the
            // null-sync-type container. Any other enum value throws.
            IUnityContainer container = syncType switch
            {
                SyncTypeEnum.Package => ContainerProvider.PackageContainer,
                SyncTypeEnum.MServer => ContainerProvider.MserverContainer,
                SyncTypeEnum.MPohoda => ContainerProvider.MphContainer,
                null => ContainerProvider.NullSyncTypeContainer,
                _ => throw new EnumValueNotImplementedException<SyncTypeEnum>(syncType.Value)
            };

            Container = container;
        }
    }
}
