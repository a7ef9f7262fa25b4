/*
 * Error codes covering document numbering, sync locks, device mismatch, rights and deleted or
 * missing records. Members take values from 0 in declaration order, so reordering renumbers them.
 */
namespace ralsaLio.Api
{
	public enum ErrorCode
	{
		InvalidDocumentNumber,
		RecordLockedPhSync,
		OnServerIsNewerVersion,
		DeviceInstallationGuidIsNotSameAsRalsalioRegisteredDevice,
		NotImplemented,
		CompanyNotFound,
		DocumentDocumentNumberExists,
		SaleVoucherNotFound,
		SaleVoucherDeleted,
		SaleVoucherHasNotValidPaymentType,
		NotEnoughRights,
		DocumentTerminalStatusCollision,
		IssueSlipDeleted,
		ItemTemplateNotFound,
		ItemTemplateDeleted,
		OnlyQuantityDiscountEanPluCanBeChangedOnItemTemplateFromPH,
		ItemTemplateTypeCanNotBeChanged,
		ItemTemplateNoAvailableQuantity,
		BusinessPartnerDeleted
	}
}
