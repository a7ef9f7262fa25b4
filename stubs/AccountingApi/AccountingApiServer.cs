// Stands in for the accounting API (JSON over HTTP) that the app's Api/ clients call: account login
// with an optional second factor and a session cookie, the company grid and current user, company
// settings and code lists, device assignment, and each company's records (business partners, item
// templates, selling prices, storage, registration numbers, numerical series, sale vouchers, issue
// slips): lists paged by Take/Skip and limited to changes since ModifiedDate, deleted lists, reads
// by guid, saves and deletions. Saved documents move their numerical series on and take their items
// out of stock. Every answer carries the ServerTime header. The company's licence is never
// confirmed: the licence info always answers not valid. Data lives in ApiStore.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using StandIns;

namespace AccountingApi
{
    public sealed class AccountingApiServer : IDisposable
    {
        private const string CookieName = ".AspNet.ApplicationCookie";

        // Texts the client compares with its own resources (ApiStrings).
        private const string UserDoesNotExistOrPasswordIsWrong = "Uživatel neexistuje nebo je chybné heslo.";
        private const string TwoFactorAuthenticationRequired = "Je vyžadováno dvoufázové ověření.";
        private const string UserAlreadyLoggedIn = "Uživatel je již přihlášen.";
        private const string ControlCodeSent = "Kontrolní kód byl odeslán.";
        private const string InvalidControlCode = "Zadaný kód není platný.";
        private const string TheRequestIsInvalid = "Požadavek je neplatný.";
        private const string CompanyDeleted = "COMPANY_DELETED";

        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        /// <summary>
        /// List routes and the entity kind each lists.
        /// </summary>
        private static readonly Dictionary<string, string> ListRoutes = new Dictionary<string, string>
        {
            ["businesspartner"] = "businesspartner",
            ["sellingprice"] = "sellingprice",
            ["storage"] = "storage",
            ["registrationnumber"] = "registrationnumber",
            ["itemtemplate/withsellingprices"] = "itemtemplate",
            ["numericalserie/offline"] = "numericalserie",
            ["company/paymenttypes"] = "paymenttypes",
            ["company/centre"] = "centre",
            ["company/activity"] = "activity",
            ["company/bankaccount"] = "bankaccount",
            ["company/accountingformofpayments"] = "accountingformofpayments",
        };

        /// <summary>
        /// Kinds the client saves and deletes, with the error codes for a deleted and a missing one.
        /// </summary>
        private static readonly Dictionary<string, (string Deleted, string NotFound)> WritableKinds = new Dictionary<string, (string, string)>
        {
            ["businesspartner"] = ("BusinessPartnerDeleted", null),
            ["salevoucher"] = ("SaleVoucherDeleted", "SaleVoucherNotFound"),
            ["issueslip"] = ("IssueSlipDeleted", null),
        };

        /// <summary>
        /// Document kinds and the numerical series document type that numbers them.
        /// </summary>
        private static readonly Dictionary<string, int> DocumentKinds = new Dictionary<string, int>
        {
            ["salevoucher"] = 106,
            ["issueslip"] = 108,
        };

        private static readonly Dictionary<string, int> SeriesDocumentTypes = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
        {
            ["SaleVoucher"] = 106,
            ["IssueSlip"] = 108,
            ["Deposit"] = 109,
            ["Withdrawal"] = 110,
        };

        private readonly LocalHttpListener listener;
        private readonly ApiStore store;
        private readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        private readonly object gate = new object();

        public AccountingApiServer(int port, ApiStore store)
        {
            this.store = store;
            listener = new LocalHttpListener(port, Handle);

            // Seeded records that the client saves carry their change time like saved ones do.
            DateTimeOffset now = DateTimeOffset.Now;
            foreach (StoredCompany company in store.Companies)
            {
                foreach (StoredRecord record in WritableKinds.Keys.SelectMany(company.Kind))
                {
                    record.Data["ServerModifiedDate"] ??= Json.Text(now);
                    record.Data["AdditionalInfoList"] ??= new JsonArray();
                }
            }
        }

        public void Start()
        {
            listener.Start();
        }

        public void Dispose()
        {
            listener.Dispose();
        }

        private sealed class Session
        {
            public JsonObject User { get; set; }

            public bool Verified { get; set; }

            public string Code { get; set; }
        }

        private sealed class Request
        {
            public string Method { get; set; }

            public string Route { get; set; }

            public string[] Segments { get; set; }

            public Dictionary<string, string> Query { get; set; }

            public JsonObject Body { get; set; }

            public HttpListenerRequest Http { get; set; }

            public DateTimeOffset Now { get; set; }

            public Session Session { get; set; }

            public StoredCompany Company { get; set; }

            /// <summary>
            /// The user's roles and rights in the company.
            /// </summary>
            public JsonObject Access { get; set; }
        }

        private sealed class Reply
        {
            public int Status { get; set; } = 200;

            public string Body { get; set; } = string.Empty;

            public string ContentType { get; set; } = "application/json; charset=utf-8";

            public string Cookie { get; set; }
        }

        private void Handle(HttpListenerContext context)
        {
            // The time is taken under the lock, so a change is never stamped earlier than a list
            // answered before it: asking for changes since that answer's ServerTime finds it.
            DateTimeOffset now = DateTimeOffset.Now;
            Reply reply;
            try
            {
                Request request = Read(context.Request);
                lock (gate)
                {
                    now = DateTimeOffset.Now;
                    request.Now = now;
                    request.Session = FindSession(context.Request);
                    reply = Dispatch(request);
                }
            }
            catch (Exception e)
            {
                reply = Error(500, e.Message);
            }

            HttpListenerResponse response = context.Response;
            response.StatusCode = reply.Status;
            response.AddHeader("ServerTime", Json.Text(now));
            if (reply.Cookie != null)
            {
                response.AppendHeader("Set-Cookie", reply.Cookie);
            }
            byte[] body = Encoding.UTF8.GetBytes(reply.Body);
            response.ContentType = reply.ContentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            Console.WriteLine($"{context.Request.HttpMethod} {context.Request.Url?.PathAndQuery} -> {reply.Status}");
        }

        private static Request Read(HttpListenerRequest http)
        {
            string route = http.Url.AbsolutePath.Trim('/').ToLowerInvariant();
            var query = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string pair in http.Url.Query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = pair.Split('=', 2);
                query[Uri.UnescapeDataString(parts[0])] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1].Replace('+', ' ')) : string.Empty;
            }

            string body;
            using (var reader = new StreamReader(http.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }

            return new Request
            {
                Method = http.HttpMethod,
                Route = route,
                Segments = route.Split('/'),
                Query = query,
                Body = string.IsNullOrWhiteSpace(body) ? null : ApiStore.Parse(body),
                Http = http
            };
        }

        private Session FindSession(HttpListenerRequest http)
        {
            foreach (string part in (http.Headers["Cookie"] ?? string.Empty).Split(';', ','))
            {
                string cookie = part.Trim();
                if (cookie.StartsWith(CookieName + "=", StringComparison.Ordinal)
                    && sessions.TryGetValue(cookie.Substring(CookieName.Length + 1), out Session session))
                {
                    return session;
                }
            }

            return null;
        }

        private Reply Dispatch(Request request)
        {
            if (request.Segments[0] == "account")
            {
                return Account(request);
            }

            if (request.Session?.Verified != true)
            {
                return Error(401, "Uživatel není přihlášen.");
            }

            Reply companyError = ResolveCompany(request);
            if (companyError != null)
            {
                return companyError;
            }

            if (request.Route == "company/checkcurrentdeviceassignment" && request.Method == "GET")
            {
                return CheckDeviceAssignment(request);
            }

            if (request.Route == "company/assigncurrentdevice" && request.Method == "POST")
            {
                return AssignDevice(request);
            }

            if (!IsAssignedDevice(request))
            {
                return Error(400, "Zařízení není k firmě přiřazeno.", "DeviceInstallationGuidIsNotSameAsRalsalioRegisteredDevice");
            }

            if (request.Method != "GET" && Json.Bool(request.Access["UserCompanyRights"]?.AsObject(), "IsReadOnly"))
            {
                return Error(403, "Nemáte dostatečná oprávnění.", "NotEnoughRights");
            }

            return CompanyAnswers(request) ?? Records(request) ?? Error(404, "Neznámá adresa.");
        }

        #region Account

        private Reply Account(Request request)
        {
            switch (request.Method + " " + request.Route)
            {
                case "POST account/login":
                    return Login(request);

                case "POST account/logout":
                    if (request.Session != null)
                    {
                        foreach (string token in sessions.Where(s => s.Value == request.Session).Select(s => s.Key).ToList())
                        {
                            sessions.Remove(token);
                        }
                    }
                    return Ok(JsonValue.Create(string.Empty));

                case "GET account/isauthenticated":
                    return Ok(JsonValue.Create(request.Session?.Verified == true ? Json.Str(request.Session.User, "Guid") : string.Empty));
            }

            if (request.Session == null)
            {
                return Error(401, "Uživatel není přihlášen.");
            }

            JsonObject user = request.Session.User;
            switch (request.Method + " " + request.Route)
            {
                case "GET account/twofactortype":
                    int type = (int)(Json.Number(user, "TwoFactorType") ?? 0);
                    return Ok(new JsonObject
                    {
                        ["Type"] = type,
                        ["Message"] = type == 3 ? "Zadejte kód z ověřovací aplikace." : null
                    });

                case "POST account/sendcode":
                    Console.WriteLine($"Two-factor code for {Json.Str(user, "UserName")} by {Json.Str(request.Body, "Provider")}: {request.Session.Code}");
                    return new Reply { Body = ControlCodeSent, ContentType = "text/plain; charset=utf-8" };

                case "POST account/verifycode":
                    if (request.Session.Code == null || Json.Str(request.Body, "Code") != request.Session.Code)
                    {
                        return Error(400, InvalidControlCode);
                    }
                    request.Session.Verified = true;
                    request.Session.Code = null;
                    return Ok(JsonValue.Create(string.Empty));
            }

            if (!request.Session.Verified)
            {
                return Error(401, "Uživatel není přihlášen.");
            }

            switch (request.Method + " " + request.Route)
            {
                case "GET account/company/grid":
                    var grid = new JsonArray();
                    foreach (StoredCompany company in store.Companies.Where(c => UserAccess(user, c.Guid) != null))
                    {
                        grid.Add(new JsonObject
                        {
                            ["Guid"] = company.Guid.ToString(),
                            ["CompanyName"] = Json.Str(company.Data, "CompanyName"),
                            ["DeletedDate"] = company.Data["DeletedDate"]?.DeepClone()
                        });
                    }
                    return Ok(grid);

                case "GET account/currentuser":
                    return Ok(CurrentUser(request));
            }

            return Error(404, "Neznámá adresa.");
        }

        private Reply Login(Request request)
        {
            JsonObject user = store.FindUser(Json.Str(request.Body, "UserName"));
            if (user == null || Json.Str(user, "Password") != Json.Str(request.Body, "Password"))
            {
                return Error(400, UserDoesNotExistOrPasswordIsWrong);
            }

            if (request.Session?.Verified == true && request.Session.User == user)
            {
                return Error(409, UserAlreadyLoggedIn);
            }

            string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
            var session = new Session { User = user, Verified = (Json.Number(user, "TwoFactorType") ?? 0) == 0 };
            sessions[token] = session;
            string cookie = $"{CookieName}={token}; path=/; HttpOnly";

            if (session.Verified)
            {
                return new Reply { Body = JsonValue.Create(Json.Str(user, "Guid")).ToJsonString(JsonOptions), Cookie = cookie };
            }

            // The code reaches the user outside this API: the stand-in prints it. An authenticator
            // code is there at once; e-mail and phone codes are sent on request (account/sendcode).
            session.Code = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6", CultureInfo.InvariantCulture);
            if (Json.Number(user, "TwoFactorType") == 3)
            {
                Console.WriteLine($"Two-factor code for {Json.Str(user, "UserName")} by authenticator: {session.Code}");
            }

            return new Reply { Status = 409, Body = "\"" + TwoFactorAuthenticationRequired + "\"", Cookie = cookie };
        }

        private JsonObject CurrentUser(Request request)
        {
            JsonObject user = request.Session.User.DeepClone().AsObject();
            JsonObject access = null;
            if (request.Http.Headers["CompanyGuid"] is string companyGuid && Guid.TryParse(companyGuid, out Guid companyId))
            {
                access = UserAccess(request.Session.User, companyId);
            }

            user.Remove("Password");
            user.Remove("Companies");
            user["CompanyRoles"] = access?["CompanyRoles"]?.DeepClone() ?? new JsonArray();
            user["UserCompanyRights"] = access?["UserCompanyRights"]?.DeepClone() ?? new JsonObject();
            return user;
        }

        private static JsonObject UserAccess(JsonObject user, Guid companyId)
        {
            foreach (KeyValuePair<string, JsonNode> company in user["Companies"]?.AsObject() ?? new JsonObject())
            {
                if (Guid.TryParse(company.Key, out Guid guid) && guid == companyId)
                {
                    return company.Value?.AsObject() ?? new JsonObject();
                }
            }

            return null;
        }

        #endregion

        #region Company

        private Reply ResolveCompany(Request request)
        {
            Guid.TryParse(request.Http.Headers["CompanyGuid"], out Guid companyId);
            request.Company = store.FindCompany(companyId);
            request.Access = request.Company == null ? null : UserAccess(request.Session.User, companyId);
            if (request.Access == null)
            {
                return Error(404, "Firma nebyla nalezena.", "CompanyNotFound");
            }

            if (request.Company.Data["DeletedDate"] is JsonValue)
            {
                return Error(400, CompanyDeleted);
            }

            return null;
        }

        private static bool IsAssignedDevice(Request request)
        {
            string installation = request.Http.Headers["InstallationGuid"];
            return installation != null && installation == Json.Str(request.Company.Data["AssignedDevice"]?.AsObject(), "InstallationGuid");
        }

        private Reply CheckDeviceAssignment(Request request)
        {
            JsonObject assigned = request.Company.Data["AssignedDevice"]?.AsObject();
            JsonObject device = null;
            if (assigned != null)
            {
                device = assigned.DeepClone().AsObject();
                device.Remove("InstallationGuid");
                JsonObject series = ActiveSeries(request.Company, 106, request.Now, onlineOnly: false);
                device["SaleVoucherNextDocumentNumber"] = series == null ? null : NextDocumentNumber(series);
            }

            return Ok(new JsonObject
            {
                ["IsDeviceAssigned"] = IsAssignedDevice(request),
                ["AssignedDeviceDto"] = device,
                ["DeviceAssignmentLimitsDto"] = new JsonObject
                {
                    ["RepetitionInterval"] = TransferInterval(request.Company),
                    ["CurrentRepetitionCount"] = TransfersInPeriod(request.Company, request.Now),
                    ["MaxRepetitionLimit"] = (int)(Json.Number(request.Company.Data, "MaxDeviceTransfers") ?? 3)
                }
            });
        }

        /// <summary>
        /// Makes the calling device the company's register. Moving it from another device counts
        /// against the company's transfers in the current period. The offline numerical series
        /// belong to the assigned device, so they follow it whether or not their transfer is asked.
        /// </summary>
        private Reply AssignDevice(Request request)
        {
            string installation = request.Http.Headers["InstallationGuid"];
            string status;
            if (string.IsNullOrEmpty(installation))
            {
                status = "ErrorDeviceNotFound";
            }
            else if (IsAssignedDevice(request))
            {
                status = "AlreadyAssigned";
            }
            else if (request.Company.Data["AssignedDevice"] is JsonObject
                     && TransfersInPeriod(request.Company, request.Now) >= (Json.Number(request.Company.Data, "MaxDeviceTransfers") ?? 3))
            {
                status = "ErrorTransferLimitExceeded";
            }
            else
            {
                if (request.Company.Data["AssignedDevice"] is JsonObject)
                {
                    request.Company.DeviceTransfers.Add(request.Now);
                }

                request.Company.Data["AssignedDevice"] = new JsonObject
                {
                    ["InstallationGuid"] = installation,
                    ["DeviceManufacturer"] = request.Http.Headers["Manufacturer"],
                    ["DeviceModel"] = request.Http.Headers["Model"],
                    ["DeviceOs"] = request.Http.Headers["Platform"],
                    ["DeviceOsVersion"] = request.Http.Headers["Release"]
                };
                status = "SuccessfullyAssigned";
            }

            return Ok(new JsonObject { ["Status"] = status });
        }

        private static string TransferInterval(StoredCompany company) => Json.Str(company.Data, "DeviceTransferInterval") ?? "Monthly";

        /// <summary>
        /// Transfers since the start of the current hour, day, week, month, quarter or year.
        /// </summary>
        private static int TransfersInPeriod(StoredCompany company, DateTimeOffset now)
        {
            DateTime today = now.Date;
            DateTime start = TransferInterval(company) switch
            {
                "Hour" => today.AddHours(now.Hour),
                "Daily" => today,
                "Weekly" => today.AddDays(-(((int)today.DayOfWeek + 6) % 7)),
                "Quarterly" => new DateTime(today.Year, (today.Month - 1) / 3 * 3 + 1, 1),
                "Annual" => new DateTime(today.Year, 1, 1),
                _ => new DateTime(today.Year, today.Month, 1),
            };

            return company.DeviceTransfers.Count(t => t.DateTime >= start);
        }

        private Reply CompanyAnswers(Request request)
        {
            if (request.Method != "GET")
            {
                return null;
            }

            StoredCompany company = request.Company;
            switch (request.Route)
            {
                case "company/companysettings":
                    JsonObject settings = company.Data["Settings"]?.DeepClone().AsObject() ?? new JsonObject();
                    settings["Guid"] = company.Guid.ToString();
                    settings["CompanyName"] ??= company.Data["CompanyName"]?.DeepClone();
                    return Ok(settings);

                case "company/invoicing":
                    return Ok(company.Data["Invoicing"]?.DeepClone() ?? new JsonObject());

                case "company/getlicenceinfo":
                    return Ok(new JsonObject
                    {
                        ["CustomerId"] = company.Data["Settings"]?["PhCustomerId"]?.DeepClone(),
                        ["IdentificationNumber"] = company.Data["Settings"]?["IC"]?.DeepClone(),
                        ["IsValid"] = false,
                        ["Description"] = "Licenci účetního programu se pro tuto firmu nepodařilo ověřit.",
                        ["ValidTo"] = null,
                        ["MphVariant"] = "None",
                        ["LicenceOrigin"] = "None"
                    });

                case "company/recordcountsbyagenda":
                    var counts = new JsonObject();
                    int limit = (int)(Json.Number(company.Data, "RecordLimit") ?? 1000);
                    foreach ((string agenda, string kind) in new[]
                    {
                        ("BusinessPartners", "businesspartner"), ("ItemTemplates", "itemtemplate"), ("ReceivedOrders", "receivedorder"),
                        ("Invoices", "invoice"), ("AdvanceInvoices", "advanceinvoice"), ("CashTransactions", "cashtransaction"),
                        ("SaleVouchers", "salevoucher"), ("IssueSlips", "issueslip"), ("AdvanceInvoiceTaxDocuments", "advanceinvoicetaxdocument")
                    })
                    {
                        counts[agenda] = new JsonObject { ["CurrentCount"] = company.Live(kind).Count(), ["MaxCount"] = limit };
                    }
                    return Ok(counts);

                case "company/paymenttype/lastchanges":
                    List<StoredRecord> paymentTypes = company.Kind("paymenttypes");
                    return Ok(new JsonObject
                    {
                        ["PaymentType"] = paymentTypes.Count == 0 ? null : Json.Text(paymentTypes.Max(r => r.Deleted ?? r.Modified))
                    });

                case "numericalserie":
                    // The online series that numbers the document type on the given date; none gives
                    // an empty answer.
                    JsonObject online = ActiveSeries(company, SeriesDocumentType(request.Query.GetValueOrDefault("DocumentType")),
                        Json.Date(request.Query.GetValueOrDefault("Date")) ?? request.Now, onlineOnly: true);
                    return online == null ? new Reply { Status = 204 } : Ok(online.DeepClone());

                case "numericalserie/deviceswithnumericalseries":
                    var devices = new JsonArray();
                    if (company.Data["AssignedDevice"] is JsonObject assigned)
                    {
                        var series = new JsonArray();
                        foreach (StoredRecord record in company.Live("numericalserie").Where(r => !Json.Bool(r.Data, "IsOnline")))
                        {
                            series.Add(new JsonObject
                            {
                                ["DocumentType"] = SeriesDocumentType(Json.Str(record.Data, "DocumentType")),
                                ["DeviceOrder"] = record.Data["DeviceOrder"]?.DeepClone(),
                                ["UserOrder"] = record.Data["UserOrder"]?.DeepClone(),
                                ["ValidFrom"] = record.Data["ValidFrom"]?.DeepClone(),
                                ["ValidTo"] = record.Data["ValidTo"]?.DeepClone(),
                                ["DocumentNumberOrder"] = record.Data["DocumentNumberOrder"]?.DeepClone()
                            });
                        }
                        devices.Add(new JsonObject { ["InstallationGuid"] = Json.Str(assigned, "InstallationGuid"), ["NumericalSeriesList"] = series });
                    }
                    return Ok(devices);
            }

            return null;
        }

        #endregion

        #region Records

        private Reply Records(Request request)
        {
            StoredCompany company = request.Company;
            string[] segments = request.Segments;
            string kind = segments[0];

            if (request.Method == "PUT" && request.Route == "numericalserie/nextdocumentnumber")
            {
                StoredRecord series = company.Find("numericalserie", Json.Guid(request.Body, "NumericalSerieDocumentGuid") ?? Guid.Empty);
                if (series == null || series.Deleted != null)
                {
                    return Error(404, "Číselná řada nebyla nalezena.");
                }
                series.Data["DocumentNumberOrder"] = (int)(Json.Number(request.Body, "NextDocumentNumber") ?? 0);
                series.Modified = request.Now;
                return Ok(series.Data.DeepClone());
            }

            if (request.Method == "GET" && ListRoutes.TryGetValue(request.Route, out string listKind))
            {
                IEnumerable<StoredRecord> records = company.Live(listKind);
                if (listKind == "numericalserie" && request.Query.TryGetValue("DocumentType", out string documentType))
                {
                    records = records.Where(r => SeriesDocumentType(Json.Str(r.Data, "DocumentType")) == SeriesDocumentType(documentType));
                }
                return Page(request, records);
            }

            if (request.Method == "GET" && segments.Length == 2 && segments[1] == "deleted")
            {
                DateTimeOffset? since = Json.Date(request.Query.GetValueOrDefault("ModifiedDate"));
                var deleted = new JsonArray();
                foreach (StoredRecord record in company.Kind(kind).Where(r => r.Deleted != null && (since == null || r.Deleted >= since)))
                {
                    deleted.Add(ApiStore.KeyOf(kind, record.Data).ToString());
                }
                return Ok(deleted);
            }

            if (request.Method == "GET" && segments.Length == 3 && segments[1] == "bydocumentnumericalseries"
                && DocumentKinds.TryGetValue(kind, out int seriesType) && Guid.TryParse(segments[2], out Guid seriesId))
            {
                StoredRecord series = company.Find("numericalserie", seriesId);
                IEnumerable<StoredRecord> documents = series == null || SeriesDocumentType(Json.Str(series.Data, "DocumentType")) != seriesType
                    ? Enumerable.Empty<StoredRecord>()
                    : company.Live(kind).Where(r => OrderInSeries(series.Data, Json.Str(r.Data, "DocumentNumber")) != null);
                return Page(request, documents.Where(r => CanSee(request, r)));
            }

            if (request.Method == "PUT" && segments.Length == 1 && WritableKinds.ContainsKey(kind))
            {
                return Save(request, kind);
            }

            if (segments.Length == 2 && Guid.TryParse(segments[1], out Guid guid) && (request.Method == "GET" || request.Method == "DELETE"))
            {
                StoredRecord record = company.Find(kind, guid);
                WritableKinds.TryGetValue(kind, out (string Deleted, string NotFound) codes);
                if (record == null)
                {
                    return Error(404, "Záznam nebyl nalezen.", codes.NotFound);
                }
                if (record.Deleted != null)
                {
                    return Error(400, "Záznam byl smazán.", codes.Deleted);
                }
                if (!CanSee(request, record))
                {
                    return Error(403, "Nemáte dostatečná oprávnění.", "NotEnoughRights");
                }
                if (request.Method == "GET")
                {
                    return Ok(record.Data.DeepClone());
                }
                if (!WritableKinds.ContainsKey(kind))
                {
                    return null;
                }

                if (DocumentKinds.ContainsKey(kind))
                {
                    MoveStock(company, record.Data, 1, request.Now);
                }
                record.Deleted = request.Now;
                record.Modified = request.Now;
                return new Reply { Status = 204 };
            }

            return null;
        }

        /// <summary>
        /// Records changed at or after ModifiedDate (all without it), then Skip and Take.
        /// </summary>
        private static Reply Page(Request request, IEnumerable<StoredRecord> records)
        {
            DateTimeOffset? since = Json.Date(request.Query.GetValueOrDefault("ModifiedDate"));
            if (since != null)
            {
                records = records.Where(r => r.Modified >= since);
            }
            if (int.TryParse(request.Query.GetValueOrDefault("Skip"), out int skip))
            {
                records = records.Skip(skip);
            }
            if (int.TryParse(request.Query.GetValueOrDefault("Take"), out int take))
            {
                records = records.Take(take);
            }

            return Ok(new JsonArray(records.Select(r => r.Data.DeepClone()).ToArray()));
        }

        /// <summary>
        /// A user without access to other users' documents sees only the documents they created.
        /// </summary>
        private static bool CanSee(Request request, StoredRecord record)
        {
            JsonObject rights = request.Access["UserCompanyRights"]?.AsObject();
            return !DocumentKinds.ContainsKey(request.Segments[0])
                   || Json.Bool(rights, "HasAccessToDocumentsOfOtherUsers")
                   || Json.Guid(record.Data, "CreatedBy") == Json.Guid(request.Session.User, "Guid");
        }

        private Reply Save(Request request, string kind)
        {
            StoredCompany company = request.Company;
            JsonObject data = request.Body;
            Guid guid = data == null ? Guid.Empty : ApiStore.KeyOf(kind, data);
            if (guid == Guid.Empty)
            {
                return Invalid("Guid", "Identifikátor záznamu je povinný.");
            }

            StoredRecord existing = company.Find(kind, guid);
            if (existing?.Deleted != null)
            {
                return Error(400, "Záznam byl smazán.", WritableKinds[kind].Deleted);
            }

            if (DocumentKinds.TryGetValue(kind, out int seriesType))
            {
                string number = Json.Str(data, "DocumentNumber");
                if (string.IsNullOrEmpty(number))
                {
                    return Invalid("DocumentNumber", "Číslo dokladu je povinné.");
                }
                if (company.Live(kind).Any(r => Json.Str(r.Data, "DocumentNumber") == number && ApiStore.KeyOf(kind, r.Data) != guid))
                {
                    return Error(400, $"Doklad s číslem {number} již existuje.", "DocumentDocumentNumberExists");
                }
                if (existing != null && !CanSee(request, existing))
                {
                    return Error(403, "Nemáte dostatečná oprávnění.", "NotEnoughRights");
                }

                data["CreatedBy"] = existing?.Data["CreatedBy"]?.DeepClone() ?? data["CreatedBy"]?.DeepClone() ?? Json.Str(request.Session.User, "Guid");
                data["IsDeleted"] = false;
                if (existing != null)
                {
                    MoveStock(company, existing.Data, 1, request.Now);
                }
                MoveStock(company, data, -1, request.Now);
                MoveSeriesOn(company, seriesType, data, request.Now);
            }

            data["ServerModifiedDate"] = Json.Text(request.Now);
            data["AdditionalInfoList"] = new JsonArray();
            return Ok(company.Save(kind, data, request.Now).Data.DeepClone());
        }

        /// <summary>
        /// Adds (sign 1) or takes (sign -1) the document's item quantities to or from the available
        /// quantity of their item templates.
        /// </summary>
        private static void MoveStock(StoredCompany company, JsonObject document, int sign, DateTimeOffset now)
        {
            foreach (JsonObject item in document["Items"]?.AsArray().OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>())
            {
                StoredRecord stockItem = Json.Guid(item, "ItemTemplateGuid") is Guid id ? company.Find("itemtemplate", id) : null;
                decimal? available = Json.Number(stockItem?.Data, "AvailableQuantityOnApi");
                if (stockItem != null && available != null && Json.Number(item, "Quantity") is decimal quantity)
                {
                    stockItem.Data["AvailableQuantityOnApi"] = available.Value + sign * quantity;
                    stockItem.Modified = now;
                }
            }
        }

        /// <summary>
        /// A document numbered in one of the company's series moves that series' next order past
        /// the document's order.
        /// </summary>
        private static void MoveSeriesOn(StoredCompany company, int seriesType, JsonObject document, DateTimeOffset now)
        {
            string number = Json.Str(document, "DocumentNumber");
            DateTimeOffset date = Json.Date(document, "Date") ?? now;
            foreach (StoredRecord series in company.Live("numericalserie").Where(r => SeriesDocumentType(Json.Str(r.Data, "DocumentType")) == seriesType && IsActive(r.Data, date)))
            {
                int? order = OrderInSeries(series.Data, number);
                if (order != null && order >= (Json.Number(series.Data, "DocumentNumberOrder") ?? 0))
                {
                    series.Data["DocumentNumberOrder"] = order + 1;
                    series.Data["DocumentNumber"] = number;
                    series.Modified = now;
                }
            }
        }

        #endregion

        #region Numerical series

        private static int SeriesDocumentType(string value) =>
            int.TryParse(value, out int type) ? type : SeriesDocumentTypes.GetValueOrDefault(value ?? string.Empty);

        private static bool IsActive(JsonObject series, DateTimeOffset date) =>
            (Json.Date(series, "ValidFrom") ?? DateTimeOffset.MinValue) <= date && date <= (Json.Date(series, "ValidTo") ?? DateTimeOffset.MaxValue);

        private static JsonObject ActiveSeries(StoredCompany company, int documentType, DateTimeOffset date, bool onlineOnly) =>
            company.Live("numericalserie")
                .Select(r => r.Data)
                .FirstOrDefault(s => SeriesDocumentType(Json.Str(s, "DocumentType")) == documentType && IsActive(s, date) && (!onlineOnly || Json.Bool(s, "IsOnline")));

        private static string SeriesPrefix(JsonObject series) => Json.Str(series, "PrefixNumber") + Json.Str(series, "SuffixNumberWithoutDocumentNumberOrder");

        /// <summary>
        /// The order of a document number in the series (prefix, suffix, then the order digits), or
        /// null when the number is not one of the series'.
        /// </summary>
        private static int? OrderInSeries(JsonObject series, string documentNumber)
        {
            string prefix = SeriesPrefix(series);
            if (documentNumber == null || !documentNumber.StartsWith(prefix, StringComparison.Ordinal))
            {
                return null;
            }

            string digits = documentNumber.Substring(prefix.Length);
            return digits.Length > 0 && digits.All(char.IsDigit) && int.TryParse(digits, out int order) ? order : (int?)null;
        }

        private static string NextDocumentNumber(JsonObject series)
        {
            int order = (int)Math.Max(Json.Number(series, "DocumentNumberOrder") ?? 0, Json.Number(series, "MinimalDocumentNumber") ?? 0);
            return SeriesPrefix(series) + order.ToString(Json.Str(series, "DocumentNumberOrderFormat"), CultureInfo.InvariantCulture);
        }

        #endregion

        #region Replies

        private static Reply Ok(JsonNode node) => new Reply { Body = node?.ToJsonString(JsonOptions) ?? "null" };

        /// <summary>
        /// The error body the client reads: Message, ExceptionType (an error code name) and
        /// ModelState.
        /// </summary>
        private static Reply Error(int status, string message, string exceptionType = null, JsonObject modelState = null) =>
            new Reply
            {
                Status = status,
                Body = new JsonObject
                {
                    ["Message"] = message,
                    ["ExceptionType"] = exceptionType,
                    ["ModelState"] = modelState
                }.ToJsonString(JsonOptions)
            };

        private static Reply Invalid(string field, string message) =>
            Error(400, TheRequestIsInvalid, null, new JsonObject { [field] = new JsonArray(message) });

        #endregion
    }
}
