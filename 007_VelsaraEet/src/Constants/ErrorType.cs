namespace Velsara.Eet.Constants {
	/// <summary>
	/// Values 0 to 8 are the service's own codes; 1000 and above are raised by the client; -1 marks
	/// a temporary technical error.
	/// </summary>
	public enum ErrorType {
		TemporaryTechnicalError = -1,
		SaleRegistrationRequestSuccessfullyProcessed = 0, //Zpráva ve správné struktuře byla přijata a zpracována bez chyby.
		XmlEncodingInvalid = 2, //Chyba – XML zpráva není well-formed.
		XmlMessageStructureInvalid = 3, //Chyba – XML zpráva neodpovídá XML schématu.
		SoapMessageSignatureInvalid = 4, //Chyba – Prvek SOAP těla nesplňuje podmínky.
		TaxPayerSecurityCodeInvalid = 5, //Chyba – Poplatník má zablokován příjem tržeb
		TaxIdentificationNumberStructureInvalid = 6, //Chyba – Neplatné DIČ
		MessageTooBig = 7, //Chyba – Na vstupu došlo k chybě zprávy.
		TechnicalOrDataError = 8, //Technická anebo neočekávaná chyba při zpracování zprávy.

		UnexpectedError = 1000,
		EetSendingTimeout = 1001,
		NoInternetConnection = 1002,
		RequestXmlValidationError = 1003,
		InvalidData = 1004,
	}
}
