/*
 * Handles replies to accounting exports. ProcessResponse has an empty body, so a reply changes no
 * document, repository or result detail, and GetEntityElement throws NotSupportedException if it
 * is called.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using ralsaLio.Constants;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Repositories.CompanyDatabase.Documents;

namespace ralsaLio.Xml
{
    public class AccountingResponseManagerHelper : ResponseManagerHelperBase<Document, SaleVoucherRepository>
    {
        protected override XElement GetEntityElement(XElement entityResponse)
        {
            throw new NotSupportedException();
        }

        public override void ProcessResponse(XDocument xResponse, List<Document> entityList, SaleVoucherRepository entityRepository, SynchronizationResultDetail synchronizationResultDetail)
        {
        }
    }
}
