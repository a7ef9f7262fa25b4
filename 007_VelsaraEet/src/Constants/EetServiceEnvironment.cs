/*
 * Selects which EET service URL the client sends sales to.
 */
namespace Velsara.Eet.Constants {
	public enum EetServiceEnvironment {
		Playground,
		Production,
	}
}
