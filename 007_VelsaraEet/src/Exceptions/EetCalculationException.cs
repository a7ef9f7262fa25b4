/*
 * Raised by the EET amount calculation when an item's VAT rate conflicts with its type.
 */
using System;

namespace Velsara.Eet.Exceptions {
	public class EetCalculationException : Exception {
		public EetCalculationException(string message) : base(message) { }
	}
}
