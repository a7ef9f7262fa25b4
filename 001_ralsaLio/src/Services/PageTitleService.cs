/*
 * Maps page names to localized titles taken from the resource strings.
 */
using System;
using System.Collections.Generic;
using ralsaLio.Resources;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Services
{
    [IocRegisterIncludingInterfacesAsSingleton]
    internal class PageTitleService : IPageTitleService
    {
        /// <summary>
        /// The resource values are read once, when the instance is built. Keys use the default
        /// case-sensitive string comparison.
        /// </summary>
        private readonly Dictionary<string, string> pageTitles = new Dictionary<string, string>
        {
            { "CashBoxPage", Strings.CashBox },
            { "BackupPage", Strings.Backup },
            { "SettingsPage", Strings.Settings },
            { "InitPage", Strings.CompanyUnitCreation },
            { "CompanyUnitSelectionPage", Strings.CompanyUnitSelection },
        };

        public string GetPageTitle(string pageName)
        {
            // Any page name without an entry throws. ContainsKey also throws ArgumentNullException
            // for a null name.
            if (!pageTitles.ContainsKey(pageName))
            {
                throw new NotImplementedException($"Parameter value '{pageName}' is not implemented.");
            }

            return pageTitles[pageName];
        }
    }
}
