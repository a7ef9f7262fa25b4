/*
 * Removes a set of keys, supplied by each subclass, from the application properties and then saves
 * the store.
 */
using ralsaLio.Utils.Attributes;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ralsaLio.AppProperties
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    public abstract class AppPropertiesServiceBase : IAppPropertiesService
    {
        public Task ClearAppPropertiesAsync()
        {
            // Removing a key that is not present does nothing, so the list may name keys that were
            // never saved.
            foreach (var propertyName in GetPropertyNames())
            {
                ApplicationProperty.ApplicationProperties.Remove(propertyName);
            }

            return ApplicationProperty.SavePropertiesAsync();
        }

        protected abstract List<string> GetPropertyNames();
    }
}
