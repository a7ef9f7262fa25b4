/*
 * Support report form data that adds a database flag and a file list. AttachDatabase decides what
 * ServiceBoxService puts into the zip and what it names the zip.
 */
using ralsaLio.Resources;
using System.Collections.Generic;

namespace ralsaLio.ServiceBox.Data
{
    public class ServiceBoxDataContainer : ServiceBoxDataContainerBase
    {
        public bool AttachDatabase { get; set; }

        public List<ServiceBoxFile> Files { get; set; }

        protected override string GetSubject()
        {
            return Strings.CustomerSupportReport;
        }
    }
}
