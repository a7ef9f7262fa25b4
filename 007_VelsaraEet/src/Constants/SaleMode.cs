/*
 * Enumerates the two sale modes, Common and Simplified.
 */
namespace Velsara.Eet.Constants {
	public enum SaleMode {
		Common,
		Simplified
	}
}
