/*
 * String keys for dialog parameters, each equal to its own constant name.
 */
namespace ralsaLio.PrismDialogs
{
    public class DialogParameterKeys
    {
        public const string DuplicateCompanyUnitName = nameof(DuplicateCompanyUnitName);
        public const string RestoreDialogResult = nameof(RestoreDialogResult);
    }
}
