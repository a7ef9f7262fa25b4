using System;
using ralsaLio.Eet;

namespace ralsaLio.Api.Models.Documents
{
	/// <summary>
	/// Electronic sales-registration fields carried on a server document; all amounts are totals of
	/// the receipt in Czech crowns.
	/// </summary>
	public interface IEetSupportDto
	{
		// Podpisovy kod poplatnika
		string EetTaxPayerSignatureCode { get; set; }

		// Identifikator bezpecnostniho kodu
		string EetTaxPayerSecurityCode { get; set; }

		// Fiskalni identifikacni kod
		string EetFiscalIdentificationCode { get; set; }

		// Identifikator provozovny
		int? EetBusinessPremisesId { get; set; }

		// Identifikator pokladniho zarizeni
		string EetCashRegisterId { get; set; }

		// Pokud je true tak jde o overovaci rezim odesilani
		bool? EetIsVerificationSendingMode { get; set; }

		// Rezim prodeje
		int? EetSaleMode { get; set; }

		// Datum a cas prodeje
		DateTimeOffset? EetSaleDate { get; set; }

		// Datum a cas odeslani dat
		DateTimeOffset? EetSendingDate { get; set; }

		// Datum a cas prijeti dat
		DateTimeOffset? EetReceivedDate { get; set; }

		// Data ze response souboru
		string EetResponseDetailsData { get; set; }

		// Stav eet
		DocumentEetStatusEnum EetStatus { get; set; }

		// Error kod
		int? EetErrorCode { get; set; }

		// Request xml
		string EetRequestXml { get; set; }

		// Response xml
		string EetResponseXml { get; set; }

		// Thumbprint certifikatu
		string EetCertificateThumbprint { get; set; }

		// Celkova castka u zbozi ve stavu upotrebeneho zbozi (v CZK)
		decimal? EetUsedGoodsSaleWithBasicVatRateTotalAmount { get; set; }

		// Celkova castka u zbozi ve stavu upotrebeneho zbozi (v CZK)
		decimal? EetUsedGoodsSaleWithFirstReducedVatRateTotalAmount { get; set; }

		// Celkova castka u zbozi ve stavu upotrebeneho zbozi (v CZK)
		decimal? EetUsedGoodsSaleWithSecondReducedVatRateTotalAmount { get; set; }

		// Celkova castka plateb urcenych k naslednemu cerpani nebo zuctovani (v CZK) 
		decimal? EetIntendedSubsequentDrawingOrSettlementPaymentsTotalAmount { get; set; }

		// Celkova castka plateb, ktere jsou naslednym cerpanim nebo zuctovanim (v CZK)
		decimal? EetSubsequentDrawingOrSettlementPaymentsTotalAmount { get; set; }

		// Celkova castka u sluzby cestovniho ruchu (v CZK)
		decimal? EetTravelServiceTotalAmount { get; set; }
		
		// Celkova castka u zaklady dane (osvobozeno od DPH) (v CZK)
		decimal? EetTaxFreeTaxBaseTotalAmount { get; set; }

		// Celkova castka zaklady dane (zakladni sazba DPH) (v CZK)
		decimal? EetBasicVatRateTotalTaxBase { get; set; }

		// Celkova castka DPH (zakladni sazba DPH) (v CZK)
		decimal? EetBasicVatRateTotalVat { get; set; }

		// Celkova castka zakladu dane (prvni snizena sazba DPH) (v CZK)
		decimal? EetFirstReducedVatRateTotalTaxBase { get; set; }

		// Celkova castka DPH (prvni snizena sazba DPH) (v CZK)
		decimal? EetFirstReducedVatRateTotalVat { get; set; }

		// Celkova castka zakladu dane (druha snizena sazba DPH) (v CZK)
		decimal? EetSecondReducedVatRateTotalTaxBase { get; set; }

		// Celkova castka DPH (druha snizena sazba DPH) (v CZK)
		decimal? EetSecondReducedVatRateTotalVat { get; set; }

		// Celkova trzba (v CZK)
		decimal? EetSaleTotalAmount { get; set; }
	}
}
