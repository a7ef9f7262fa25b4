/*
 * Applies the shared document response rules to sale vouchers and filters out some response
 * details. Details whose error number and XPath match one of three pairs are removed before
 * processing. A 623 detail whose requested value is notSend and produced value is notEnter still
 * sets the note and status, but is kept out of the result messages.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Velsara.Common.Extensions;
using ralsaLio.Constants.Xml;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Repositories.CompanyDatabase.Documents;

namespace ralsaLio.Xml.ResponseManagers.Documents
{
    /// <inheritdoc />
    public class SaleVoucherResponseManager : DocumentResponseManagerBase<Document, DocumentItem, SaleVoucherRepository>
    {
        // Methods
        #region Methods

        protected override List<XElement> RemoveIgnoredWarnings(List<XElement> responseDetails)
        {
            // Edits the given list in place and returns the same instance; details without an
            // error number or XPath element are always kept.
            responseDetails.RemoveAll(x =>
            {
                var errNoElement = x.Element(CommonXmlName.RdcErrNo);

                if (errNoElement == null)
                {
                    return false;
                }

                var xPathElement = x.Element(CommonXmlName.RdcXPath);

                if (xPathElement == null)
                {
                    return false;
                }

                // Each number is paired with its own path because && binds before ||; Contains is
                // case-sensitive, so 602 matches only when "pro:EET" appears somewhere in the
                // path.
                return errNoElement.Value.Equals("602", StringComparison.InvariantCulture)
                       && xPathElement.Value.Contains("pro:EET")
                       || errNoElement.Value.Equals("603", StringComparison.InvariantCulture)
                       && xPathElement.Value.Contains("pro:accounting")
                       || errNoElement.Value.Equals("622", StringComparison.InvariantCulture)
                       && xPathElement.Value.Contains("pro:stockItem");
            });

            return responseDetails;
        }

        protected override bool IgnoreError(XElement responseDetail, string errorNumber, bool addMessage)
        {
            if (errorNumber == "623")
            {
                var valueRequestedElement = responseDetail.Element(CommonXmlName.RdcValueRequested);
                var valueProducedElement = responseDetail.Element(CommonXmlName.RdcValueProduced);

                if (valueRequestedElement != null
                    && valueProducedElement != null
                    && ((string) valueRequestedElement == "notSend")
                    && ((string) valueProducedElement == "notEnter"))
                {
                    addMessage = false;
                }
            }

            return addMessage;
        }

        #endregion
    }
}
