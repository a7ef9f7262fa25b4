/*
 * Produces stock items and business partners filled with random letters, digits and coin flips.
 * Every value comes from one shared, time-seeded Random through small helpers.
 */
using System;
using System.Text;
using ralsaLio.Constants;
using ralsaLio.Models;

namespace ralsaLio.Utils
{
    public static class RandomGeneratorHelper
    {
        /// <summary>
        /// Seeded from the current tick count cast to int. Every helper below draws from this one
        /// instance.
        /// </summary>
        private static readonly Random random = new Random((int)DateTime.Now.Ticks);

        public static StockItem GenerateStockItem(string name)
        {
            var stockItem = new StockItem
            {
                Id = Guid.NewGuid(),
                Name = name + "_" + RandomString(3),
                Code = RandomStringWithNumbers(3),
                UnitOfMeasurement = RandomString(2).ToLower(),
                DiscountPercentage = RandomNumberInterval(1, 99),
                Quantity = 1,
                Type = (int)StockItemType.Card,
                Ean = RandomStringWithNumbers(5),
                Plu = RandomNumber(3),
                VatRate = (int)VatSortType.ZeroVatRate,
                IsVatIncluded = RandomBool(),
                UnitPrice = RandomNumber(3),
                Vat = 0
            };
            
            // Quantity is fixed at 1, so Price equals UnitPrice, which is a three-digit value from
            // 100 to 888.
            stockItem.Price = stockItem.UnitPrice * stockItem.Quantity;
            
            return stockItem;
        }

        public static BusinessPartner GenerateBusinessPartner(string name)
        {
            var businessPartner = new BusinessPartner
            {
                Id = Guid.NewGuid(),
                IdentificationNumber = RandomStringWithNumbers(6),
                CompanyName = name + "_" + RandomString(3),
                Name = RandomString(10),
                Division = RandomString(3),
                Street = "Street" + RandomStringWithNumbers(2),
                Zip = RandomStringWithNumbers(5),
                City = RandomBool() ? "Praha" : "Jihlava",
                Country = "CZ",
                Email = RandomEmail(),
                Phone = RandomStringWithNumbers(9),
                MobilePhone = RandomStringWithNumbers(9),
                Fax = RandomStringWithNumbers(9),
                Web = RandomString(10)
            };
            
            // Set after the initializer so it can reuse the generated IdentificationNumber; for
            // example, 482013 becomes CZ482013.
            businessPartner.TaxIdentificationNumber = "CZ" + businessPartner.IdentificationNumber;
            
            return businessPartner;
        }
        
        private static int RandomNumber(int length)
        {
            // Digit strings start at 1, so length 3 gives 100 to 888. Past nine digits the value
            // can exceed the int range, and int.Parse then throws.
            return int.Parse(RandomStringWithNumbers(length));
        }
        
        private static int RandomNumberInterval(int minValue, int maxValue)
        {
            // The upper bound is exclusive, so the (1, 99) discount range yields 1 to 98.
            return random.Next(minValue, maxValue);
        }
        
        private static string RandomString(int length)
        {
            StringBuilder stringBuilder = new StringBuilder();
            for(int i = 0; i < length; i++){
                // NextDouble lies in [0, 1), so 26 times it plus 65 floors to 65–90, the codes of
                // A–Z; for example, 0.5 gives 78, which is 'N'.
                char ch = Convert.ToChar(Convert.ToInt32(Math.Floor(26 * random.NextDouble() + 65)));
                stringBuilder.Append(ch);
            }
            return stringBuilder.ToString();
        }
        
        private static string RandomStringWithNumbers(int length)
        {
            StringBuilder stringBuilder = new StringBuilder();
            for(int i = 0; i < length; i++){
                // Next excludes its upper bound, so the first digit is 1–8 and every later digit
                // is 0–8.
                stringBuilder.Append(i == 0 ? random.Next(1, 9) : random.Next(0, 9));
            }
            return stringBuilder.ToString();
        }
        
        private static bool RandomBool()
        {
            // Next(1, 100) yields 1–99, and 49 of those are even, so true comes up slightly less
            // than half the time.
            return random.Next(1, 100) % 2 == 0;
        }
        
        public static string RandomEmail()
        {
            return $"{RandomString(10)}@{RandomString(6)}.{RandomString(2)}";
        }
    }
}
