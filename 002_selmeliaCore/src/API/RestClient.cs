/*
 * Sends JSON requests to one base address and maps the answers back into model types. Each verb
 * method builds a request from a path relative to BaseAddress and adds a bearer token when one is
 * given. It then sends the request through the logging SendAsync override and lets CheckResponse
 * turn any non-success status into a RestClientException before the body is read with the shared
 * serializer settings. Transport failures that surface as HttpRequestException are logged and
 * become a default result, while status errors and cancellations reach the caller. GetDataAsync
 * differs by sending through a fresh client of its own.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace selmelia.Core.API
{
    public class RestClient : HttpClient
    {

        /// <summary>
        /// Shared by every serialize and deserialize call here, so request and response JSON follow
        /// one convention.
        /// </summary>
        private readonly JsonSerializerSettings _serializerSettings;


        public RestClient(Uri url)
        {
            BaseAddress = url;
            DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            // Properties without an explicit JsonProperty name become snake_case, e.g. DeviceId
            // would be device_id, while OverrideSpecifiedNames = false keeps names given by
            // attributes. Null properties are left out of outgoing JSON, and dates are written in
            // ISO form and handled as UTC.
            _serializerSettings = new JsonSerializerSettings
            {
                ContractResolver = new DefaultContractResolver { NamingStrategy = new SnakeCaseNamingStrategy() { OverrideSpecifiedNames = false } },
                NullValueHandling = NullValueHandling.Ignore,
                DateFormatHandling = DateFormatHandling.IsoDateFormat,
                DateTimeZoneHandling = DateTimeZoneHandling.Utc
            };         
        }

        /// <summary>
        /// The body is serialized from model, which can be any object, and the response is
        /// deserialized into T, so request and response shapes may differ.
        /// </summary>
        public async Task<T> Post<T>(object model, string urlExtension, string apiToken, CancellationToken token = default(CancellationToken))
        {
            try
            {
                var jsonString = JsonConvert.SerializeObject(model, _serializerSettings);
                // The path is resolved against BaseAddress by standard Uri rules. If the base has
                // no trailing slash, its last segment is replaced, and a path starting with a
                // slash replaces the whole base path.
                var request = new HttpRequestMessage
                {
                    RequestUri = new Uri(BaseAddress, urlExtension),
                    Method = HttpMethod.Post
                };

                // With a null or empty token the request goes out without an Authorization header.
                if (!string.IsNullOrEmpty(apiToken))
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", apiToken);
                }

                request.Content = new StringContent(jsonString, Encoding.UTF8, "application/json");

                var response = await SendAsync(request, token).ConfigureAwait(false);

                // Runs before the body is read, so an error body is never deserialized into T. The
                // RestClientException it throws is not an HttpRequestException, so it passes the
                // catch below and reaches the caller.
                await CheckResponse(response).ConfigureAwait(false);

                return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync().ConfigureAwait(false), _serializerSettings);
            }
            catch (HttpRequestException e)
            {
                // Logging and then returning default(T) makes a transport failure look like an
                // empty result to the caller, e.g. null when T is a class.
                App.Log.Error(e, "Restclient Post failed " + e.StackTrace + " " + e.Message);
                return default(T);
            }
            
        }

		/// <summary>
		/// Unlike Get, this sends through a new RestClient built on the same BaseAddress and
		/// disposed when the call ends. It sets the bearer header on that client even when apiToken
		/// is empty.
		/// </summary>
		public async Task<T> GetDataAsync<T>(string urlExtension, string apiToken, CancellationToken token = default(CancellationToken))
		{
			try
			{
                using (var client = new RestClient(BaseAddress))
                {
                    var uri = new Uri(BaseAddress, urlExtension);
                    App.Log.Trace($"RestClient: Send GET {new Uri(BaseAddress, urlExtension)}");
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", apiToken);
                    HttpResponseMessage response = await client.GetAsync(uri, token);
                    await CheckResponse(response).ConfigureAwait(false);

                    // The body is read inside the using block, before the temporary client is
                    // disposed.
                    return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync().ConfigureAwait(false), _serializerSettings);
                }
			}
			catch (HttpRequestException e)
			{
                App.Log.Error(e, "Restclient Get failed " + e.StackTrace + " " + e.Message);
				return default(T);
			}

		}


        public async Task<T> Get<T>(string urlExtension, string apiToken, CancellationToken token = default(CancellationToken))
        {
            try
            {
                var request = new HttpRequestMessage
                {
                    RequestUri = new Uri(BaseAddress, urlExtension),
                    Method = HttpMethod.Get
                };

                if (!string.IsNullOrEmpty(apiToken))
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", apiToken);
                }

                var response = await SendAsync(request, token).ConfigureAwait(false);

                await CheckResponse(response).ConfigureAwait(false);

                return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync().ConfigureAwait(false), _serializerSettings);
            }
            catch (HttpRequestException e)
            {
                App.Log.Error(e, "Restclient Get failed " + e.StackTrace + " " + e.Message);
                return default(T);
            }
        }

		/// <summary>
		/// Returns the raw body stream rather than deserialized JSON. The caller owns the stream
		/// and must dispose it, and null means a transport failure.
		/// </summary>
		public async Task<Stream> Download(string urlExtension, string apiToken, CancellationToken token = default(CancellationToken))
		{
			try
			{
				var request = new HttpRequestMessage
				{
					RequestUri = new Uri(BaseAddress, urlExtension),
					Method = HttpMethod.Get
				};

				if (!string.IsNullOrEmpty(apiToken))
				{
					request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", apiToken);
				}

				var response = await SendAsync(request, token).ConfigureAwait(false);

				await CheckResponse(response).ConfigureAwait(false);

				return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
			}
			catch (HttpRequestException e)
			{
                App.Log.Error(e, "Restclient Download failed " + e.StackTrace + " " + e.Message);
				return null;
			}
		}

		/// <summary>
		/// The same type T is both sent and expected back, so the server must answer with the model
		/// in that shape.
		/// </summary>
		public async Task<T> Put<T>(T model, string urlExtension, string apiToken, CancellationToken token = default(CancellationToken))
        {
            try
            {
                var jsonString = JsonConvert.SerializeObject(model, _serializerSettings);
                var request = new HttpRequestMessage
                {
                    RequestUri = new Uri(BaseAddress, urlExtension),
                    Method = HttpMethod.Put
                };

                if (!string.IsNullOrEmpty(apiToken))
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", apiToken);
                }

                request.Content = new StringContent(jsonString, Encoding.UTF8, "application/json");

                var response = await SendAsync(request, token).ConfigureAwait(false);

                await CheckResponse(response).ConfigureAwait(false);

                return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync().ConfigureAwait(false), _serializerSettings);
            }
            catch (HttpRequestException e)
            {
                App.Log.Error(e, "Restclient Put failed " + e.StackTrace + " " + e.Message);
                return default(T);
            }          
        }

		/// <summary>
		/// Nothing is read from a successful response, but a failure status still throws
		/// RestClientException to the caller.
		/// </summary>
		public async Task Delete(string urlExtension, string apiToken, CancellationToken token = default(CancellationToken))
        {
            try
            {
                var request = new HttpRequestMessage
                {
					RequestUri = new Uri(BaseAddress, urlExtension),
					Method = HttpMethod.Delete
                };

                if (!string.IsNullOrEmpty(apiToken))
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", apiToken);
                }

                var response = await SendAsync(request, token).ConfigureAwait(false);

                await CheckResponse(response).ConfigureAwait(false);
            }
            catch (HttpRequestException e)
            {
                App.Log.Error(e, "Restclient Delete failed " + e.StackTrace + " " + e.Message);              
            }
        }
        /// <summary>
        /// The methods above call this directly, so each of their requests logs its method and URI
        /// before sending and its status code after.
        /// </summary>
        public override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            App.Log.Trace($"RestClient: Send to {request.Method} {request.RequestUri}");
            var response = await base.SendAsync(request, cancellationToken);
            App.Log.Trace($"RestClient: Received {response.StatusCode} from {request.Method} {request.RequestUri}");
            return response;
        }

        /// <summary>
        /// The error body is read before throwing, so it travels in the exception's Content.
        /// </summary>
        private async Task CheckResponse(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
            {
                var statusCode = response.StatusCode;
                string content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                throw new RestClientException(statusCode, content);
            }
        }
    }

    /// <summary>
    /// Carries the failed status code and the raw response body, so callers can react to specific
    /// HTTP errors.
    /// </summary>
    public class RestClientException : Exception
    {
        public RestClientException(System.Net.HttpStatusCode statusCode, string content)
        {
            StatusCode = statusCode;
            Content = content;
            // Message is overridden with a get-only property because the base constructor is
            // called without a message.
            Message = string.Format("Request failed with status code {0}", statusCode);
        }

        public System.Net.HttpStatusCode StatusCode { get; }

        public string Content { get; }

        public override string Message { get; }
    }
}
