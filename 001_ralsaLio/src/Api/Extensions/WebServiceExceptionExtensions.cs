/*
 * Reads a WebServiceException's response body as JSON into an MphException. If deserialization
 * throws, the error is logged and null is returned, so callers must check for null.
 */
using ralsaLio.Services;
using Newtonsoft.Json;
using ServiceStack;

namespace ralsaLio.Api.Extensions
{
	public static class WebServiceExceptionExtensions
	{
		public static MphException GetMphException(this WebServiceException webServiceException)
		{
			try
			{
				return JsonConvert.DeserializeObject<MphException>(webServiceException.ResponseBody);
			}
			catch (System.Exception ex)
			{
				ExceptionService.LogException(ex);
				return null;
			}
		}
	}
}
