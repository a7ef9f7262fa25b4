/*
 * Builds an email body from a message followed by the company's signature block.
 */
using System;
using ralsaLio.Models;

namespace ralsaLio.Utils
{
    public static class EmailHelper
    {
        public static string GetEmailBody(Company company, string message)
        {
            // The full name follows the message directly, so any line break between them must
            // already be inside the message. The last line has no trailing break.
            return $"{message}{company.FullName}{Environment.NewLine}" +
                   $"{company.CompanyNameWithAffix}{Environment.NewLine}" +
                   $"{company.Street} {company.Number}{Environment.NewLine}" +
                   $"{company.Zip} {company.City}";
        }
    }
}
