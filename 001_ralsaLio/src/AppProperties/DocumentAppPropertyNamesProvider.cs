/*
 * Lists the property keys that hold the document in progress, such as items, payments, partner and
 * EET status, which DocumentAppPropertiesService removes together. None of them is in a company
 * names list, so they are kept under their plain names rather than per company unit.
 */
using System.Collections.Generic;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.AppProperties
{
    [IocRegisterIncludingInterfacesAsSingleton]
    internal class DocumentAppPropertyNamesProvider : IDocumentAppPropertyNamesProvider
    {
        public List<string> PropertyNames { get; } = new List<string>
        {
            AppPropertyNames.WasCreatingOfDocumentEnded,
            AppPropertyNames.DocumentEetStatus,
            AppPropertyNames.BusinessPartner,
            AppPropertyNames.DocumentItems,
            AppPropertyNames.ItemCounter,
            AppPropertyNames.SelectedSellingPriceId,
            AppPropertyNames.IsBusinessPartnerSellingPriceId,
            AppPropertyNames.DelayedDocumentAccount,
            AppPropertyNames.DocumentInternalNote,
            AppPropertyNames.DocumentPayments,
            AppPropertyNames.OperationId
        };
    }
}
