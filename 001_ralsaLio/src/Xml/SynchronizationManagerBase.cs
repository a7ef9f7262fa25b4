using ralsaLio.Constants.Xml;
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Utils;
using ralsaLio.Utils.Attributes;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Xamarin.Forms;

namespace ralsaLio.Xml
{
    /// <summary>
    /// Base class for synchronization between ralsaLio external device and server.
    /// </summary>
    /// <typeparam name="TEntity">The type of the exported entity.</typeparam>
    [IocRegisterIncludingInterfacesAsMultiInstance]
    public abstract class SynchronizationManagerBase<TEntity>
        where TEntity : EntityBase, new()
    {
        private const string AuthString = "Basic ";
        private const string NoAuthUserName = "@";

        private IFileService fileService;
        private SynchronizationHistoryRepository synchronizationHistoryRepository;
        private SynchronizationResultDetail synchronizationResultDetail;

        /// <summary>
        /// Null means no minimum version is required, and the version check always passes.
        /// </summary>
        protected virtual int? RequiredPohodaVersion => null;

        /// <summary>
        /// Gets name of sub root element in server response package.
        /// </summary>
        protected abstract XName ResponsePackSubRootElementName { get; }

        /// <summary>
        /// Gets name of imported package XML file.
        /// </summary>
        protected abstract string XmlFileName { get; }
        /// <summary>
        /// Resolved lazily on first use and then cached for the lifetime of the instance.
        /// </summary>
        protected IFileService FileService => fileService ?? (fileService = DependencyService.Get<IFileService>());
        protected SynchronizationHistoryRepository SynchronizationHistoryRepository => synchronizationHistoryRepository ?? (synchronizationHistoryRepository = ContainerProvider.Resolve<SynchronizationHistoryRepository>());

        /// <summary>
        /// Gets agenda type synchronized by this manager class.
        /// </summary>
        protected abstract AgendaType AgendaType { get; }

        /// <summary>
        /// Gets message, that will be shown in progress dialog when the synchronization process starts.
        /// </summary>
        protected abstract string ProgressMessage { get; }

        /// <summary>
        /// Gets instance of <see cref="SynchronizationInfo" />, that contains information needed for synchronization.
        /// </summary>
        protected SynchronizationInfo SynchronizationInfo { get; set; }

        /// <summary>
        /// Gets or sets value indicating whether unit identification should be skipped.
        /// </summary>
        protected bool IsUnitIdentificationSkipped { get; set; }

        /// <summary>
        /// Gets or sets value indicating key of company used in POHODA.
        /// </summary>
        protected Guid? CompanyKey { get; set; }

        /// <summary>
        /// Gets instance of <see cref="SynchronizationResultDetail"/> for current agenda.
        /// </summary>
        protected SynchronizationResultDetail SynchronizationResult => synchronizationResultDetail ?? (synchronizationResultDetail = new SynchronizationResultDetail(AgendaType));

        /// <summary>
        /// Sends request to server.
        /// </summary>
        /// <param name="xDocument">XML package to send it as request.</param>
        /// <returns>Response from server.</returns>
        protected async Task<XDocument> SendRequestToServer(XDocument xDocument)
        {
            var uri = SynchronizationHelper.GetMServerUri(SynchronizationInfo.ServerAddress, SynchronizationInfo.ServerPort);

            var request = (HttpWebRequest)WebRequest.Create(uri);
            request.ContentType = "text/xml; encoding='Windows-1250'";
            request.Method = "POST";

            request.Headers["ALREDOR-Authorization"] = GetAlredorAuthorization();
            // The request body is gzip-compressed below, and the response is also read as gzip. A
            // response that is not gzip fails while decompressing and ends up as
            // MServerConnectFailure.
            request.Headers["Content-Encoding"] = "gzip";
            request.Headers["Accept-Encoding"] = "gzip";

            try
            {
                using (var compressedStream = new GZipStream(await request.GetRequestStreamAsync(), CompressionMode.Compress))
                {
                    using (var writer = new StreamWriter(compressedStream, Encoding.GetEncoding("windows-1250")))
                    {
                        writer.Write(xDocument);
                        writer.Flush();
                        writer.Dispose();
                    }
                }

                using (var actualStream = (await request.GetResponseAsync()).GetResponseStream())
                {
                    using (var compressedResponseStream = new GZipStream(actualStream, CompressionMode.Decompress))
                    {
                        using (var decompressedStreamReader = new StreamReader(compressedResponseStream, Encoding.GetEncoding("windows-1250")))
                        {
                            return XDocument.Load(decompressedStreamReader);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure is logged before it is wrapped, including XML parse errors on the
                // response.
                ExceptionService.LogException(ex);

                // Only an HTTP 401 maps to MServerUnauthorized. Every other error, such as a
                // timeout, another status code or malformed XML, is reported as a connect failure.
                var httpWebResponse = (ex as WebException)?.Response as HttpWebResponse;

                if (httpWebResponse?.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new SynchronizationException(SynchronizationExceptionType.MServerUnauthorized, ex);
                }

                throw new SynchronizationException(SynchronizationExceptionType.MServerConnectFailure, ex);
            }
        }

        /// <summary>
        /// Gets server authorization credentials in special format.
        /// Combines username and password, converts it to Base64 and adds the prefix.
        /// </summary>
        /// <returns>Server authorization credentials in format "Basic &lt;base64 of user:password&gt;".</returns>
        private string GetAlredorAuthorization()
        {
            var userName = SynchronizationInfo.ServerUserName;
            var password = SynchronizationInfo.ServerPassword;

            // An empty user name is replaced with "@" so the header always has a user part.
            // Example: no user and no password encode "@:".
            if (string.IsNullOrEmpty(userName))
            {
                userName = NoAuthUserName;
            }

            string encodedAuth = SynchronizationHelper.Base64Encode(userName + ":" + password);

            return AuthString + encodedAuth;
        }

        /// <summary>
        /// Gets new synchronization number and creates new record in history table form it.
        /// </summary>
        protected void SetSynchronizationNumber()
        {
            int nextSynchronizationNumber = SynchronizationInfo.NextSynchronizationNumber;

            // The history row is always recorded with the MServer sync type, whatever the setting
            // is.
            var synchronizationHistory = new SynchronizationHistory
            {
                Number = nextSynchronizationNumber,
                Date = DateTimeOffset.Now,
                SyncType = Constants.SyncTypeEnum.MServer,
                Agenda = AgendaType,
            };

            SynchronizationHistoryRepository.Insert(synchronizationHistory);
        }

        /// <summary>
        /// Gets company key from server response.
        /// </summary>
        protected void GetCompanyKey(XDocument xml)
        {
            // A missing key or one that is not a GUID leaves CompanyKey at its previous value.
            string key = (string)xml?.Root?.Attribute("key");

            if (key != null && Guid.TryParse(key, out Guid guidKey))
            {
                CompanyKey = guidKey;
            }
        }

        /// <summary>
        /// Does identification of cash register unit by unique indentification number and unique key used in POHODA.
        /// </summary>
        protected void DoUnitIdentification(XDocument xml)
        {
            if (IsUnitIdentificationSkipped)
            {
                return;
            }

            string identificationNumber = null;
            string cashRegisterUnitIdentificationNumber = CompanyCacheProvider.ActiveCompany?.IdentificationNumber;
            string serverIdentificationNumber = (string)xml?.Root?.Attribute("ico");

            // The identification number takes precedence. If either side has one, both must match
            // exactly, and the key comparison is skipped.
            if (!string.IsNullOrEmpty(serverIdentificationNumber) || !string.IsNullOrEmpty(cashRegisterUnitIdentificationNumber))
            {
                identificationNumber = serverIdentificationNumber;

                if (identificationNumber != cashRegisterUnitIdentificationNumber)
                {
                    throw new SynchronizationException(SynchronizationExceptionType.WrongIdentificationNumber, (Exception)null);
                }

                return;
            }

            // Reached only when neither the server nor the unit has an identification number.
            var cashRegisterUnitKey = CompanyCacheProvider.ActiveCompany?.Key;

            if (CompanyKey != null || cashRegisterUnitKey != null)
            {
                bool isKeyValid = false;

                if (CompanyKey != null)
                {
                    if (!CompanyKey.Value.Equals(cashRegisterUnitKey))
                    {
                        isKeyValid = true;
                    }
                }
                else if (!cashRegisterUnitKey.Value.Equals(CompanyKey))
                {
                    isKeyValid = true;
                }

                if (isKeyValid)
                {
                    throw new SynchronizationException(SynchronizationExceptionType.WrongKey, (Exception)null);
                }
            }
        }

        /// <summary>
        /// Checks the response from server.
        /// </summary>
        /// <param name="xml">The response.</param>
        /// <exception cref="Exception">Thrown if the server respond to some error.</exception>
        protected void CheckServerResponse(XDocument xml)
        {
            XElement rootElement = GetRootElement(xml);

            // The version is parsed and cached before any error check, so it is recorded even when
            // the server returns an error. ResolvePohodaVersion may add a message to the result at
            // this point.
            PohodaVersion pohodaVersion = ParsePohodaVersion(rootElement);
            SetLastKnownPohodaVersion(pohodaVersion);
            ResolvePohodaVersion();

            if ((string)rootElement.Attribute("state") == "error")
            {
                string state = (string)rootElement.Attribute("note");
                throw new SynchronizationException(SynchronizationExceptionType.SynchronizationFailed, state);
            }

            XElement responsePackItem = rootElement.Element(CommonXmlName.RspResponsePackItem);

            if (responsePackItem == null)
            {
                throw new Exception("Wrong XML format.");
            }

            if ((string)responsePackItem.Attribute("state") == "error")
            {
                string state = (string)responsePackItem.Attribute("note");
                throw new SynchronizationException(SynchronizationExceptionType.SynchronizationFailed, state);
            }

            // Once the ralsaLio response element is present, the check of the root state below is not
            // reached.
            var kasaRalsaLioResponse = xml.Descendants(CompanyXmlName.KasaRalsaLioResponse).FirstOrDefault();

            if (kasaRalsaLioResponse != null)
            {
                if ((string)kasaRalsaLioResponse.Attribute("state") == "error")
                {
                    var responseDetail = kasaRalsaLioResponse.Descendants(CommonXmlName.RdcDetail).FirstOrDefault();

                    if (responseDetail != null)
                    {
                        string note = (string)responseDetail.Element(CommonXmlName.RdcNote);
                        // The explicit int cast throws if the error number element is missing or
                        // is not an integer.
                        int errorNumber = (int)responseDetail.Element(CommonXmlName.RdcErrNo);
                        var errorCode = XmlErrorCode.Unknown;

                        // Error numbers not defined in XmlErrorCode fall back to Unknown and so
                        // reach the default branch.
                        if (Enum.IsDefined(typeof(XmlErrorCode), errorNumber))
                        {
                            errorCode = (XmlErrorCode)errorNumber;
                        }

                        switch (errorCode)
                        {
                            case XmlErrorCode.WrongDeviceId:
                                throw new SynchronizationException(SynchronizationExceptionType.WrongDeviceId, note);

                            case XmlErrorCode.WrongCashboxName:
                                throw new SynchronizationException(SynchronizationExceptionType.WrongCashboxName, note);

                            case XmlErrorCode.AccessToAgendaDenied:
                                throw new SynchronizationException(SynchronizationExceptionType.MServerAccessToAgendaDenied, note);

                            case XmlErrorCode.DeviceIdSettingFailed:
                                throw new SynchronizationException(SynchronizationExceptionType.SynchronizationFailed, note + " " + Strings.RestartMServer);

                            default:
                                throw new SynchronizationException(SynchronizationExceptionType.SynchronizationFailed, note);
                        }
                    }
                }

                return;
            }

            if ((string)xml.Root.Attribute("state") == "error")
            {
                string note = (string)xml.Root.Attribute("note");
                throw new SynchronizationException(SynchronizationExceptionType.MServerXmlCommunicationDenied, note);
            }
        }

        /// <summary>
        /// Gets imported XML path.
        /// </summary>
        /// <returns>Imported XML path.</returns>
        protected string GetImportedXmlPath()
        {
            return Path.Combine(FileService.GetPackageTempPath(), XmlFileName);
        }

        /// <summary>
        /// Set new value to cached used <see cref="PohodaVersion" />.
        /// </summary>
        /// <param name="pohodaVersion">Used POHODA version.</param>
        protected void SetLastKnownPohodaVersion(PohodaVersion pohodaVersion)
        {
            ContainerProvider.Resolve<IPohodaVersionProvider>().SetLastKnowPohodaVersion(pohodaVersion);
        }

        /// <summary>
        /// Gets value indicating whether current POHODA version is older than version required for export.
        /// </summary>
        /// <returns>True if current version is lower than required version; otherwise, false.</returns>
        protected bool IsCurrentPohodaVersionOlderThanRequiered()
        {
            if (RequiredPohodaVersion == null)
            {
                return false;
            }

            var pohodaVersion = ContainerProvider.Resolve<IPohodaVersionProvider>().LastKnownPohodaVersion;

            if (pohodaVersion == null || pohodaVersion.Version == null)
            {
                return false;
            }

            // True only when a minimum is set, a version is known and the minimum is strictly
            // greater. An equal version passes.
            return RequiredPohodaVersion > pohodaVersion.Version;
        }

        /// <summary>
        /// Adds a message about synchronizing with an older POHODA version than required.
        /// </summary>
        protected virtual void AddSyncWithOlderPohodaMessageToResult()
        {
            // Assumes a last known version exists. This holds when the call follows
            // IsCurrentPohodaVersionOlderThanRequiered returning true.
            SynchronizationResult.Messages.Add(string.Format(Strings.SyncWithOlderPohoda, ContainerProvider.Resolve<IPohodaVersionProvider>().LastKnownPohodaVersion.Version, RequiredPohodaVersion));
        }

        /// <summary>
        /// Resolves situation, when POHODA version is older than the version required for synchronization.
        /// </summary>
        protected void ResolvePohodaVersion()
        {
            if (IsCurrentPohodaVersionOlderThanRequiered())
            {
                AddSyncWithOlderPohodaMessageToResult();
                ResolveOlderThanRequiredPohodaVersion();
            }
        }

        /// <summary>
        /// This method should be used for propriate action for older than required POHODA version.
        /// </summary>
        protected virtual void ResolveOlderThanRequiredPohodaVersion()
        {
        }

        private XElement GetRootElement(XDocument xml)
        {
            if (xml.Root != null)
            {
                // XDocument.Element returns the root only when its name is the response pack name.
                // Any other root is treated as the wrong format.
                var element = xml.Element(CommonXmlName.RspResponsePack);

                if (element != null)
                {
                    return element;
                }
            }

            throw new Exception("Wrong XML format.");
        }

        protected PohodaVersion ParsePohodaVersion(XElement rootElement)
        {
            return new PohodaVersion((string)rootElement.Attribute("programVersion"));
        }
    }
}
