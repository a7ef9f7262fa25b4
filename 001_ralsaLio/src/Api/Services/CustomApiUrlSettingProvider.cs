/*
 * Reads the custom API URL flag and URL from application properties once, keeps them in memory and
 * writes both back on save.
 */
using System.Threading.Tasks;
using ralsaLio.Models;
using ralsaLio.Utils.Attributes;
using ApiConstants = ralsaLio.Api.ApiConstants;
using ApplicationProperty = ralsaLio.AppProperties.ApplicationProperty;
using ApplicationVersionConstants = ralsaLio.Constants.ApplicationVersion;

namespace ralsaLio.Api.Services
{
    [IocRegisterIncludingInterfacesAsSingleton]
    public class CustomApiUrlSettingProvider : ICustomApiUrlSettingsProvider
    {
        private CustomApiUrlSettings settings;

        /// <summary>
        /// Built on first read and reused afterwards, so later changes to the stored properties are
        /// not reread. A missing flag reads as false. In the Store build a missing URL becomes the
        /// default API URL; other builds keep it null.
        /// </summary>
        public CustomApiUrlSettings Settings
        {
            get
            {
                if (settings == null)
                {
                    settings = new CustomApiUrlSettings
                    {
                        IsCustomApiUrlUsed = ApplicationProperty.GetPropertyValue<bool>("IsCustomApiUrlUsed") ?? false,
                        CustomApiUrl = ApplicationProperty.GetStringPropertyValue("CustomApiUrl")
                    };

                    if (settings.CustomApiUrl == null && ApplicationVersionConstants.GetVersion() == ralsaLio.Constants.ApplicationVersionEnum.Store)
                    {
                        settings.CustomApiUrl = ApiConstants.Server.DefaultApiUrl;
                    }
                }

                return settings;
            }
        }

        /// <summary>
        /// Goes through Settings, so saving before any read first loads the stored values. The flag
        /// is saved before the URL.
        /// </summary>
        public async Task SaveSettings()
        {
            await ApplicationProperty.SavePropertyValueAsync("IsCustomApiUrlUsed", Settings.IsCustomApiUrlUsed);
            await ApplicationProperty.SavePropertyValueAsync("CustomApiUrl", Settings.CustomApiUrl);
        }
    }
}
