/*
 * Defines the two-way entity/DTO conversion that concrete factories such as
 * MphBusinessPartnerFactory implement. Each subclass is registered, together with its interfaces,
 * as multi-instance.
 */
using ralsaLio.Api.Models;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Api.Factories
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    public abstract class MphGenericFactoryBase<TEntity, TEntityDto> : IMphGenericFactory<TEntity, TEntityDto>
        where TEntity : ralsaLio.Models.Interfaces.IEntity
        where TEntityDto : IEntityDto 
    {
        public abstract TEntity ConvertToDbEntity(TEntityDto dto, TEntity entity = default(TEntity));
        public abstract TEntityDto ConvertToDto(TEntity entity);
    }
}
