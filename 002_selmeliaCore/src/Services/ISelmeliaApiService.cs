/*
 * Declares the remote API client for app versions, push token registration, alarms, devices,
 * vehicles, firmware, login and sensor limits. Each call except Authenticate is asynchronous and
 * takes an optional cancellation token. Authenticate takes an API token, and IsAuthenticated and
 * AuthenticationToken expose the authentication state.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using selmelia.Core.API.Models;

namespace selmelia.Core.Services
{
    public interface ISelmeliaApiService
    {
        Task<IList<AppVersion>> GetAppVersions(CancellationToken token = default);

        Task RegisterFirebaseToken(string firebaseToken, CancellationToken token = default);
        Task UnregisterFirebaseToken(string firebaseToken, CancellationToken token = default);

        Task ConfirmAlarms(List<ApiAlarm> alarms, CancellationToken token = default);
        Task<List<ApiAlarm>> GetActiveAlarms(CancellationToken token = default);

        Task<IList<Device>> GetDevices(CancellationToken token = default);
        /// <summary>
        /// Takes and returns a single Device, despite the plural name.
        /// </summary>
        Task<Device> UpdateDevices(Device devices, CancellationToken token = default);

        Task<IList<ApiVehicle>> GetVehicles(CancellationToken token = default);
        /// <summary>
        /// Returns the new vehicle's id as an int.
        /// </summary>
        Task<int> CreateVehicle(ApiVehicle vehicle, CancellationToken token = default);
        Task UpdateVehicle(ApiVehicle vehicle, CancellationToken token = default);
        Task DeleteVehicle(int vehicleId, CancellationToken token = default);

        Task<FirmwareVersion> GetFirmwareVersion(CancellationToken token = default);
        /// <summary>
        /// Returns the firmware as a stream rather than a byte array.
        /// </summary>
        Task<Stream> DownloadFirmware(CancellationToken token = default);

        Task<Login> Login(string email, string password, CancellationToken token = default);
        Task Logout(CancellationToken token = default);

        /// <summary>
        /// Sends a SensorLimit for a sensor id and returns a SensorLimit, while GetSensorLimits
        /// returns an ApiSensor instead.
        /// </summary>
        Task<SensorLimit> UpdateSensorLimits(int sensorId, SensorLimit limit, CancellationToken token = default);
        Task<ApiSensor> GetSensorLimits(int sensorId, CancellationToken token = default);

        void Authenticate(string apiToken);

        bool IsAuthenticated { get; }

        string AuthenticationToken { get; }
    }
}
