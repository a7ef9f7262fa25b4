/*
 * Looks up a company by tax ID in the ARES basic service over HTTP, parses the XML reply and fills
 * AresData with the name, tax and VAT ids and the address. LookupCompanyInfo returns an AresError
 * only for a fault reply or a search-result error; on success AresData.IsValid is true. A network
 * or parse exception is logged, AresData becomes null and the method returns null, so callers must
 * check AresData for null before reading IsValid. AresData is replaced on every call, so only the
 * latest call's result is kept.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using ralsaLio.Services;
using ralsaLio.Utils;

namespace ralsaLio.Ares
{
    internal class AresService
    {
        public const string AresBasicServiceUrl = "http://wwwinfo.mfcr.cz/cgi-bin/ares/darv_bas.cgi";

        public AresData AresData { get; private set; }

        public AresService()
        {
            this.AresData = null;
        }

        public async Task<AresError> LookupCompanyInfo(string taxId)
        {
            AresError error = null;

            // Each lookup fills a new AresData, so no field of an earlier company is kept.
            this.AresData = new AresData();

            // Stays false unless ProcessResponse reaches its success branch, so every early exit
            // leaves the data marked invalid.
            this.AresData.IsValid = false;

            try
            {
                // The tax ID is appended to the query unencoded; callers are expected to pass a
                // value checked with IsValidTaxId. ARES_SERVICE_URL points it at a stand-in on this machine.
                var request = (HttpWebRequest)WebRequest.Create((Environment.GetEnvironmentVariable("ARES_SERVICE_URL") ?? AresBasicServiceUrl) + "?ico=" + taxId + "&jazyk=cz");
                // A non-success HTTP status makes GetResponseAsync throw a WebException, which
                // ends up in the catch below.
                var response = (HttpWebResponse)await request.GetResponseAsync();

                using (var responseStream = response.GetResponseStream())
                {
                    if (responseStream != null)
                    {
                        // DTD processing is prohibited and no resolver is set, so a reply
                        // containing a DOCTYPE makes the load throw instead of fetching anything;
                        // whitespace-only text nodes are dropped.
                        var readerSettings = new XmlReaderSettings
                        {
                            DtdProcessing = DtdProcessing.Prohibit,
                            XmlResolver = null,
                            IgnoreWhitespace = true
                        };

                        XElement root;
                        using (var reader = XmlReader.Create(responseStream, readerSettings))
                        {
                            root = XDocument.Load(reader).Root;
                        }

                        if (root != null)
                        {
                            // Descendants searches the whole tree, so the answer element is found
                            // however deeply the reply wraps it.
                            var responseElement = root.Descendants(AresServiceXmlNames.AresResponseElementName).FirstOrDefault();
                            if (responseElement == null)
                            {
                                // Without an answer element the reply is treated as a fault:
                                // unqualified faultcode and faultstring are read as direct
                                // children of the root, and either may be null in the returned
                                // error.
                                var faultCode = (string)root.Element(AresServiceXmlNames.AresFaultCodeElementName);
                                var faultString = (string)root.Element(AresServiceXmlNames.AresFaultStringElementName);
                                error = new AresError { ErrorCode = faultCode, ErrorString = faultString };
                                // AresData is still the fresh object, with IsValid false, when
                                // this path returns.
                                return error;
                            }

                            this.ProcessResponse(responseElement, out error);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ExceptionService.LogException(exception);
                // Setting AresData to null separates a failed request from a reply that simply
                // found nothing.
                this.AresData = null;
            }

            // A null error here means success, an unrecognised reply or a caught exception;
            // AresData and its IsValid flag tell these apart.
            return error;
        }

        /// <summary>
        /// Reads the result code: 1 fills AresData, and 2 fills the error from the error section.
        /// Any other code, or a missing section, leaves error null and the data invalid.
        /// </summary>
        private void ProcessResponse(XElement aresResponseElement, out AresError error)
        {
            error = null;

            var searchResultElement = aresResponseElement.Element(AresServiceXmlNames.AresSearchResultElementName);
            if (searchResultElement == null)
            {
                return;
            }

            // The explicit int conversion throws if the code element is missing or not an integer;
            // that exception reaches the catch in LookupCompanyInfo.
            var searchResultCode = (int)searchResultElement.Element(AresServiceXmlNames.AresSearchResultCodeElementName);

            if (searchResultCode == 1)
            {
                var basicElement = aresResponseElement.Element(AresServiceXmlNames.AresBasicElementName);
                if (basicElement == null)
                {
                    return;
                }

                this.AresData.TaxId = (string)basicElement.Element(AresServiceXmlNames.AresTaxIdElementName);
                this.AresData.VatId = (string)basicElement.Element(AresServiceXmlNames.AresVadIdElementName);
                this.AresData.BusinessName = (string)basicElement.Element(AresServiceXmlNames.AresBusinessNameElementName);

                var addressElement = basicElement.Element(AresServiceXmlNames.AresAddressElementName);
                if (addressElement != null)
                {
                    var street = (string)addressElement.Element(AresServiceXmlNames.AresStreetElementName);
                    var cityPart = (string)addressElement.Element(AresServiceXmlNames.AresCityPartElementName);
                    var city = (string)addressElement.Element(AresServiceXmlNames.AresCityElementName);

                    // Street falls back to the city part, then to the city, and the city falls
                    // back to the city part; for example, no street, city part X and city Y give
                    // street X and city Y.
                    if (street != null)
                    {
                        this.AresData.StreetName = street;
                    }
                    else
                    {
                        this.AresData.StreetName = cityPart ?? city;
                    }

                    this.AresData.City = city ?? cityPart;

                    // The int? conversion gives null for a missing element but throws on
                    // non-numeric text.
                    var houseNumber = (int?)addressElement.Element(AresServiceXmlNames.AresHouseNumberElementName);
                    // A missing house number leaves 0.
                    if (houseNumber.HasValue)
                    {
                        this.AresData.HouseNumber = houseNumber.Value;
                    }

                    this.AresData.OrientationNumber = (string)addressElement.Element(AresServiceXmlNames.AresOrientationalNumberElementName);
                    this.AresData.Zip = (string)addressElement.Element(AresServiceXmlNames.AresZipElementName);

                    // The numeric country code is mapped to the Code of the single matching
                    // CountryCache entry. No match or a non-numeric value leaves Country null, and
                    // more than one match makes SingleOrDefault throw.
                    var countryCode = (string)addressElement.Element(AresServiceXmlNames.AresCountryCodeElementName);
                    if (countryCode != null)
                    {
                        int numericCountryCode;
                        if (int.TryParse(countryCode, out numericCountryCode))
                        {
                            this.AresData.Country = CountryCache.Countries
                                .SingleOrDefault(country => country.NumericCode == numericCountryCode)?.Code;
                        }
                    }

                    // CZ is used whenever the address section exists but no country was resolved;
                    // with no address section, Country stays unset.
                    if (string.IsNullOrEmpty(this.AresData.Country))
                    {
                        this.AresData.Country = "CZ";
                    }
                }

                // Marked valid even when the address section is missing, in which case only the
                // ids and name are filled.
                this.AresData.IsValid = true;
                return;
            }

            if (searchResultCode == 2)
            {
                var errorElement = aresResponseElement.Element(AresServiceXmlNames.AresErrorElementName);
                if (errorElement != null)
                {
                    var errorCode = (string)errorElement.Element(AresServiceXmlNames.AresErrorCodeElementName);
                    var errorText = (string)errorElement.Element(AresServiceXmlNames.AresErrorTextElementName);
                    error = new AresError { ErrorCode = errorCode, ErrorString = errorText };
                }
            }
        }

        /// <summary>
        /// Accepts only strings that int.TryParse reads as an integer and that are at most 8
        /// characters long. For example, "12345678" passes while "123456789" and "12a4" fail; signs
        /// and whitespace that TryParse allows also pass, as in "-1234".
        /// </summary>
        public static bool IsValidTaxId(string taxId)
        {
            int number;
            if (!int.TryParse(taxId, out number))
            {
                return false;
            }

            return taxId.Length <= 8;
        }
    }
}
