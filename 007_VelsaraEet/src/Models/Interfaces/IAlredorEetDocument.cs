using System.Collections.Generic;

namespace Velsara.Eet.Models.Interfaces {
	/// <summary>
	/// Document whose items are split into the EET sale amounts it holds.
	/// </summary>
	public interface IAlredorEetDocument : IEetSaleAmounts {
		IEnumerable<IAlredorEetDocumentItem> Items { get; }
		decimal RoundingAmount { get; }
	}
}
