/*
 * Exposes one get-only flag, IsReadOnlyUser, for consumers to query.
 */
namespace ralsaLio.Api.Services
{
	public interface IReadOnlyUserService
	{
		bool IsReadOnlyUser { get; }
	}
}
