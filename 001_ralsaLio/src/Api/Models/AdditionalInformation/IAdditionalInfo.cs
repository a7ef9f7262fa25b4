/*
 * Additional info with data, code, message and a read-only type; Newtonsoft.Json serializes it
 * through AdditionalInfoConverter.
 */
using Newtonsoft.Json;

namespace ralsaLio.Api.Models.AdditionalInformation
{
	[JsonConverter(typeof(AdditionalInfoConverter))]
	public interface IAdditionalInfo
	{
		object Data { get; set; }

		string Code { get; set; }

		string Message { get; set; }

		string Type { get; }
	}
}
