/*
 * Returns the default selling price, through a cancellable variant and a separate default-or-basic
 * variant.
 */
using ralsaLio.Models;
using System.Threading;

namespace ralsaLio.Services.DefaultSellingPrice
{
    public interface IDefaultSellingPriceService
    {
        SellingPrice GetDefaultSellingPrice(CancellationToken token = default);

        SellingPrice GetDefaultOrBasicSellingPrice();
    }
}
