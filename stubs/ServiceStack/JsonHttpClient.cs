// Stand-in for ServiceStack's JsonHttpClient: sends request DTOs as JSON over HttpClient to the
// URL built from the DTO's [Route] and verb marker; JSON by the served ServiceStack.Text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using ServiceStack.Text;

namespace ServiceStack
{
    public class JsonHttpClient : IServiceGateway, IDisposable
    {
        private readonly string baseUri;
        private readonly HttpClient httpClient;

        /// <summary>
        /// Runs on every request just before it is sent.
        /// </summary>
        public Action<HttpRequestMessage> RequestFilter { get; set; }

        /// <summary>
        /// Runs on every reply, error replies included, before it is read.
        /// </summary>
        public Action<HttpResponseMessage> ResponseFilter { get; set; }

        /// <summary>
        /// Cookies are not kept by the client: callers send and read them as headers.
        /// </summary>
        public JsonHttpClient(string baseUri)
        {
            this.baseUri = baseUri.TrimEnd('/');
            httpClient = new HttpClient(new HttpClientHandler { UseCookies = false });
        }

        public HttpClient GetHttpClient()
        {
            return httpClient;
        }

        /// <summary>
        /// The base URI, the DTO's route with each {name} replaced by the DTO's property of that
        /// name (any case), and for GET and DELETE the DTO's other non-null properties as a query.
        /// Properties marked [IgnoreDataMember] are left out.
        /// </summary>
        public string ResolveTypedUrl(string httpMethod, object requestDto)
        {
            Type dtoType = requestDto.GetType();
            RouteAttribute route = dtoType.GetCustomAttribute<RouteAttribute>(true)
                ?? throw new InvalidOperationException($"{dtoType.Name} has no [Route].");

            PropertyInfo[] properties = dtoType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0 && p.GetCustomAttribute<IgnoreDataMemberAttribute>() == null)
                .ToArray();

            var routeProperties = new List<PropertyInfo>();
            string path = Regex.Replace(route.Path, @"\{(\w+)\}", match =>
            {
                PropertyInfo property = properties.First(p => string.Equals(p.Name, match.Groups[1].Value, StringComparison.OrdinalIgnoreCase));
                routeProperties.Add(property);
                return Uri.EscapeDataString(FormatQueryValue(property.GetValue(requestDto)));
            });

            var url = new StringBuilder(baseUri).Append('/').Append(path.TrimStart('/'));

            if (httpMethod == "GET" || httpMethod == "DELETE")
            {
                string query = string.Join("&", properties
                    .Except(routeProperties)
                    .Select(p => (p.Name, Value: p.GetValue(requestDto)))
                    .Where(p => p.Value != null)
                    .Select(p => $"{Uri.EscapeDataString(p.Name)}={Uri.EscapeDataString(FormatQueryValue(p.Value))}"));

                if (query.Length > 0)
                {
                    url.Append('?').Append(query);
                }
            }

            return url.ToString();
        }

        /// <summary>
        /// The verb comes from IGet, IPost, IPut or IDelete on the DTO (POST without one); POST and
        /// PUT send the DTO as the JSON body.
        /// </summary>
        public Task<TResponse> SendAsync<TResponse>(object requestDto, CancellationToken token = default)
        {
            string httpMethod = requestDto is IGet ? "GET"
                : requestDto is IPut ? "PUT"
                : requestDto is IDelete ? "DELETE"
                : "POST";

            object body = httpMethod == "POST" || httpMethod == "PUT" ? requestDto : null;
            return SendAsync<TResponse>(httpMethod, ResolveTypedUrl(httpMethod, requestDto), body, token);
        }

        /// <summary>
        /// A request that is not null goes as the JSON body. A string reply is returned as its
        /// raw body; any other is read as JSON. An error status throws WebServiceException with
        /// the status and the body.
        /// </summary>
        public async Task<TResponse> SendAsync<TResponse>(string httpMethod, string absoluteUrl, object request, CancellationToken token = default)
        {
            using (var httpRequest = new HttpRequestMessage(new HttpMethod(httpMethod), absoluteUrl))
            {
                httpRequest.Headers.Accept.ParseAdd("application/json");
                if (request != null)
                {
                    string json = JsonSerializer.SerializeToString(request, request.GetType());
                    httpRequest.Content = new StringContent(json, Encoding.UTF8, "application/json");
                }

                RequestFilter?.Invoke(httpRequest);

                using (HttpResponseMessage response = await httpClient.SendAsync(httpRequest, token).ConfigureAwait(false))
                {
                    ResponseFilter?.Invoke(response);

                    string responseBody = response.Content == null
                        ? null
                        : await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                    if (!response.IsSuccessStatusCode)
                    {
                        throw new WebServiceException(response.ReasonPhrase)
                        {
                            StatusCode = (int)response.StatusCode,
                            ResponseBody = responseBody
                        };
                    }

                    if (typeof(TResponse) == typeof(string))
                    {
                        return (TResponse)(object)responseBody;
                    }

                    return string.IsNullOrEmpty(responseBody)
                        ? default
                        : JsonSerializer.DeserializeFromString<TResponse>(responseBody);
                }
            }
        }

        public void Dispose()
        {
            httpClient.Dispose();
        }

        /// <summary>
        /// Dates in the round-trip ISO 8601 form, other values in the invariant culture.
        /// </summary>
        private static string FormatQueryValue(object value)
        {
            switch (value)
            {
                case null:
                    return string.Empty;
                case DateTimeOffset dateTimeOffset:
                    return dateTimeOffset.ToString("o", CultureInfo.InvariantCulture);
                case DateTime dateTime:
                    return dateTime.ToString("o", CultureInfo.InvariantCulture);
                default:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }
    }
}
