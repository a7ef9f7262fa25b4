/*
 * Carries a company's registry details and address, and can build one building number from its
 * house and orientation numbers.
 */
using System.Globalization;

namespace ralsaLio.Ares
{
    public class AresData
    {
        public bool IsValid { get; set; }

        public string TaxId { get; set; }

        public string VatId { get; set; }

        public string BusinessName { get; set; }

        public string StreetName { get; set; }

        public int HouseNumber { get; set; }

        public string OrientationNumber { get; set; }

        public string Zip { get; set; }

        public string Region { get; set; }

        public string City { get; set; }

        public string Country { get; set; }

        /// <summary>
        /// Gives the house number alone when OrientationNumber is null or empty. Otherwise it joins
        /// both with a slash, so HouseNumber 12 and OrientationNumber "3a" give "12/3a".
        /// </summary>
        public string GetLandRegistryNumberByHouseNumberAndOrientationNumber()
        {
            if (string.IsNullOrEmpty(OrientationNumber))
            {
                return HouseNumber.ToString();
            }

            return string.Format(CultureInfo.CurrentCulture, "{0}/{1}", HouseNumber, OrientationNumber);
        }
    }
}
