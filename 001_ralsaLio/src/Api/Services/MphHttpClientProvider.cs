/*
 * Builds one ServiceStack JsonHttpClient for the server API on first use and keeps session state
 * across its requests. The first read of Client picks the base URL, sets the timeout, attaches the
 * request and response filters and registers Newtonsoft.Json for three DTO types. Every request
 * carries app, device, installation and active-company headers, plus the saved auth cookie. Every
 * response may update LastResponseServerTime and AuthCookie. ClearClient disposes the client and
 * drops the cookie, so the next read of Client builds a fresh client with no session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using ralsaLio.Api.Models;
using ralsaLio.Api.Models.Documents.IssueSlip;
using ralsaLio.Api.Models.Documents.SaleVoucher;
using ralsaLio.Api.Services;
using ralsaLio.Constants;
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Utils;
using ralsaLio.Utils.Attributes;
using Newtonsoft.Json;
using ServiceStack;
using ServiceStack.Text;
using Velsara.Common.Extensions;

namespace ralsaLio.Api.Services
{
	[IocRegisterIncludingInterfacesAsSingleton]
	public sealed class MphHttpClientProvider : IMphHttpClientProvider
	{
		JsonHttpClient client;

		/// <summary>
		/// Seconds; SetupClient applies it to the underlying HttpClient.
		/// </summary>
		const int ClientTimeout = 60;

		/// <summary>
		/// The client is built only on the first read. After ClearClient the field is null again,
		/// so the next read rebuilds it.
		/// </summary>
		public JsonHttpClient Client => client ?? (client = SetupClient());

		public string AuthCookie { get; set; }

		public DateTimeOffset? LastResponseServerTime { get; set; }

		private JsonHttpClient SetupClient()
		{
			var jsonClient = new JsonHttpClient(GetBaseUri())
			{
				RequestFilter = RequestFilter,
				ResponseFilter = ResponseFilter
			};

			jsonClient.GetHttpClient().Timeout = TimeSpan.FromSeconds(ClientTimeout);

			// These set static ServiceStack JsConfig hooks, so they apply to every serialization
			// of these DTO types in the process, not only to this client. Each rebuild of the
			// client registers the same functions again.
			SetCustomSerialization();
			SetCustomDeserialization();

			return jsonClient;
		}

		static string GetBaseUri()
		{
			// The custom URL replaces the default only when its settings mark it as used. Settings
			// are read once per client build, so a changed URL takes effect only after
			// ClearClient.
			var baseUri = ApiConstants.Server.DefaultApiUrl;

			var customApiUrlSettingsProvider = ContainerProvider.Resolve<ICustomApiUrlSettingsProvider>();
			CustomApiUrlSettings customApiUrlSettings = customApiUrlSettingsProvider.Settings;

			if (customApiUrlSettings.IsCustomApiUrlUsed)
			{
				baseUri = customApiUrlSettings.CustomApiUrl;
			}

			return baseUri;
		}

		void RequestFilter(HttpRequestMessage request)
		{
			DeviceInfo deviceInfo = DeviceInfo.Instance;
			AppInfo appInfo = AppInfo.Instance;

			// AppVersion is sent only when a build string exists, CompanyGuid only when an active
			// company is selected, and Cookie only when a session cookie has been saved.
			if (!appInfo.Build.IsNullOrWhiteSpace())
			{
				request.Headers.Add("AppVersion", appInfo.Build);
			}
			request.Headers.Add("AppKey", appInfo.ApplicationApiKey);
			request.Headers.Add("Platform", Xamarin.Forms.Device.RuntimePlatform);
			request.Headers.Add("Model", deviceInfo.Model);
			request.Headers.Add("Release", deviceInfo.OsRelease);
			request.Headers.Add("Manufacturer", deviceInfo.Manufacturer);
			request.Headers.Add("InstallationGuid", InstallationIdCache.InstallationId);

			Guid? currentCompanyId = ActiveCompanyProvider.GetActiveCompanyId();
			if (currentCompanyId != null)
			{
				request.Headers.Set("CompanyGuid", currentCompanyId.Value.ToString());
			}

			//server session auth
			if (!string.IsNullOrWhiteSpace(AuthCookie))
			{
				request.Headers.Add("Cookie", AuthCookie);
			}
		}

		void ResponseFilter(HttpResponseMessage response)
		{
			ParseServerTime(response);
			SaveAuthCookie(response);
		}

		void SetCustomSerialization()
		{
			JsConfig<SaleVoucherDto>.RawSerializeFn = JsonConvert.SerializeObject;
			JsConfig<IssueSlipDto>.RawSerializeFn = JsonConvert.SerializeObject;
			JsConfig<BusinessPartnerDto>.RawSerializeFn = JsonConvert.SerializeObject;
		}

		void SetCustomDeserialization()
		{
			JsConfig<SaleVoucherDto>.RawDeserializeFn = JsonConvert.DeserializeObject<SaleVoucherDto>;
			JsConfig<IssueSlipDto>.RawDeserializeFn = JsonConvert.DeserializeObject<IssueSlipDto>;
			JsConfig<BusinessPartnerDto>.RawDeserializeFn = JsonConvert.DeserializeObject<BusinessPartnerDto>;
		}

		public void ClearClient()
		{
			client?.Dispose();
			client = null;

			AuthCookie = null;
		}

		void ParseServerTime(HttpResponseMessage response)
		{
			// A missing header keeps the previous time. A header whose first value does not parse
			// resets the time to null.
			if (response.Headers.TryGetValues("ServerTime", out IEnumerable<string> serverTimeResult))
			{
				var serverTimeValue = serverTimeResult.FirstOrDefault();
				if (serverTimeValue != null)
				{
					DateTimeOffset serverTimeResponse;
					LastResponseServerTime = DateTimeOffset.TryParse(serverTimeValue, out serverTimeResponse) ?
						serverTimeResponse : (DateTimeOffset?)null;
				}
			}
		}

		void SaveAuthCookie(HttpResponseMessage response)
		{
			//cookie is separated by comma, if there is more than one cookie (that will be always except .AspNet.ApplicationCookie)
			//we can distinguish cookie end by ", .AspNet" substring - separator and suffix of the other cookies .AspNet.*

			foreach (var header in response.Headers)
			{
				if (header.Key == "Set-Cookie")
				{
					foreach (var value in header.Value)
					{
						// Example: ".AspNet.ApplicationCookie=abc; path=/, .AspNet.Other=x"
						// captures ".AspNet.ApplicationCookie=abc; path=/", because the lazy match
						// stops at the first ", .AspNet" or at the end. If several values match,
						// the last one is kept; if none match, the stored cookie stays as it was.
						Match match = Regex.Match(value, "(?<cookie>\\.AspNet\\.ApplicationCookie=.*?)($|, \\.AspNet)");
						if (match.Success)
						{
							var cookie = match.Groups["cookie"].Value;
							if (!cookie.IsNullOrWhiteSpace())
							{
								AuthCookie = cookie;
							}
						}
					}
				}
			}
		}
	}
}
