using System.Collections.Generic;
using Velsara.Calculations.Constants;
using Velsara.Eet.Calculations;
using Velsara.Eet.Constants;
using Velsara.Eet.Exceptions;
using Velsara.Eet.Models.Interfaces;
using Xunit;

namespace ralsaLio.Tests.Eet
{
    public class DocumentEetCalculationServiceTests
    {
        private class Item : IAlredorEetDocumentItem
        {
            public AlredorEetItemType AlredorEetItemType { get; set; }
            public VatRateTypeEnum AlredorVatRateType { get; set; }
            public decimal Price { get; set; }
            public decimal Vat { get; set; }
            public decimal PriceWithVat => Price + Vat;
            public bool ReverseCharge { get; set; }
        }

        private class Document : IAlredorEetDocument
        {
            public List<Item> ItemList { get; } = new List<Item>();
            public IEnumerable<IAlredorEetDocumentItem> Items => ItemList;
            public decimal RoundingAmount { get; set; }
            public decimal? SaleTotalAmount { get; set; }
            public decimal? BasicVatRateTotalTaxBase { get; set; }
            public decimal? BasicVatRateTotalVat { get; set; }
            public decimal? FirstReducedVatRateTotalTaxBase { get; set; }
            public decimal? FirstReducedVatRateTotalVat { get; set; }
            public decimal? SecondReducedVatRateTotalTaxBase { get; set; }
            public decimal? SecondReducedVatRateTotalVat { get; set; }
            public decimal? IntendedSubsequentDrawingOrSettlementPaymentsTotalAmount { get; set; }
            public decimal? SubsequentDrawingOrSettlementPaymentsTotalAmount { get; set; }
            public decimal? UsedGoodsSaleWithBasicVatRateTotalAmount { get; set; }
            public decimal? UsedGoodsSaleWithFirstReducedVatRateTotalAmount { get; set; }
            public decimal? UsedGoodsSaleWithSecondReducedVatRateTotalAmount { get; set; }
            public decimal? TaxFreeTaxBaseTotalAmount { get; set; }
            public decimal? TravelServiceTotalAmount { get; set; }
        }

        [Fact]
        public void AmountsAreSummedPerVatRate()
        {
            var document = new Document { RoundingAmount = 0.50m };
            document.ItemList.Add(new Item { AlredorVatRateType = VatRateTypeEnum.BasicVatRate, Price = 100m, Vat = 21m });
            document.ItemList.Add(new Item { AlredorVatRateType = VatRateTypeEnum.BasicVatRate, Price = 50m, Vat = 10.50m });
            document.ItemList.Add(new Item { AlredorVatRateType = VatRateTypeEnum.FirstReducedVatRate, Price = 200m, Vat = 30m });

            new DocumentEetCalculationService().CalculateAndSetEetAmounts(document);

            Assert.Equal(412.00m, document.SaleTotalAmount);
            Assert.Equal(150m, document.BasicVatRateTotalTaxBase);
            Assert.Equal(31.50m, document.BasicVatRateTotalVat);
            Assert.Equal(200m, document.FirstReducedVatRateTotalTaxBase);
            Assert.Equal(30m, document.FirstReducedVatRateTotalVat);
            Assert.Null(document.SecondReducedVatRateTotalTaxBase);
            Assert.Null(document.SecondReducedVatRateTotalVat);
            Assert.Null(document.TaxFreeTaxBaseTotalAmount);
        }

        [Fact]
        public void ExemptItemOutsideZeroVatRateIsRefused()
        {
            var document = new Document();
            document.ItemList.Add(new Item { AlredorEetItemType = AlredorEetItemType.Exempt, AlredorVatRateType = VatRateTypeEnum.BasicVatRate, Price = 100m, Vat = 21m });

            Assert.Throws<EetCalculationException>(() => new DocumentEetCalculationService().CalculateAndSetEetAmounts(document));
        }
    }
}
