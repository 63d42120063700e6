/*
 * Wraps two REST clients: one for the authentication API, used only by Login and Logout, and one
 * for the main API, used by every other call. Login posts the credentials and passes the returned
 * token to Authenticate. Authenticate stores the token and gives the JavaScript service a script
 * that writes it into localStorage. Logout posts the token and then clears both. Most calls run
 * CheckAuthentication first and throw until a token is set, so Login or Authenticate must come
 * before them; the app-version, firmware and active-alarm calls skip that check.
 */
using selmelia.Core.API.Models;
using selmelia.Core.Contracts;
using selmelia.Core.Services;
using MvvmCross.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace selmelia.Core.API
{
    public class SelmeliaApiService : ISelmeliaApiService
    {
        private readonly IJavaScriptService _javaScriptService;

        private readonly RestClient _authRestClient;
        private readonly RestClient _restClient;
        /// <summary>
        /// Null whenever the service is unauthenticated; only Authenticate writes it, and
        /// authenticated requests send it as their token.
        /// </summary>
        private string _apiToken;

        public SelmeliaApiService(IMvxLogProvider logProvider, IConfiguration configuration,
            IJavaScriptService javaScriptService)
        {
            _javaScriptService = javaScriptService;
            _authRestClient = new RestClient(configuration.AuthApiUrl);

            _restClient = new RestClient(configuration.ApiUrl);

            logProvider.GetLogFor<SelmeliaApiService>().Trace("API Url is " + configuration.ApiUrl);
        }

        public async Task<IList<Device>> GetDevices(CancellationToken token = default)
        {
            CheckAuthentication();

            var jsonResult = await _restClient.GetDataAsync<ApiDevices>("device", _apiToken, token);

            // A null response yields an empty list, so callers never receive null here.
            return jsonResult?.Devices ?? new List<Device>();
        }

        public async Task<Device> UpdateDevices(Device device, CancellationToken token = default)
        {
            CheckAuthentication();

            var res = await _restClient.Put(device, "device", _apiToken, token);
            return res;
        }

        public async Task<IList<AppVersion>> GetAppVersions(CancellationToken token = default)
        {

            // Callable before login, since there is no check and the token is null; the result is
            // passed through with no empty-list fallback.
            var appVersions = await _restClient.Get<IList<AppVersion>>("update/app/check", null, token);
            return appVersions;
        }

        public async Task<IList<ApiVehicle>> GetVehicles(CancellationToken token = default)
        {
            CheckAuthentication();

            var jsonResult = await _restClient.GetDataAsync<ApiVehicles>("vehicles", _apiToken, token);

            return jsonResult?.Vehicles ?? new List<ApiVehicle>();
        }

        public async Task<int> CreateVehicle(ApiVehicle vehicle, CancellationToken token = default)
        {
            CheckAuthentication();

            var createVehicleResponse =
                await _restClient.Post<CreateVehicleResponse>(vehicle, "vehicle", _apiToken, token);

            // The new vehicle's id is read from the Id of the response.
            return createVehicleResponse.Id;
        }

        public async Task UpdateVehicle(ApiVehicle vehicle, CancellationToken token = default)
        {
            CheckAuthentication();

            await _restClient.Put(vehicle, "vehicle", _apiToken, token);
        }

        public async Task DeleteVehicle(int vehicleId, CancellationToken token = default)
        {
            CheckAuthentication();

            // The id goes into the path, e.g. vehicle 17 becomes "vehicle/17".
            await _restClient.Delete($"vehicle/{vehicleId}", _apiToken, token);
        }

        public async Task<SensorLimit> UpdateSensorLimits(int sensorId, SensorLimit limit,
            CancellationToken token = default)
        {
            CheckAuthentication();

            var res = await _restClient.Put(limit, $"sensor/{sensorId}", _apiToken, token);
            return res;
        }

        public async Task<ApiSensor> GetSensorLimits(int sensorId, CancellationToken token = default)
        {
            CheckAuthentication();

            var jsonResult = await _restClient.GetDataAsync<ApiSensor>($"sensor/{sensorId}", _apiToken, token);
            return jsonResult;
        }

        public async Task<FirmwareVersion> GetFirmwareVersion(CancellationToken token = default)
        {
            var firmwareVersion = await _restClient.Get<FirmwareVersion>("/update/firmware/check", null, token);
            return firmwareVersion;
        }

        public async Task<Stream> DownloadFirmware(CancellationToken token = default)
        {
            // Needs no authentication; the stream comes straight from the client's download.
            return await _restClient.Download("update/firmware/download", null, token);
        }

        public async Task RegisterFirebaseToken(string firebaseToken, CancellationToken token = default)
        {
            CheckAuthentication();

            var firebaseTokenRequest = new FirebaseToken {Token = firebaseToken};

            try
            {
                await _restClient.Post<EmptyResponse>(firebaseTokenRequest, "gta/register", _apiToken, token);
            }
            catch (RestClientException ex)
            {
                //409 is "already registered"

                if (ex.StatusCode == HttpStatusCode.Conflict)
                {
                    return;
                }

                // Every status other than 409 Conflict is rethrown, as are exceptions that are not
                // RestClientException.
                throw;
            }
        }

        public async Task UnregisterFirebaseToken(string firebaseToken, CancellationToken token = default)
        {
            CheckAuthentication();

            var firebaseTokenRequest = new FirebaseToken {Token = firebaseToken};

            // Unlike registration, a 409 here is not caught and reaches the caller.
            await _restClient.Post<EmptyResponse>(firebaseTokenRequest, "gta/unregister", _apiToken, token);
        }

        public async Task ConfirmAlarms(List<ApiAlarm> alarms, CancellationToken token = default)
        {
            CheckAuthentication();

            // The body carries only the alarm ids, e.g. alarms with ids 3 and 5 give ByIds [3, 5];
            // a null list throws from Select before any request is sent.
            var confirmRequest = new {ByIds = alarms.Select(a => a.Id).ToList()};

            try
            {
                await _restClient.Post<EmptyResponse>(confirmRequest, "gta/ack", _apiToken, token);
            }
            catch (RestClientException ex)
            {
                // As in RegisterFirebaseToken, a 409 Conflict counts as success.
                if (ex.StatusCode == HttpStatusCode.Conflict)
                {
                    return;
                }

                throw;
            }
        }

        public async Task<List<ApiAlarm>> GetActiveAlarms(CancellationToken token = default)
        {
            // Runs without CheckAuthentication, so when logged out the request goes out with a
            // null token.
            var jsonResult = await _restClient.Get<ApiAlarms>("gta/check", _apiToken, token);
            return jsonResult?.Alarms ?? new List<ApiAlarm>();
        }

        public async Task<Login> Login(string email, string password, CancellationToken token = default)
        {
            var request = new LoginRequest {Email = email, Password = password};

            var jsonResult = await _authRestClient.Post<Login>(request, "login", null, token);

            // A null or empty token leaves the service unauthenticated without raising an error.
            Authenticate(jsonResult.Token);

            return jsonResult;
        }

        public async Task Logout(CancellationToken token = default)
        {
            CheckAuthentication();

            // The token travels in the body; the header token is null because the auth client is
            // used.
            var request = new LogoutRequest {Token = _apiToken};

            await _authRestClient.Post<EmptyResponse>(request, "logout", null, token);

            // Local state is cleared only after the logout request succeeds; if the request
            // throws, the token stays set.
            Authenticate(null);
        }

        public void Authenticate(string apiToken)
        {
            // Null and empty are treated alike, and both also reset the injected script to empty.
            if (string.IsNullOrEmpty(apiToken))
            {
                _apiToken = null;
                _javaScriptService.InitialJavaScript = string.Empty;
            }
            else
            {
                _apiToken = apiToken;
                // JsonConvert.ToString turns the token into a double-quoted, escaped string
                // literal, e.g. token abc gives javascript: localStorage.setItem('token', "abc").
                _javaScriptService.InitialJavaScript =
                    "javascript: localStorage.setItem('token', " + JsonConvert.ToString(_apiToken) + ")";
            }
        }

        public bool IsAuthenticated => !string.IsNullOrEmpty(_apiToken);
        public string AuthenticationToken => _apiToken;

        private void CheckAuthentication()
        {
            if (IsAuthenticated)
                return;

            // Every method that calls this throws here before any request is sent.
            throw new ArgumentException("AuthenticationToken not set!");
        }
    }
}
