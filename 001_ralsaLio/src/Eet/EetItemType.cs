/*
 * EET item kinds whose display names come from Strings resource keys. Each key except the one for
 * NotSet is written with nameof and equals the member name, so renaming a member also renames the
 * key it looks up. NotSet uses the key NotSelected instead.
 */
using ralsaLio.Resources;
using System.ComponentModel.DataAnnotations;

namespace ralsaLio.Eet
{
    public enum EetItemType
    {
        [Display(Name = "NotSelected", ResourceType = typeof(Strings))]
        NotSet,
        [Display(Name = nameof(Coupon), ResourceType = typeof(Strings))]
        Coupon,
        [Display(Name = nameof(UsedGoodsBasicVatRate), ResourceType = typeof(Strings))]
        UsedGoodsBasicVatRate,
        [Display(Name = nameof(UsedGoodsFirstReducedVatRate), ResourceType = typeof(Strings))]
        UsedGoodsFirstReducedVatRate,
        [Display(Name = nameof(UsedGoodsSecondReducedVatRate), ResourceType = typeof(Strings))]
        UsedGoodsSecondReducedVatRate,
        [Display(Name = nameof(Exempt), ResourceType = typeof(Strings))]
        Exempt,
        [Display(Name = nameof(TravelService), ResourceType = typeof(Strings))]
        TravelService,
    }
}
