/*
 * Selling-price default for the two sync types in the attributes: the active company's
 * DefaultSellingPrice, matched against each price's PhId rather than its Id. The predicate reads
 * the company and value unchecked, so IsDefaultSellingPriceDefined must return true first.
 */
using System;
using ralsaLio.Constants;
using ralsaLio.Models;
using ralsaLio.Utils;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Services.DefaultSellingPrice
{
    [IocSyncTypeDependency(SyncTypeEnum.MServer)]
    [IocSyncTypeDependency(SyncTypeEnum.Package)]
    class NonMphDefaultSellingPriceService : DefaultSellingPriceServiceBase
    {
        protected override bool IsDefaultSellingPriceDefined()
        {
            var activeCompany = CompanyCacheProvider.ActiveCompany;
            return activeCompany != null && activeCompany.DefaultSellingPrice.HasValue;
        }

        protected override Func<SellingPrice, bool> DefaultSellingPricePredicate =>
            sellingPrice => sellingPrice.PhId == CompanyCacheProvider.ActiveCompany.DefaultSellingPrice.Value;
    }
}
