/*
 * Finds the default selling price and leaves two decisions to subclasses: whether a default is
 * configured, and how a price is matched to it. GetDefaultSellingPrice returns the first
 * non-deleted price that matches, or null when no default is configured.
 * GetDefaultOrBasicSellingPrice searches the repository's valid, ordered list instead and falls
 * back step by step.
 */
using System;
using System.Linq;
using System.Threading;
using ralsaLio.Constants;
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Services.DefaultSellingPrice
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    abstract class DefaultSellingPriceServiceBase : IDefaultSellingPriceService
    {
        private SellingPriceRepository sellingPriceRepository;
        
        private SellingPriceRepository SellingPriceRepository =>
            sellingPriceRepository ?? (sellingPriceRepository = ContainerProvider.Resolve<SellingPriceRepository>());

        public SellingPrice GetDefaultSellingPrice(CancellationToken token = default)
        {
            if (!IsDefaultSellingPriceDefined())
            {
                return null;
            }
            
            // Cancellation is checked once, before the query, and not while it runs.
            token.ThrowIfCancellationRequested();
            
            return SellingPriceRepository.GetQuery(DeletedRecord.Without)
                .FirstOrDefault(DefaultSellingPricePredicate);
        }

        public SellingPrice GetDefaultOrBasicSellingPrice()
        {
            var validCzSellingPrices = SellingPriceRepository.GetValidAndInCzCurrencyOrdered();
            // Choice order: the configured default if one is defined, otherwise the first
            // BasicPrice entry. If that finds nothing, the first entry of the list is used, and
            // null is returned only when the list is empty.
            return validCzSellingPrices.FirstOrDefault(IsDefaultSellingPriceDefined()
                       ? DefaultSellingPricePredicate
                       : price => price.Type == SellingPriceType.BasicPrice)
                   ?? validCzSellingPrices.FirstOrDefault();
        }

        protected abstract bool IsDefaultSellingPriceDefined();
        protected abstract Func<SellingPrice, bool> DefaultSellingPricePredicate { get; }
    }
}
