/*
 * Checks an e-mail address against one case-insensitive regular expression and rejects null before
 * matching.
 */
using System;
using System.Text.RegularExpressions;
using Velsara.Common.Services.Interfaces;

namespace Velsara.Common.Services
{
    public class EmailValidationService : IEmailValidationService
    {
        private const string EmailRegex = @"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
                                          @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$";

        public bool IsValidEmail(string email)
        {
            if (email == null)
            {
                return false;
            }

            // The 250 ms timeout bounds matching time; when it runs out, Regex.IsMatch throws
            // RegexMatchTimeoutException rather than returning false.
            return Regex.IsMatch(email, EmailRegex, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
        }
    }
}
