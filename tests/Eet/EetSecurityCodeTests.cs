using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Velsara.Eet.Models;
using Xunit;

namespace ralsaLio.Tests.Eet
{
    public class EetSecurityCodeTests
    {
        [Fact]
        public async Task IntegrityCodesOfFixedSaleFollowTheEetStandard()
        {
            var client = await EetTestEnvironment.CreateClient();
            var items = new TaxPayerSignatureCodeItems
            {
                TaxIdentificationNumber = "CZ00000019",
                BusinessPremisesId = 273,
                CashRegisterId = "/5546/RO24",
                ReceiptSerialNumber = "0/6460/ZQ42",
                SaleTotalAmount = 34113m,
                SaleDate = new DateTimeOffset(2016, 8, 5, 0, 30, 12, TimeSpan.FromHours(2)),
            };

            SaleIntegrityCodes codes = client.GenerateIntegrityCodes(items).IntegrityCodes;

            const string plainText = "CZ00000019|273|/5546/RO24|0/6460/ZQ42|2016-08-05T00:30:12+02:00|34113.00";
            Assert.Equal(plainText, codes.DiagnosticData.PlainText);
            byte[] signatureCode = Convert.FromBase64String(codes.TaxPayerSignatureCode);
            Assert.Equal(256, signatureCode.Length);
            Assert.True(EetTestEnvironment.Certificate.GetRSAPublicKey().VerifyData(
                Encoding.UTF8.GetBytes(plainText), signatureCode, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
            Assert.Matches("^[0-9A-F]{8}-[0-9A-F]{8}-[0-9A-F]{8}-[0-9A-F]{8}-[0-9A-F]{8}$", codes.TaxPayerSecurityCode);
            Assert.Equal(Convert.ToHexString(SHA1.HashData(signatureCode)), codes.TaxPayerSecurityCode.Replace("-", ""));
        }
    }
}
