// Stands in for the accounting API's data (see AccountingApiServer): users, companies and, for each
// company, its records by entity kind ("businesspartner", "itemtemplate", "salevoucher", ...), held
// in memory. Seed file (JSON):
//   { "Users": [ { "Guid", "UserName", "Password", "FullName", "TwoFactorType" (0 none, 1 e-mail code,
//                  2 phone code, 3 authenticator), other UserInfo fields,
//                  "Companies": { "<company guid>": { "CompanyRoles": ["owner"],
//                                                      "UserCompanyRights": { ... } } } } ],
//     "Companies": [ { "Guid", "CompanyName", "DeletedDate", "Settings": { company settings },
//                      "Invoicing": { ... }, "RecordLimit", "MaxDeviceTransfers", "DeviceTransferInterval",
//                      "AssignedDevice": { "InstallationGuid", "DeviceManufacturer", ... } or null,
//                      "Records": { "<kind>": [ records as the client reads them ] } } ] }
// A record is keyed by its "Guid" ("NsDocumentGuid" for numerical series); a record's change time is
// kept beside it, and a deleted record stays, marked with its deletion time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace AccountingApi
{
    public sealed class StoredRecord
    {
        public JsonObject Data { get; set; }

        public DateTimeOffset Modified { get; set; }

        public DateTimeOffset? Deleted { get; set; }
    }

    public sealed class StoredCompany
    {
        public Guid Guid { get; set; }

        /// <summary>
        /// The company's seed object: name, deletion date, settings, invoicing, limits and the
        /// assigned device.
        /// </summary>
        public JsonObject Data { get; set; }

        public Dictionary<string, List<StoredRecord>> Records { get; } = new Dictionary<string, List<StoredRecord>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// When the company's register moved from one device to another.
        /// </summary>
        public List<DateTimeOffset> DeviceTransfers { get; } = new List<DateTimeOffset>();

        public List<StoredRecord> Kind(string kind)
        {
            if (!Records.TryGetValue(kind, out List<StoredRecord> records))
            {
                records = new List<StoredRecord>();
                Records[kind] = records;
            }

            return records;
        }

        /// <summary>
        /// Records not deleted, in the order they were first stored.
        /// </summary>
        public IEnumerable<StoredRecord> Live(string kind) => Kind(kind).Where(r => r.Deleted == null);

        /// <summary>
        /// The record with that key, deleted or not; null if there is none.
        /// </summary>
        public StoredRecord Find(string kind, Guid guid) => Kind(kind).FirstOrDefault(r => ApiStore.KeyOf(kind, r.Data) == guid);

        /// <summary>
        /// Replaces the record with the same key, or adds it at the end.
        /// </summary>
        public StoredRecord Save(string kind, JsonObject data, DateTimeOffset now)
        {
            StoredRecord record = Find(kind, ApiStore.KeyOf(kind, data));
            if (record == null)
            {
                record = new StoredRecord();
                Kind(kind).Add(record);
            }

            record.Data = data;
            record.Modified = now;
            return record;
        }
    }

    public sealed class ApiStore
    {
        private static readonly JsonNodeOptions CaseInsensitive = new JsonNodeOptions { PropertyNameCaseInsensitive = true };

        public List<JsonObject> Users { get; } = new List<JsonObject>();

        public List<StoredCompany> Companies { get; } = new List<StoredCompany>();

        public static ApiStore Load(string seedJson, DateTimeOffset now)
        {
            JsonObject seed = Parse(seedJson);
            var store = new ApiStore();

            foreach (JsonNode user in seed["Users"]?.AsArray() ?? new JsonArray())
            {
                store.Users.Add(user.AsObject());
            }

            foreach (JsonNode node in seed["Companies"]?.AsArray() ?? new JsonArray())
            {
                JsonObject data = node.AsObject();
                var company = new StoredCompany { Guid = Json.Guid(data, "Guid") ?? Guid.NewGuid(), Data = data };
                foreach (KeyValuePair<string, JsonNode> kind in data["Records"]?.AsObject() ?? new JsonObject())
                {
                    foreach (JsonNode record in kind.Value.AsArray())
                    {
                        company.Save(kind.Key, record.DeepClone().AsObject(), now);
                    }
                }

                data.Remove("Records");
                store.Companies.Add(company);
            }

            return store;
        }

        public static JsonObject Parse(string json) => JsonNode.Parse(json, CaseInsensitive)?.AsObject();

        public JsonObject FindUser(string userName) =>
            Users.FirstOrDefault(u => string.Equals(Json.Str(u, "UserName"), userName, StringComparison.OrdinalIgnoreCase));

        public StoredCompany FindCompany(Guid guid) => Companies.FirstOrDefault(c => c.Guid == guid);

        public static string KeyField(string kind) => string.Equals(kind, "numericalserie", StringComparison.OrdinalIgnoreCase) ? "NsDocumentGuid" : "Guid";

        public static Guid KeyOf(string kind, JsonObject data) => Json.Guid(data, KeyField(kind)) ?? Guid.Empty;
    }

    /// <summary>
    /// Reads values from JSON records whatever form the sender wrote them in.
    /// </summary>
    public static class Json
    {
        public static string Str(JsonObject o, string name)
        {
            JsonNode node = o?[name];
            if (node is JsonValue value && value.TryGetValue(out string text))
            {
                return text;
            }

            return node?.ToJsonString();
        }

        public static Guid? Guid(JsonObject o, string name) => System.Guid.TryParse(Str(o, name), out Guid guid) ? guid : (Guid?)null;

        public static decimal? Number(JsonObject o, string name)
        {
            // Read through the JSON text, because a value set by the stand-in holds its own CLR type.
            string text = o?[name] is JsonValue ? Str(o, name) : null;
            return decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal number) ? number : (decimal?)null;
        }

        public static bool Bool(JsonObject o, string name) => o?[name] is JsonValue value && value.GetValueKind() == JsonValueKind.True;

        /// <summary>
        /// ISO 8601, or the "/Date(ms+hhmm)/" form of the client's serializer.
        /// </summary>
        public static DateTimeOffset? Date(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            if (text.StartsWith("/Date(", StringComparison.Ordinal))
            {
                string inner = text.Substring(6, text.IndexOf(')') - 6);
                int sign = Math.Max(inner.LastIndexOf('+'), inner.LastIndexOf('-'));
                string milliseconds = sign > 0 ? inner.Substring(0, sign) : inner;
                return DateTimeOffset.FromUnixTimeMilliseconds(long.Parse(milliseconds, CultureInfo.InvariantCulture));
            }

            return DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out DateTimeOffset date) ? date : (DateTimeOffset?)null;
        }

        public static DateTimeOffset? Date(JsonObject o, string name) => Date(Str(o, name));

        public static string Text(DateTimeOffset date) => date.ToString("o", CultureInfo.InvariantCulture);
    }
}
