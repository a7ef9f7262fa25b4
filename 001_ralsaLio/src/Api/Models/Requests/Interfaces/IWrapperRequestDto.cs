/*
 * Wraps a request payload of type TData in the settable RequestData property.
 */
namespace ralsaLio.Api.Models.Requests.Interfaces
{
	public interface IWrapperRequestDto<TData>
	{
		TData RequestData { get; set; }
	}
}
