/*
 * Registration number import for a differential export. The request carries a diff-export element
 * set to true, and no previously stored entities are handed back to be marked as deleted.
 */
using System.Collections.Generic;
using ralsaLio.Constants.Xml;
using ralsaLio.Models.Helpers;
using System.Xml.Linq;

namespace ralsaLio.Xml
{
    public class DifferentialRegistrationNumberImportManager : RegistrationNumberImportManager
    {
        protected override List<IdPhIdHolder> MarkMissingEntitiesAsDeleted(List<IdPhIdHolder> previousStoredEntities)
        {
            return new List<IdPhIdHolder>();
        }

        protected override XElement GetDiffExportElement()
        {
            return new XElement(CashBoxXmlName.RalsaLioDiffExport, true);
        }
    }
}
