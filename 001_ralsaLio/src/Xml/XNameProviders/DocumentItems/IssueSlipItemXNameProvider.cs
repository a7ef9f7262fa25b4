/*
 * Names issue slip item elements "vydejkaItem" in VydNamespace; every other item name comes from
 * the base class.
 */
using System.Xml.Linq;
using ralsaLio.Constants.Xml;
using ralsaLio.Models.Documents.IssueSlip;

namespace ralsaLio.Xml.XNameProviders.DocumentItems
{
    public class IssueSlipItemXNameProvider : DocumentItemXNameProviderBase<IssueSlipItem>
    {
        protected override XNamespace Namespace => XmlNamespace.VydNamespace;
        protected override string Item => "vydejkaItem";
    }
}
