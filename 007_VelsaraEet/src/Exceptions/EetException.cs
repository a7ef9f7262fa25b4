using Velsara.Common.Extensions;
using Velsara.Eet.Constants;
using System;

namespace Velsara.Eet.Exceptions {
	public class EetException : Exception {
		/// Kód chyby EET
		/// 0 - Zpráva ve správné struktuře byla přijata a zpracována bez chyby.
		/// 2 - Chyba – XML zpráva není well-formed.
		/// 3 - Chyba – XML zpráva neodpovídá XML schématu.
		/// 4 - Chyba – Prvek SOAP těla nesplňuje podmínky.
		/// 5 - Chyba – Poplatník má zablokován příjem tržeb
		/// 6 - Chyba – Neplatné DIČ
		/// 7 - Chyba – Na vstupu došlo k chybě zprávy.
		/// 8 - Technická anebo neočekávaná chyba při zpracování zprávy.
		/// 1000 - Chyba status code.
		/// 1001 - Chyba – Požadavek vypršel
		/// 1002 - Error, internet connection not found
		/// 1003 - Error, when request xml file vas created
		/// 1004 - Error, settings not set
		private const string EetErrorName = "EetError";

		/// <summary>
		/// The error type is stored in Exception.Data under EetErrorName rather than in a field.
		/// </summary>
		public EetException(ErrorType error, string message)
			: base(message) {
			EetError = error;
		}

		public ErrorType EetError {
			// Reads back from Data, so a missing entry yields the default value cast to ErrorType.
			get => (ErrorType)Data.GetValueOrDefault(EetErrorName);
			private set { Data[EetErrorName] = value; }
		}
	}
}
