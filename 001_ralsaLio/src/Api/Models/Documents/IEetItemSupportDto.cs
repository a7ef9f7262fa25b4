/*
 * Exposes a settable Eet item type on item DTOs.
 */
using ralsaLio.Eet;

namespace ralsaLio.Api.Models.Documents
{
	public interface IEetItemSupportDto
	{
		EetItemType EetItemType { get; set; }
	}
}
