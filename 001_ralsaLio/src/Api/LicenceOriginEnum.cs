/*
 * Where a licence comes from, with None as the zero value.
 */
namespace ralsaLio.Api
{
	public enum LicenceOriginEnum
	{
		None,
		Standalone,
		PhLicence
	}
}
