/*
 * Supplies the file part of a ServiceBox request, turning each attached file into an element
 * holding its name and Base64 content.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ralsaLio.ServiceBox.Data;

namespace ralsaLio.ServiceBox.XmlRequest
{
    public class ServiceBoxXmlRequest : ServiceBoxXmlRequestBase<ServiceBoxDataContainer>
    {
        protected override IEnumerable<XElement> GetServiceBoxFileElements(ServiceBoxDataContainer data)
        {
            var files = data.Files;

            // A null or empty file list yields an empty sequence; elements are produced lazily as
            // the caller enumerates.
            if (files != null)
            {
                if (!files.Any()) yield break;

                foreach (var file in files)
                {
                    yield return new XElement(
                        ServiceBoxXmlNames.ServiceBoxFile,
                        new XElement(ServiceBoxXmlNames.FileName, file.Name),
                        new XElement(ServiceBoxXmlNames.Content, file.Base64Content)
                    );
                }
            }
        }
    }
}
