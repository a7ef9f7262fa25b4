// Stands in for the accounting program behind the server on the customer's network: it holds the
// company, its cash boxes and the lists the client synchronises, and answers the client's data
// packs from them.
// - A cash-box request (export of one agenda, or import announcing documents) names the cash box
//   and device: an unknown cash box gets error 115, a cash box already tied to another device gets
//   126 unless the request asks to overwrite the device; the first device to ask is tied to it.
// - Lists: "Kasa" answers with the named cash box's configuration; the other agendas with their
//   items. Address book, stock items and registration numbers are paged by their header id after
//   myLastId; a differential request (DiffExport) gets only the items that changed since they were
//   last sent to that device. An agenda the register does not keep gets error 101.
// - Documents sent (sale vouchers, issue slips and any other document with a numbered header) are
//   stored; a number already stored for another document is refused, a document sent again is
//   answered as before, and the stock counts of the stock items its lines name go down by their
//   quantities. Address book partners sent are added with a new id, or linked by their filter to
//   the partner it finds. Posting sale vouchers checks that the numbers are stored.
// The register comes from a seed folder (--data) in the form the client's importers read: Kasa.xml
// (one cash-box response per cash box, the root's ico and key attributes naming the company) and,
// per agenda, AGENDA.xml or AGENDA/*.xml with its items; without Kasa.xml the built-in register is
// used. Changes live as long as the server runs; what is sent is also saved in DIR/received.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace MServer
{
    /// <summary>
    /// Answer runs every call under one lock, builds its Schema from the namespace of the first
    /// data pack it gets, and loads the lists on that first call only, so later changes to the seed
    /// folder are not read again. A pack holding any item whose first element's name ends in
    /// Request is answered from the first such element alone, as a cash-box request. Otherwise each
    /// item goes through Receive, which picks a handler by the content's local name and, when a
    /// data directory is set, saves each new accepted item to disk. With the built-in register, the
    /// cash boxes are built on the first cash-box request, in that request's namespace and under
    /// its response name.
    /// </summary>
    public sealed class AccountingRegister
    {
        private const string CompanyAgenda = "Kasa";
        private const string AddressBookAgenda = "AD";
        private const string StockAgenda = "SKz";
        private const string ProgramVersion = "13000.1 (01.1.2025)";
        private const string Version = "2.0";
        private const int PageSize = 50;

        private const int AccessToAgendaDenied = 101;
        private const int WrongCashboxName = 115;
        private const int WrongDeviceId = 126;
        private const int DuplicateDocumentNumber = 1;
        private const int UnknownDocumentNumber = 2;
        private const int PartnerWithoutHeader = 3;

        /// <summary>
        /// Agenda name, the schema file and local name of its items, and whether it is paged.
        /// </summary>
        private static readonly Dictionary<string, (string File, string Name, bool Paged)> ListAgendas = new Dictionary<string, (string, string, bool)>
        {
            [AddressBookAgenda] = ("list_addBook.xsd", "addressbook", true),
            [StockAgenda] = ("list_stock.xsd", "stock", true),
            ["SKzVC"] = ("list.xsd", "registrationNumber", true),
            ["FormUh"] = ("list.xsd", "payment", false),
            ["Ucet"] = ("list.xsd", "bankAccount", false),
            ["PHzauc"] = ("list.xsd", "accountingFormOfPayment", false),
            ["CIN"] = ("list.xsd", "itemActivity", false),
            ["CRady"] = ("list.xsd", "numericalSeries", false),
            ["SkCeny"] = ("list.xsd", "itemSellingPrice", false),
            ["SkSt"] = ("list.xsd", "listStorage", false),
            ["SkKat"] = ("list.xsd", "categoryDetail", false),
        };

        private readonly object sync = new object();
        private readonly string dataDirectory;
        private readonly Dictionary<string, string> devices = new Dictionary<string, string>();
        private readonly Dictionary<(string Device, string Agenda), Dictionary<int, string>> sentItems = new Dictionary<(string, string), Dictionary<int, string>>();
        private readonly Dictionary<(string Kind, string Id), (int Id, string Number)> received = new Dictionary<(string, string), (int, string)>();
        private readonly Dictionary<(string Kind, string Number), string> documentNumbers = new Dictionary<(string, string), string>();
        private Schema schema;
        private Dictionary<string, List<XElement>> lists;
        private List<XElement> cashBoxes;
        private string companyIco;
        private string companyKey;
        private int lastDocumentId;
        private int savedCount;

        public AccountingRegister(string dataDirectory)
        {
            this.dataDirectory = dataDirectory;
        }

        private bool HasSeed => dataDirectory != null && File.Exists(Path.Combine(dataDirectory, CompanyAgenda + ".xml"));

        public string Source => HasSeed ? "seed in " + Path.GetFullPath(dataDirectory) : "built-in register";

        public XDocument Answer(XDocument dataPack)
        {
            lock (sync)
            {
                XElement root = dataPack.Root;
                if (root == null || root.Name.LocalName != "dataPack")
                {
                    throw new InvalidOperationException("The request is not a data pack.");
                }

                schema ??= new Schema(root.Name.Namespace);
                Load();

                string packId = (string)root.Attribute("id");
                List<XElement> items = root.Elements(schema.Data + "dataPackItem").ToList();
                XElement cashBoxRequest = items.Select(item => item.Elements().FirstOrDefault())
                    .FirstOrDefault(element => element != null && element.Name.LocalName.EndsWith("Request", StringComparison.Ordinal));

                return cashBoxRequest != null
                    ? Pack(packId, AnswerCashBoxRequest(cashBoxRequest))
                    : Pack(packId, items.Select(Receive).ToList());
            }
        }

        private void Load()
        {
            if (lists != null)
            {
                return;
            }

            if (!HasSeed)
            {
                lists = BuiltInRegister.Lists(schema);
                companyIco = BuiltInRegister.CompanyIco;
                return;
            }

            XDocument company = XDocument.Load(Path.Combine(dataDirectory, CompanyAgenda + ".xml"));
            cashBoxes = company.Descendants().Where(element => element.Name.LocalName == "configuration").Select(element => element.Parent).ToList();
            companyKey = (string)company.Root.Attribute("key");
            companyIco = (string)company.Root.Attribute("ico") ?? cashBoxes
                .SelectMany(cashBox => cashBox.Descendants().Where(element => element.Name.LocalName == "companyInfo"))
                .SelectMany(info => info.Descendants().Where(element => element.Name.LocalName == "ico"))
                .Select(element => element.Value)
                .FirstOrDefault();
            lists = ListAgendas.ToDictionary(agenda => agenda.Key, agenda => SeedDocuments(agenda.Key)
                .SelectMany(document => document.Descendants()
                    .Where(element => element.Name.LocalName == agenda.Value.Name && Schema.IsIn(element.Name, agenda.Value.File)))
                .ToList());
        }

        private IEnumerable<XDocument> SeedDocuments(string agenda)
        {
            string file = Path.Combine(dataDirectory, agenda + ".xml");
            string folder = Path.Combine(dataDirectory, agenda);
            IEnumerable<string> files = File.Exists(file) ? new[] { file } : Enumerable.Empty<string>();
            if (Directory.Exists(folder))
            {
                files = files.Concat(Directory.GetFiles(folder, "*.xml").OrderBy(path => path, StringComparer.Ordinal));
            }
            return files.Select(path => XDocument.Load(path));
        }

        private XElement AnswerCashBoxRequest(XElement request)
        {
            XNamespace cashBoxNamespace = request.Name.Namespace;
            string itemId = (string)request.Parent.Attribute("id");
            XName responseName = cashBoxNamespace + (request.Name.LocalName.Substring(0, request.Name.LocalName.Length - "Request".Length) + "Response");
            cashBoxes ??= BuiltInRegister.CashBoxes(cashBoxNamespace, responseName, schema);

            XElement order = request.Element(cashBoxNamespace + "export") ?? request.Element(cashBoxNamespace + "import")
                ?? throw new InvalidOperationException("The request has neither an export nor an import.");
            string name = (string)order.Element(cashBoxNamespace + "name");
            string device = ((string)order.Element(cashBoxNamespace + "deviceGuid") ?? string.Empty).ToUpperInvariant();
            bool overwriteDevice = (bool?)order.Element(cashBoxNamespace + "overwriteDeviceGuid") ?? false;

            XElement cashBox = cashBoxes.FirstOrDefault(box => CashBoxName(box) == name);
            if (cashBox == null)
            {
                return PackItem(itemId, Refusal(responseName, WrongCashboxName, $"Pokladna {name} v účetnictví není."));
            }

            if (!devices.TryGetValue(name, out string tiedDevice) || overwriteDevice)
            {
                devices[name] = device;
            }
            else if (tiedDevice != device)
            {
                return PackItem(itemId, Refusal(responseName, WrongDeviceId, $"Pokladna {name} je přiřazena jinému zařízení."));
            }

            if (order.Name.LocalName == "import")
            {
                return PackItem(itemId, new XElement(responseName, new XAttribute("version", Version), new XAttribute("state", "ok")));
            }

            string agenda = (string)order.Element(cashBoxNamespace + "agenda");
            if (agenda == CompanyAgenda)
            {
                var configuration = new XElement(cashBox);
                configuration.SetAttributeValue("state", "ok");
                return PackItem(itemId, configuration);
            }

            if (!ListAgendas.ContainsKey(agenda ?? string.Empty))
            {
                return PackItem(itemId, Refusal(responseName, AccessToAgendaDenied, $"Agendu {agenda} server neposkytuje."));
            }

            int lastId = (int?)order.Element(cashBoxNamespace + "myLastId") ?? 0;
            bool differential = (bool?)order.Element(cashBoxNamespace + "DiffExport") ?? false;
            return PackItem(itemId, new XElement(responseName,
                new XAttribute("version", Version),
                new XAttribute("state", "ok"),
                Page(agenda, device, lastId, differential)));
        }

        private static string CashBoxName(XElement cashBox)
        {
            XNamespace ns = cashBox.Name.Namespace;
            return (string)cashBox.Element(ns + "configuration")?.Element(ns + "kasaInfo")?.Element(ns + "name");
        }

        /// <summary>
        /// Every item sent is remembered per device by its id and text, so that a differential
        /// request can leave out the ones the device already has unchanged.
        /// </summary>
        private List<XElement> Page(string agenda, string device, int lastId, bool differential)
        {
            bool paged = ListAgendas[agenda].Paged;
            if (!sentItems.TryGetValue((device, agenda), out Dictionary<int, string> sent))
            {
                sentItems[(device, agenda)] = sent = new Dictionary<int, string>();
            }

            IEnumerable<XElement> chosen = lists[agenda];
            if (paged)
            {
                chosen = chosen.Where(item => ItemId(item) > lastId).OrderBy(ItemId);
            }
            if (differential)
            {
                chosen = chosen.Where(item => !sent.TryGetValue(ItemId(item), out string text) || text != Text(item));
            }
            if (paged)
            {
                chosen = chosen.Take(PageSize);
            }

            List<XElement> page = chosen.ToList();
            foreach (XElement item in page.Where(item => ItemId(item) > 0))
            {
                sent[ItemId(item)] = Text(item);
            }
            return page.Select(item => new XElement(item)).ToList();
        }

        private static int ItemId(XElement item)
        {
            XElement header = item.Elements().FirstOrDefault(element => element.Name.LocalName.EndsWith("Header", StringComparison.Ordinal));
            XElement id = header?.Elements().FirstOrDefault(element => element.Name.LocalName == "id");
            return id != null && int.TryParse(id.Value, out int value) ? value : 0;
        }

        private static string Text(XElement item)
        {
            return item.ToString(SaveOptions.DisableFormatting);
        }

        private XElement Receive(XElement packItem)
        {
            string id = (string)packItem.Attribute("id") ?? string.Empty;
            XElement content = packItem.Elements().FirstOrDefault();
            if (content == null)
            {
                return new XElement(schema.Response + "responsePackItem",
                    new XAttribute("version", Version), new XAttribute("id", id),
                    new XAttribute("state", "error"), new XAttribute("note", "Položka balíčku je prázdná."));
            }

            XName responseName = content.Name.Namespace + (content.Name.LocalName + "Response");
            bool isNew = !received.ContainsKey((content.Name.LocalName, id));
            XElement response = content.Name.LocalName switch
            {
                "addressbook" => AddPartner(id, content, responseName),
                "accountingSalesVouchers" => Post(content, responseName),
                _ => StoreDocument(id, content, responseName),
            };

            if (isNew && (string)response.Attribute("state") == "ok")
            {
                Save(packItem, content.Name.LocalName, id);
            }
            return PackItem(id, response);
        }

        private XElement StoreDocument(string id, XElement document, XName responseName)
        {
            string kind = document.Name.LocalName;
            if (received.TryGetValue((kind, id), out var stored))
            {
                return Produced(responseName, stored.Id, stored.Number);
            }

            XElement header = document.Elements().FirstOrDefault(element => element.Name.LocalName.EndsWith("Header", StringComparison.Ordinal));
            string number = (string)header?.Descendants(schema.Type + "numberRequested").FirstOrDefault() ?? string.Empty;
            if (number.Length > 0 && documentNumbers.ContainsKey((kind, number)))
            {
                return Refusal(responseName, DuplicateDocumentNumber, $"Doklad číslo {number} už v účetnictví je.");
            }

            int documentId = ++lastDocumentId;
            received[(kind, id)] = (documentId, number);
            if (number.Length > 0)
            {
                documentNumbers[(kind, number)] = id;
            }

            foreach (XElement reference in document.Descendants(schema.Type + "stockItem"))
            {
                int? stockItemId = (int?)reference.Element(schema.Type + "id");
                decimal? quantity = (decimal?)reference.Parent?.Parent?.Elements()
                    .FirstOrDefault(element => element.Name.LocalName == "quantity");
                XElement stockHeader = lists[StockAgenda]
                    .Select(item => item.Element(schema.Stock + "stockHeader"))
                    .FirstOrDefault(item => item != null && (int?)item.Element(schema.Stock + "id") == stockItemId);
                if (stockHeader != null && quantity != null)
                {
                    decimal count = (decimal?)stockHeader.Element(schema.Stock + "count") ?? 0;
                    stockHeader.SetElementValue(schema.Stock + "count", count - quantity.Value);
                }
            }

            return Produced(responseName, documentId, number);
        }

        /// <summary>
        /// A partner found by the add action's filter (ico, dic, company or name, as the client
        /// sends it) is linked rather than added again.
        /// </summary>
        private XElement AddPartner(string id, XElement partner, XName responseName)
        {
            if (received.TryGetValue(("addressbook", id), out var stored))
            {
                return Produced(responseName, stored.Id, null);
            }

            XNamespace adb = schema.AddressBook;
            XElement header = partner.Element(adb + "addressbookHeader");
            if (header == null)
            {
                return Refusal(responseName, PartnerWithoutHeader, "Adresa nemá hlavičku.");
            }

            List<XElement> addressBook = lists[AddressBookAgenda];
            XElement filter = partner.Element(adb + "actionType")?.Element(adb + "add")?.Element(schema.Filter + "filter")?.Elements().FirstOrDefault();
            XElement found = filter == null ? null : addressBook.FirstOrDefault(item =>
                (string)item.Descendants(schema.Type + "address").FirstOrDefault()?.Element(schema.Type + filter.Name.LocalName) == filter.Value);

            int partnerId;
            if (found != null)
            {
                partnerId = ItemId(found);
            }
            else
            {
                partnerId = addressBook.Select(ItemId).DefaultIfEmpty(0).Max() + 1;
                addressBook.Add(new XElement(schema.ListAddressBook + "addressbook",
                    new XAttribute("version", Version),
                    new XElement(header.Name, new XElement(adb + "id", partnerId), header.Elements())));
            }

            received[("addressbook", id)] = (partnerId, null);
            return Produced(responseName, partnerId, null);
        }

        private XElement Post(XElement accounting, XName responseName)
        {
            List<string> unknown = accounting.Descendants(schema.Type + "numberRequested")
                .Select(number => number.Value)
                .Where(number => !documentNumbers.Keys.Any(key => key.Number == number))
                .ToList();

            return new XElement(responseName,
                new XAttribute("version", Version),
                new XAttribute("state", unknown.Any() ? "error" : "ok"),
                unknown.Select(number => Detail(UnknownDocumentNumber, $"Doklad číslo {number} v účetnictví není.")));
        }

        private void Save(XElement packItem, string kind, string id)
        {
            if (dataDirectory == null)
            {
                return;
            }

            string folder = Path.Combine(dataDirectory, "received", kind);
            Directory.CreateDirectory(folder);
            string name = $"{++savedCount:D4}_{string.Concat(id.Where(c => char.IsLetterOrDigit(c) || c == '-'))}.xml";
            new XDocument(new XElement(packItem)).Save(Path.Combine(folder, name));
        }

        private XDocument Pack(string packId, object items)
        {
            return new XDocument(
                new XDeclaration("1.0", "Windows-1250", null),
                new XElement(schema.Response + "responsePack",
                    schema.Declarations(),
                    new XAttribute("version", Version),
                    new XAttribute("id", packId ?? string.Empty),
                    new XAttribute("state", "ok"),
                    new XAttribute("programVersion", ProgramVersion),
                    new XAttribute("application", "mServer stand-in"),
                    companyIco == null ? null : new XAttribute("ico", companyIco),
                    companyKey == null ? null : new XAttribute("key", companyKey),
                    new XAttribute("note", string.Empty),
                    items));
        }

        private XElement PackItem(string id, XElement content)
        {
            return new XElement(schema.Response + "responsePackItem",
                new XAttribute("version", Version),
                new XAttribute("id", id ?? string.Empty),
                new XAttribute("state", "ok"),
                content);
        }

        private XElement Produced(XName responseName, int id, string number)
        {
            XNamespace rdc = schema.DocumentResponse;
            return new XElement(responseName,
                new XAttribute("version", Version),
                new XAttribute("state", "ok"),
                new XElement(rdc + "producedDetails",
                    new XElement(rdc + "id", id),
                    string.IsNullOrEmpty(number) ? null : new XElement(rdc + "number", number)));
        }

        private XElement Refusal(XName responseName, int errorNumber, string note)
        {
            return new XElement(responseName,
                new XAttribute("version", Version),
                new XAttribute("state", "error"),
                Detail(errorNumber, note));
        }

        private XElement Detail(int errorNumber, string note)
        {
            XNamespace rdc = schema.DocumentResponse;
            return new XElement(rdc + "detail",
                new XElement(rdc + "state", "error"),
                new XElement(rdc + "errno", errorNumber),
                new XElement(rdc + "note", note));
        }
    }
}
