using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;

using ralsaLio.MultiUnitSupport;
using Newtonsoft.Json;
using ralsaLio.Utils;
using ralsaLio.Providers;

namespace ralsaLio.AppProperties
{
    /// <summary>
    /// Reads and writes Xamarin.Forms application properties. Names listed for the active sync type
    /// are stored per company unit.
    /// </summary>
    public class ApplicationProperty
    {
        /// <summary>
        /// Gets the application properties.
        /// </summary>
        /// <value>The application properties.</value>
        public static IDictionary<string, object> ApplicationProperties
        {
            get
            {
                // With no current Application a new empty dictionary is returned each time, so
                // writes to it are lost.
                return Application.Current?.Properties ?? (new Dictionary<string, object>());
            }
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <returns>The value.</returns>
        /// <param name="applicationPropertyKey">Application property key.</param>
        public static string GetStringPropertyValue(string applicationPropertyKey)
        {
            // The existence check comes first because the indexer throws for a missing key.
            if (!ContainsValue(applicationPropertyKey))
            {
                return null;
            }

            return GetPropertyValue(applicationPropertyKey) as string;
        }

        public static T GetObjectPropertyValue<T>(string applicationPropertyKey) where T : class
        {
            if (!ContainsValue(applicationPropertyKey))
            {
                return null;
            }

            // Objects are stored as JSON strings; a value of another type reads as null.
            var rawData = GetPropertyValue(applicationPropertyKey) as string;
            if (string.IsNullOrEmpty(rawData))
            {
                return null;
            }

            return JsonConvert.DeserializeObject<T>(rawData);
        }

        /// <summary>
        /// Returns null when the key is missing or holds a value of another type.
        /// </summary>
        public static T? GetPropertyValue<T>(string applicationPropertyKey) where T : struct
        {
            if (!ContainsValue(applicationPropertyKey))
            {
                return null;
            }

            return GetPropertyValue(applicationPropertyKey) as T?;
        }

        /// <summary>
        /// A null value removes the key instead of storing null.
        /// </summary>
        public static Task SavePropertyValueAsync(string applicationPropertyKey, object value, bool saveImmediately = true)
        {
            var key = GetCompanyDependentKey(applicationPropertyKey);

            if (value == null)
            {
                if (ApplicationProperties.ContainsKey(key))
                {
                    ApplicationProperties.Remove(key);
                }
            }
            else
            {
                // Values stay only in memory until SavePropertiesAsync runs.
                ApplicationProperties[key] = value;
            }

            // With saveImmediately false, the caller must persist later.
            return (saveImmediately) ? SavePropertiesAsync() : Task.CompletedTask;
        }

        /// <summary>
        /// Does not await the save, so save errors are not seen here and the call returns before
        /// the save completes.
        /// </summary>
        public static void SavePropertyValue(string applicationPropertyKey, object value, bool saveImmediately = true)
        {
            SavePropertyValueAsync(applicationPropertyKey, value, saveImmediately);
        }

        public static Task SavePropertiesAsync()
        {
            return Application.Current.SavePropertiesAsync();
        }

        /// <summary>
        /// Gets the key with company unit identifier.
        /// </summary>
        /// <returns>The key with company unit identifier.</returns>
        /// <param name="companyUnitId">Company unit identifier.</param>
        /// <param name="key">Key.</param>
        public static string GetKeyWithCompanyUnitId(Guid companyUnitId, string key)
        {
            // "D" gives the hyphenated GUID, e.g.
            // "3f2504e0-4f89-11d3-9a0c-0305e82c3301_ReportsFilter".
            return $"{companyUnitId:D}_{key}";
        }

        /// <summary>
        /// Gets the property value.
        /// </summary>
        /// <returns>The property value.</returns>
        /// <param name="applicationPropertyKey">Application property key.</param>
        private static object GetPropertyValue(string applicationPropertyKey)
        {
            return ApplicationProperties[GetCompanyDependentKey(applicationPropertyKey)];
        }

        /// <summary>
        /// Determines whether this instance contains value for company specific application property.
        /// </summary>
        /// <returns><c>true</c> if this instance contains value for company specific application property; otherwise, <c>false</c>.</returns>
        /// <param name="applicationPropertyKey">Application property key.</param>
        private static bool ContainsValue(string applicationPropertyKey)
        {
            return ApplicationProperties.ContainsKey(GetCompanyDependentKey(applicationPropertyKey));
        }

        /// <summary>
        /// Gets the company dependent key.
        /// </summary>
        /// <returns>The company dependent key.</returns>
        /// <param name="applicationPropertyKey">Application property key.</param>
        private static string GetCompanyDependentKey(string applicationPropertyKey)
        {
            var names = new List<string>();
            if (CompanyCacheProvider.Settings != null)
            {
                var propertyNamesProvider = ContainerProvider.Resolve<ICompanyAppPropertyNamesProvider>(CompanyCacheProvider.Settings.SyncType);
                names = propertyNamesProvider.PropertyNames;
            }

            if (!names.Contains(applicationPropertyKey))
            {
                return applicationPropertyKey;
            }

            // Needs an active company unit; a listed name without one fails.
            var companyUnitCache = ContainerProvider.Resolve<IActiveCompanyUnitCache>();
            var companyUnitId = companyUnitCache.ActiveCompanyUnit.Id;

            return GetKeyWithCompanyUnitId(companyUnitId, applicationPropertyKey);
        }
    }
}
