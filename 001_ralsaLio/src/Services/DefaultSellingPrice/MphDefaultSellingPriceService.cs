/*
 * Selling-price default for the sync type in the attribute: the current user's
 * DefaultSellingPriceGuid, matched against each price's Id. The predicate reads CurrentUser on
 * every call, so it relies on IsDefaultSellingPriceDefined having returned true first.
 */
using System;
using ralsaLio.Api.Models;
using ralsaLio.Api.Services;
using ralsaLio.Constants;
using ralsaLio.Models;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Services.DefaultSellingPrice
{
    [IocSyncTypeDependency(SyncTypeEnum.MPohoda)]
    class MphDefaultSellingPriceService : DefaultSellingPriceServiceBase
    {
        protected override bool IsDefaultSellingPriceDefined()
        {
            var currentUser = MphUserProvider.CurrentUser;
            
            return currentUser != null && currentUser.DefaultSellingPriceGuid.HasValue;
        }

        protected override Func<SellingPrice, bool> DefaultSellingPricePredicate =>
            sellingPrice => sellingPrice.Id == MphUserProvider.CurrentUser.DefaultSellingPriceGuid.Value;
    }
}
