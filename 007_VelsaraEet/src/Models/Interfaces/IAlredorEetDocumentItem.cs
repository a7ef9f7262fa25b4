using Velsara.Calculations.Constants;
using Velsara.Eet.Constants;

namespace Velsara.Eet.Models.Interfaces {
	/// <summary>
	/// Document item as the EET amounts calculation reads it.
	/// </summary>
	public interface IAlredorEetDocumentItem {
		AlredorEetItemType AlredorEetItemType { get; }
		VatRateTypeEnum AlredorVatRateType { get; }
		decimal Price { get; }
		decimal Vat { get; }
		decimal PriceWithVat { get; }
		bool ReverseCharge { get; }
	}
}
