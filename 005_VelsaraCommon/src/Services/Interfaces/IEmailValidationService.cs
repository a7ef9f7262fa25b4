/*
 * Contract for deciding whether a string is a valid e-mail address.
 */
namespace Velsara.Common.Services.Interfaces
{
    public interface IEmailValidationService
    {
        bool IsValidEmail(string email);
    }
}
