/*
 * String codes for licence and customer info messages. One constant's value drops a word from its
 * identifier, so compare against the value, not nameof.
 */
namespace ralsaLio.Api.Models.AdditionalInformation
{
	public static class InfoMessageCodes
	{
		public const string PohodaLicenceValidationInProgress = "PohodaLicenceValidationInProgress";
		public const string CompanyPohodaCustomerInfoNotFilled = "CompanyCustomerInfoNotFilled";
		public const string CompanyPohodaLicenceInvalid = "CompanyPohodaLicenceInvalid";
		public const string PohodaLicenceVerificationCannotBeStarted = "PohodaLicenceVerificationCannotBeStarted";
		public const string CompanyPohodaLicenceValid = "CompanyPohodaLicenceValid";
	}
}
