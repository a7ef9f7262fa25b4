/*
 * Clears the stored state of the document being created, using the document names provider. It
 * saves the EET status as an int, so the struct overload of GetPropertyValue can read it back.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ralsaLio.Eet;
using ralsaLio.Providers;

namespace ralsaLio.AppProperties
{
    public class DocumentAppPropertiesService : AppPropertiesServiceBase, IDocumentAppPropertiesService
    {
        protected override List<string> GetPropertyNames() => ContainerProvider.Resolve<IDocumentAppPropertyNamesProvider>().PropertyNames;

        public Task SaveEetStatusToAppPropertyAsync(DocumentEetStatusEnum eetStatus) => ApplicationProperty.SavePropertyValueAsync(AppPropertyNames.DocumentEetStatus, (int)eetStatus);
    }
}
