/*
 * Converts between an entity and its DTO; the entity argument defaults, so callers may omit an
 * existing entity.
 */
using ralsaLio.Api.Models;
using ralsaLio.Models.Interfaces;

namespace ralsaLio.Api.Factories
{
	public interface IMphGenericFactory<TEntity, TEntityDto> where TEntity : IEntity where TEntityDto : IEntityDto
	{
		TEntity ConvertToDbEntity(TEntityDto dto, TEntity entity = default);

		TEntityDto ConvertToDto(TEntity entity);
	}
}
