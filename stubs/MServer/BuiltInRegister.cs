// Part of the stand-in for the accounting server on the customer's network: the small made-up
// register it answers from when no seed folder is given. It is built in the form the client's
// importers read: a company with two cash boxes ("Pokladna 1", "Pokladna 2"), two address book
// partners, cash and card payment, a price level, one warehouse, three stock items and numerical
// series for sale vouchers, deposits, withdrawals and issue slips valid this year. Bank accounts,
// payment accountings, activities, categories and registration numbers are empty. The company
// carries no restriction settings, so the app keeps its own defaults for them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace MServer
{
    /// <summary>
    /// Builds new XElement trees on each call from the namespaces of the given Schema. Each cash
    /// box gets its own copy of one shared company block. The prefixes and periods of the numerical
    /// series follow the year of today's date at the moment Lists is called.
    /// </summary>
    public static class BuiltInRegister
    {
        public const string CompanyIco = "24680133";

        public static List<XElement> CashBoxes(XNamespace cashBox, XName responseName, Schema schema)
        {
            XNamespace typ = schema.Type;
            XElement company = new XElement(cashBox + "companyInfo",
                new XElement(cashBox + "address",
                    new XElement(typ + "company", "Potraviny Na Rohu s.r.o."),
                    new XElement(typ + "city", "Praha"),
                    new XElement(typ + "street", "Dlouhá"),
                    new XElement(typ + "number", "12"),
                    new XElement(typ + "zip", "11000"),
                    new XElement(typ + "ico", CompanyIco),
                    new XElement(typ + "dic", "CZ" + CompanyIco),
                    new XElement(typ + "phone", "+420 222 333 444"),
                    new XElement(typ + "email", "obchod@potraviny-na-rohu.example")),
                new XElement(cashBox + "unitType", "doubleEntry"),
                new XElement(cashBox + "stateType", "legalPerson"),
                new XElement(cashBox + "register", "C 99999 vedená u Městského soudu v Praze"));

            return new[] { (1, "Pokladna 1", "Dlouhá 12"), (2, "Pokladna 2", "Krátká 3") }
                .Select(box => new XElement(responseName,
                    new XAttribute("version", "2.0"),
                    new XElement(cashBox + "configuration",
                        new XElement(company),
                        new XElement(cashBox + "kasaInfo",
                            new XElement(cashBox + "id", box.Item1),
                            new XElement(cashBox + "name", box.Item2),
                            new XElement(cashBox + "description", "Prodejna " + box.Item3),
                            new XElement(cashBox + "establishment",
                                new XElement(cashBox + "company", "Prodejna " + box.Item3),
                                new XElement(cashBox + "city", "Praha"),
                                new XElement(cashBox + "street", box.Item3),
                                new XElement(cashBox + "zip", "11000")),
                            new XElement(cashBox + "defaultStore", new XElement(typ + "id", 1)),
                            new XElement(cashBox + "defaultSellingPrice", new XElement(typ + "id", 1)),
                            new XElement(cashBox + "defaultPaymentType", new XElement(typ + "id", 1)),
                            new XElement(cashBox + "text", "Děkujeme za nákup"),
                            new XElement(cashBox + "footer", "Otevřeno denně 7–19"),
                            new XElement(cashBox + "payVat", true)))))
                .ToList();
        }

        public static Dictionary<string, List<XElement>> Lists(Schema schema)
        {
            return new Dictionary<string, List<XElement>>
            {
                ["AD"] = new List<XElement>
                {
                    Partner(schema, 1, "Pekárna U Mlýna s.r.o.", "Mlýnská 1024/5a", "Praha", "11000", "12345679", "pekarna@u-mlyna.example"),
                    Partner(schema, 2, "Zahradnictví Kvítek a.s.", "Květná 88", "Brno", "60200", "45678901", "info@kvitek.example"),
                },
                ["FormUh"] = new List<XElement>
                {
                    Payment(schema, 1, "Hotově", "cash", true),
                    Payment(schema, 2, "Kartou", "creditCard", false),
                },
                ["Ucet"] = new List<XElement>(),
                ["PHzauc"] = new List<XElement>(),
                ["CIN"] = new List<XElement>(),
                ["CRady"] = new List<XElement>
                {
                    Series(schema, 1, "prodejky", "prodejky_prodejka", "PR", "Prodejky"),
                    Series(schema, 2, "prodejky", "prodejky_vklad", "VK", "Vklady"),
                    Series(schema, 3, "prodejky", "prodejky_vyber", "VB", "Výběry"),
                    Series(schema, 4, "vydejky", null, "VY", "Výdejky"),
                },
                ["SkCeny"] = new List<XElement>
                {
                    new XElement(schema.List + "itemSellingPrice",
                        new XElement(schema.List + "id", 1),
                        new XElement(schema.List + "code", "Prodejní"),
                        new XElement(schema.List + "name", "Prodejní cena"),
                        new XElement(schema.List + "priceType", "basicPrice"),
                        new XElement(schema.List + "calculation", "includedVAT")),
                },
                ["SkSt"] = new List<XElement>
                {
                    new XElement(schema.List + "listStorage",
                        new XElement(schema.List + "itemStorage",
                            new XAttribute("id", 1),
                            new XAttribute("idStore", 1),
                            new XAttribute("code", "HLAVNI"),
                            new XAttribute("name", "Hlavní sklad"),
                            new XAttribute("offerTo", true))),
                },
                ["SkKat"] = new List<XElement>(),
                ["SKz"] = new List<XElement>
                {
                    StockItem(schema, 1, "ROHLIK", "Rohlík tukový", "ks", "8590000000011", 120, 3.5m),
                    StockItem(schema, 2, "MLEKO", "Mléko polotučné 1 l", "ks", "8590000000028", 40, 24.9m),
                    StockItem(schema, 3, "KAVA", "Káva zrnková 250 g", "ks", "8590000000035", 15, 129m),
                },
                ["SKzVC"] = new List<XElement>(),
            };
        }

        private static XElement Partner(Schema schema, int id, string company, string street, string city, string zip, string ico, string email)
        {
            XNamespace adb = schema.AddressBook;
            XNamespace typ = schema.Type;
            return new XElement(schema.ListAddressBook + "addressbook",
                new XAttribute("version", "2.0"),
                new XElement(adb + "addressbookHeader",
                    new XElement(adb + "id", id),
                    new XElement(adb + "identity",
                        new XElement(typ + "address",
                            new XElement(typ + "company", company),
                            new XElement(typ + "city", city),
                            new XElement(typ + "street", street),
                            new XElement(typ + "zip", zip),
                            new XElement(typ + "ico", ico),
                            new XElement(typ + "dic", "CZ" + ico),
                            new XElement(typ + "country", new XElement(typ + "ids", "CZ")))),
                    new XElement(adb + "email", email)));
        }

        private static XElement Payment(Schema schema, int id, string name, string type, bool cashDefault)
        {
            XNamespace pay = schema.Payment;
            return new XElement(schema.List + "payment",
                new XElement(pay + "paymentHeader",
                    new XElement(pay + "id", id),
                    new XElement(pay + "name", name),
                    new XElement(pay + "text", name),
                    new XElement(pay + "paymentType", type),
                    new XElement(pay + "useInSales", true),
                    new XElement(pay + "useInOtherAgendas", true),
                    new XElement(pay + "eet", true),
                    new XElement(pay + "cashDefault", cashDefault)));
        }

        private static XElement Series(Schema schema, int id, string agenda, string documentType, string prefix, string name)
        {
            XNamespace nms = schema.NumericalSeries;
            int year = DateTime.Today.Year;
            return new XElement(schema.List + "numericalSeries",
                new XElement(nms + "numericalSeriesHeader",
                    new XElement(nms + "id", id),
                    new XElement(nms + "agenda", agenda),
                    documentType == null ? null : new XElement(nms + "typeOfDocument", documentType),
                    new XElement(nms + "prefix", prefix + (year % 100).ToString("D2")),
                    new XElement(nms + "number", 1),
                    new XElement(nms + "name", name),
                    new XElement(nms + "period", "yearlong"),
                    new XElement(nms + "year", year),
                    new XElement(nms + "periodAccountUnit",
                        new XElement(nms + "dateFrom", new DateTime(year, 1, 1).ToString("yyyy-MM-dd")),
                        new XElement(nms + "dateTill", new DateTime(year, 12, 31).ToString("yyyy-MM-dd")))));
        }

        private static XElement StockItem(Schema schema, int id, string code, string name, string unit, string ean, decimal count, decimal price)
        {
            XNamespace stk = schema.Stock;
            XNamespace typ = schema.Type;
            return new XElement(schema.ListStock + "stock",
                new XAttribute("version", "2.0"),
                new XElement(stk + "stockHeader",
                    new XElement(stk + "id", id),
                    new XElement(stk + "stockType", "card"),
                    new XElement(stk + "code", code),
                    new XElement(stk + "name", name),
                    new XElement(stk + "unit", unit),
                    new XElement(stk + "EAN", ean),
                    new XElement(stk + "count", count),
                    new XElement(stk + "sellingPrice", new XAttribute("payVAT", true), price),
                    new XElement(stk + "sellingRateVAT", "high"),
                    new XElement(stk + "reservation", 0),
                    new XElement(stk + "reclamation", 0),
                    new XElement(stk + "storage", new XElement(typ + "id", 1), new XElement(typ + "ids", "HLAVNI"))),
                new XElement(stk + "stockPriceItem",
                    new XElement(stk + "stockPrice",
                        new XElement(typ + "id", 1),
                        new XElement(typ + "ids", "Prodejní"),
                        new XElement(typ + "price", price))));
        }
    }
}
