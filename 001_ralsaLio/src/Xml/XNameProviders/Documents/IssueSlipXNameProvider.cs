/*
 * Gives issue slip documents the vydejka element names under the "vyd" prefix and VydNamespace,
 * which qualifies every name from the base class.
 */
using System.Xml.Linq;
using ralsaLio.Constants.Xml;
using ralsaLio.Models.Documents.IssueSlip;

namespace ralsaLio.Xml.XNameProviders.Documents
{
    public class IssueSlipXNameProvider : DocumentXNameProviderBase<IssueSlip, IssueSlipItem>
    {
        protected override string Document => "vydejka";
        protected override string DocumentResponse => "vydejkaResponse";
        protected override string Header => "vydejkaHeader";
        protected override string Detail => "vydejkaDetail";
        protected override string Summary => "vydejkaSummary";

        public override string NamespacePreffix => "vyd";
        public override XNamespace Namespace => XmlNamespace.VydNamespace;
    }
}
