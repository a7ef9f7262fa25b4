using System.ComponentModel.DataAnnotations;
using Velsara.Eet.Resources;

namespace Velsara.Eet.Constants {
	/// <summary>
	/// EET type of a sale item; the app's items use it under the name EetItemType.
	/// Each display name is a key in the Strings resources; NotSet uses the key NotSelected, which
	/// differs from its own name, and the others use nameof, so renaming a member also changes the
	/// key.
	/// </summary>
	public enum AlredorEetItemType {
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
