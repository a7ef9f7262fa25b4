/*
 * Serializes issue slips with the shared document base. Of the four required hooks, only the
 * payment type writes anything; the three element hooks return null, so an issue slip's XML has no
 * extra header, after-items or after-summary elements.
 */
using ralsaLio.Constants.Xml;
using ralsaLio.Models.Documents.IssueSlip;
using System.Collections.Generic;
using System.Xml.Linq;

namespace ralsaLio.Xml.SerializationServices.Documents
{
    public class IssueSlipXmlSerializationService : DocumentXmlSerializationServiceBase<Models.Documents.IssueSlip.IssueSlip, IssueSlipItem>
    {
        public override string FolderName => "SKPV";

        /// <summary>
        /// Always returns a paymentType element, which is empty when PaymentMethodPhId is null. The
        /// isForOlderPohoda flag is not used here.
        /// </summary>
        protected override XElement GetPaymentMethodElement(IssueSlip document, bool isForOlderPohoda)
        {
            XElement paymentTypeElement = new XElement(DocumentXNameProvider.NsPaymentType);

            if (document.PaymentMethodPhId.HasValue)
            {
                paymentTypeElement.Add(new XElement(CommonXmlName.TypId, document.PaymentMethodPhId.Value));
            }

            return paymentTypeElement;
        }

        protected override IEnumerable<XElement> GetAdditionalHeaderElements(IssueSlip document)
        {
            return null;
        }

        protected override IEnumerable<XElement> GetElementsAfterItems(IssueSlip document, bool isForOlderPohoda)
        {
            return null;
        }

        protected override IEnumerable<XElement> GetElementsAfterSummary(IssueSlip document)
        {
            return null;
        }
    }
}
