/*
 * Describes the signed-in user: identity, company details, newsletter and licence-term flags,
 * two-factor settings, company rights, and default centre, activity and selling price.
 */
namespace ralsaLio.Api.Models
{
    using System;
    using System.Linq;

    public class UserInfoDto
    {
        public Guid Guid { get; set; }

        public string UserName { get; set; }

        public string FullName { get; set; }

        public string JobTitle { get; set; }

        public string IC { get; set; }

        public string CompanyName { get; set; }

        public string Street { get; set; }

        public string ZIP { get; set; }

        public string City { get; set; }

        public bool SubscribeNewsletters { get; set; }

        public string[] CompanyRoles { get; set; }

        /// <summary>
        /// True only when CompanyRoles holds exactly "owner", compared case-sensitively; null roles
        /// give false.
        /// </summary>
        public bool IsAdmin => CompanyRoles != null && CompanyRoles.Contains("owner");

        public bool AgreedWithNewLicenseTerms { get; set; }

        public bool TwoFactorEnabled { get; set; }

        public TwoFactorType TwoFactorType { get; set; }

        public UserCompanyRightsDto UserCompanyRights { get; set; }

        public Guid? DefaultCentreGuid { get; set; }

        public Guid? DefaultActivityGuid { get; set; }

        public Guid? DefaultSellingPriceGuid { get; set; }
    }
}
