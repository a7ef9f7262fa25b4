// Stands in for the ARES company register's basic-data lookup (HTTP GET with ?ico=...): it answers
// from a register it holds, either the VBAS elements (data-types namespace below) of an XML file
// given with --register or a few made-up companies. A found ICO gets its VBAS record with result
// code 1; an ICO that is not eight digits with a right check digit, or that the register does not
// hold, gets result code 2 with an error element (E: EK code, ET text).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using StandIns;

namespace AresServer
{
    public sealed class AresStandInServer : IDisposable
    {
        private static readonly XNamespace Answer = "http://wwwinfo.mfcr.cz/ares/xml_doc/schemas/ares/ares_answer_basic/v_1.0.3";
        private static readonly XNamespace Data = "http://wwwinfo.mfcr.cz/ares/xml_doc/schemas/ares/ares_datatypes/v_1.0.3";

        private readonly LocalHttpListener listener;
        private readonly Dictionary<string, XElement> register;

        public AresStandInServer(int port, string registerFile)
        {
            listener = new LocalHttpListener(port, Handle);
            IEnumerable<XElement> records = registerFile == null
                ? BuiltInRegister()
                : XDocument.Load(registerFile).Descendants(Data + "VBAS");
            register = records.ToDictionary(record => (string)record.Element(Data + "ICO"));
        }

        public int CompanyCount => register.Count;

        public void Start()
        {
            listener.Start();
        }

        public void Dispose()
        {
            listener.Dispose();
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            if (context.Request.HttpMethod != "GET")
            {
                response.StatusCode = (int)HttpStatusCode.MethodNotAllowed;
                return;
            }

            byte[] answer = Encoding.UTF8.GetBytes(Lookup(context.Request.QueryString["ico"]).ToString());
            response.ContentType = "text/xml; charset=utf-8";
            response.ContentLength64 = answer.Length;
            response.OutputStream.Write(answer, 0, answer.Length);
        }

        /// <summary>
        /// The client may send fewer than eight digits (it accepts any int of up to eight
        /// characters), so the number is padded with leading zeros as the register keeps it.
        /// </summary>
        private XDocument Lookup(string ico)
        {
            string number = ico?.Trim().PadLeft(8, '0');
            if (number == null || number.Length != 8 || !number.All(char.IsDigit) || !HasValidCheckDigit(number))
            {
                return Respond(2, new XElement(Data + "E",
                    new XElement(Data + "EK", "1"),
                    new XElement(Data + "ET", "Chybně zadané IČO")));
            }

            if (!register.TryGetValue(number, out XElement record))
            {
                return Respond(2, new XElement(Data + "E",
                    new XElement(Data + "EK", "2"),
                    new XElement(Data + "ET", "Subjekt s IČO " + number + " nebyl nalezen")));
            }

            return Respond(1, new XElement(record));
        }

        private static XDocument Respond(int resultCode, XElement content)
        {
            return new XDocument(
                new XElement(Answer + "Odpovedi",
                    new XAttribute(XNamespace.Xmlns + "are", Answer),
                    new XAttribute(XNamespace.Xmlns + "D", Data),
                    new XElement(Answer + "Odpoved",
                        new XElement(Data + "VH", new XElement(Data + "K", resultCode)),
                        content)));
        }

        /// <summary>
        /// The eighth digit checks the first seven, weighted 8 down to 2: with r the weighted sum
        /// modulo 11, it is 1 for r = 0, 0 for r = 1 and 11 - r otherwise.
        /// </summary>
        private static bool HasValidCheckDigit(string number)
        {
            int sum = 0;
            for (int i = 0; i < 7; i++)
            {
                sum += (number[i] - '0') * (8 - i);
            }

            int remainder = sum % 11;
            int check = remainder == 0 ? 1 : remainder == 1 ? 0 : 11 - remainder;
            return number[7] - '0' == check;
        }

        private static IEnumerable<XElement> BuiltInRegister()
        {
            yield return Record("12345679", "CZ12345679", "Pekárna U Mlýna s.r.o.", "Mlýnská", null, "Praha", 1024, "5a", "11000");
            yield return Record("45678901", "CZ45678901", "Zahradnictví Kvítek a.s.", "Květná", null, "Brno", 88, null, "60200");
            yield return Record("76543218", null, "Jan Novotný", null, "Lhotka", "Lhotka", 12, null, "39601");
        }

        private static XElement Record(string ico, string dic, string name, string street, string cityPart, string city,
            int houseNumber, string orientationNumber, string zip)
        {
            return new XElement(Data + "VBAS",
                new XElement(Data + "ICO", ico),
                dic == null ? null : new XElement(Data + "DIC", dic),
                new XElement(Data + "OF", name),
                new XElement(Data + "AA",
                    new XElement(Data + "KS", 203),
                    new XElement(Data + "N", city),
                    cityPart == null ? null : new XElement(Data + "NCO", cityPart),
                    street == null ? null : new XElement(Data + "NU", street),
                    new XElement(Data + "CD", houseNumber),
                    orientationNumber == null ? null : new XElement(Data + "CO", orientationNumber),
                    new XElement(Data + "PSC", zip)));
        }
    }
}
