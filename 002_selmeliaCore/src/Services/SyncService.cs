/*
 * Synchronises the local database with the backend in three steps run in a fixed order: devices
 * (boxes), then vehicles, then sensor caution limits. Each step compares local and server records
 * by id and timestamps, pushes the newer side, and writes local changes through a DbContextScope
 * saved at the end of that step. The stored LastSync time is read by the device step to decide
 * which side changed since the previous run. Only the limit step, the last one, writes it, so a
 * failure in an earlier step leaves it unchanged for the next run.
 */
using MvvmCross.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using System.Net.Http;
using System.Net;

using Microsoft.EntityFrameworkCore;
using selmelia.Contracts.Enums;
using selmelia.Data.Contracts;
using selmelia.Data.Entities;
using selmelia.Core.SelmeliaBox.Contracts;
using EntityFrameworkCore.DbContextScope;
using selmelia.Core;
using selmelia.Core.Helpers;
using selmelia.Core.API;
using selmelia.Core.Extensions;
using selmelia.Core.API.Models;
using selmelia.Core.Contracts;
using selmelia.Data;
using Box = selmelia.Core.API.Models.Box;

namespace selmelia.Core.Services
{
	public class SyncService : ISyncService
	{
		/// <summary>
		/// Server vehicles whose DeletedAt equals this value are treated as live; any other value
		/// means the server deleted them.
		/// </summary>
		private static readonly DateTime EmptyDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		readonly IVehicleDataRepository _vehicleDataRepository;
		readonly IDbContextScopeFactory _scopeFactory;
		readonly ISelmeliaApiService _selmeliaApiService;
		readonly ISensorRepository _sensorRepository;
		readonly IAccountService _accountService;
		readonly IOnboarding _onboarding;

		readonly IMvxLog _log;

		public SyncService(
			IMvxLogProvider logProvider,
			IVehicleDataRepository vehicleDataRepository, 
			IDbContextScopeFactory scopeFactory,
			ISelmeliaApiService selmeliaApiService,
			ISensorRepository sensorRepository,
			IAccountService accountService,
			IOnboarding onboarding)
		{
			// Logs under the ISyncService category, not this class.
			_log = logProvider.GetLogFor<ISyncService>();
			_vehicleDataRepository = vehicleDataRepository;
			_scopeFactory = scopeFactory;
			_selmeliaApiService = selmeliaApiService;
			_sensorRepository = sensorRepository;
			_accountService = accountService;
			_onboarding = onboarding;
		}

		#region ISyncService

		/// <summary>
		/// Does nothing when not authenticated. The three steps share one try, so an exception in
		/// one step skips the rest and LastSync is not advanced.
		/// </summary>
		public async Task SyncAsync()
		{
			if (_selmeliaApiService.IsAuthenticated)
			{
				int eventId = 0;

				try
				{
					await SyncDevices();
					await SyncVehiclesAsync();
					await SyncSensorCautionLimits();
				}
				catch (RestClientException e) when (e.StatusCode == HttpStatusCode.Unauthorized)
				{
					// Only a flag is set here, so that HandleUnauthenticated runs after the
					// try/catch has finished rather than inside the catch block. Every other error
					// is logged and swallowed.
					eventId = 1;
				}
				catch (Exception ex)
				{
					_log.Error(ex, $"Sync failed with error '{ex.Message}'");
				}

				switch (eventId)
				{
					case 1: await _accountService.HandleUnauthenticated(); break;
				}

			}
		}

		#endregion

		#region Private stuff
		/// <summary>
		/// Server devices and stored boxes are both mapped to API Box objects so they can be
		/// compared by SerialNumber. New server boxes are stored locally, new or newer local boxes
		/// are pushed, and missing MAC addresses are filled in on the server afterwards.
		/// </summary>
		async Task SyncDevices()
		{
			var devices = await _selmeliaApiService.GetDevices();
			var apiBoxes = new List<Box>();
			var localBoxes = new List<Box>();
			// Read before LastSync is updated at the end of SyncAsync, so it holds the time of the
			// previous successful run.
			var lastSyncDate = Helpers.Settings.LastSync;

			foreach (Device device in devices)
			{
				Box box;
				box = new Box
				{
					SerialNumber = device.Id,
					CreatedAt = device.CreatedAt,
					UpdatedAt = device.UpdatedAt,
					Name = device.Name,
					MacAddress = device.Mac.Replace(":", "")
				};

				apiBoxes.Add(box);
			}

			// Collected before any update so the second scope below knows which server devices
			// were listed with the all-f MAC.
			var apiDoesntKnowMacAddress = apiBoxes.Where(x => x.MacAddress == "ffffffffffff").ToList();

			using (IDbContextScope scope = _scopeFactory.Create())
			{
				var dbBoxes = await _vehicleDataRepository.GetAllBoxesAsync();

				foreach (var dbBox in dbBoxes)
				{
					var box = new Box
					{
						SerialNumber = dbBox.SerialNumber,
						CreatedAt = dbBox.CreatedAt,
						UpdatedAt = dbBox.UpdatedAt,
						Name = dbBox.Name,
						BluetoothDeviceId = dbBox.BluetoothDeviceId,
						MacAddress = dbBox.MacAddress
					};

					localBoxes.Add(box);
				}

				// Holds local boxes the API does not list; newBoxesLocal are sent to the server.
				var allNewBoxesLocal = localBoxes.Where(x => !apiBoxes.Select(y => y.SerialNumber).Contains(x.SerialNumber)).ToList();
				// Server boxes with a serial number that has no local match; each one is inserted
				// as a new entity further down.
				var newBoxesFromServer = apiBoxes.Where(x => !localBoxes.Select(y => y.SerialNumber).Contains(x.SerialNumber)).ToList();
				// where local contains API
				var userBoxes = localBoxes.Where(local => (apiBoxes.Any(api => api.SerialNumber == local.SerialNumber))).ToList();
				var newBoxesLocal = localBoxes.Where(x => allNewBoxesLocal.Select(y => y.SerialNumber).Contains(x.SerialNumber)).ToList();
				// where api.UpdateAt < localUpdateAt and localUpdatedAt > lastSync
				var localBoxesIsNewer = userBoxes.Where(user => apiBoxes.Any(api => api.UpdatedAt < user.UpdatedAt && user.UpdatedAt > lastSyncDate)).ToList();
				var serverBoxesIsNewer = apiBoxes.Where(api => userBoxes.Any(user => user.UpdatedAt < api.UpdatedAt && api.UpdatedAt > lastSyncDate)).ToList();

				foreach (var apiBox in serverBoxesIsNewer)
				{
					var localBox = dbBoxes.FirstOrDefault(x => x.SerialNumber == apiBox.SerialNumber);
					// The return value is discarded, so the server values reach the database only
					// through the entity passed in, which is saved by SaveChangesAsync below.
					apiBox.ToDataBox(localBox);
				}

				foreach (var boxFromServer in newBoxesFromServer)
				{
					var box = new Data.Entities.Box
					{
						SerialNumber = boxFromServer.SerialNumber,
						CreatedAt = boxFromServer.CreatedAt,
						UpdatedAt = boxFromServer.UpdatedAt,
						Name = boxFromServer.Name,
						MacAddress = boxFromServer.MacAddress,
						BluetoothDeviceId = boxFromServer.BluetoothDeviceId
					};
					await _vehicleDataRepository.AddBoxAsync(box);
				}

				if (newBoxesLocal.Count != 0)
				{
					foreach (var newBoxLocal in newBoxesLocal)
					{
						Data.Entities.Box dbBox = dbBoxes.FirstOrDefault(x => x.SerialNumber == newBoxLocal.SerialNumber);

						if (dbBox != null)
						{
							// Local-only boxes are sent from the stored entity rather than the
							// mapped Box, so fields such as BluetoothDeviceId come from the
							// database row.
							await _selmeliaApiService.UpdateDevices(new Device(dbBox));
						}
					}
				}

				if (localBoxesIsNewer.Count != 0)
				{
					foreach (var localBox in localBoxesIsNewer)
					{
						Data.Entities.Box dbBox = dbBoxes.FirstOrDefault(x => x.SerialNumber == localBox.SerialNumber);

						if (dbBox != null)
						{
							await _selmeliaApiService.UpdateDevices(new Device(dbBox));
						}
					}
				}

				// The inserts and the ToDataBox changes above are saved only here, after all
				// uploads, so an upload failure discards them.
				await scope.SaveChangesAsync();
			}

			// A read-only scope is enough because this block only reads boxes and then pushes MAC
			// addresses to the server.
			using (_scopeFactory.CreateReadOnly())
			{
				var localBox = (await _vehicleDataRepository.GetAllBoxesAsync()).Where(local => (apiBoxes.Any(api => api.SerialNumber == local.SerialNumber))).ToList();
				var dbBoxes = localBox.Where(x => x.MacAddress != "ffffffffffff").ToList();
				// Keeps boxes the server lists with the all-f MAC but that store some other value
				// locally, e.g. a real MAC read later.
				dbBoxes = dbBoxes.Where(x => apiDoesntKnowMacAddress.Select(y => y.SerialNumber).Contains(x.SerialNumber)).ToList();

				if (dbBoxes.Any())
				{
					// Devices are fetched again only when there is something to patch, so the
					// update starts from the server's current state.
					devices = await _selmeliaApiService.GetDevices();
				}

				foreach (var dbBox in dbBoxes)
				{
					Device newMacDevice = devices.FirstOrDefault(x => x.Id == dbBox.SerialNumber);

					if (newMacDevice != null)
					{
						// A box with a null MAC passes the filter above and is sent back as the
						// all-f value.
						newMacDevice.Mac = dbBox.MacAddress == null ? "ffffffffffff" : dbBox.MacAddress;
						await _selmeliaApiService.UpdateDevices(newMacDevice);
					}
				}
			}
		}

		//-------------------------------------------
		async Task SyncSensorCautionLimits()
		{
			// Limits are fetched once per distinct ApiSensorId. Then each editable sensor of a
			// non-demo vehicle takes the newer of its local caution range and the server limit.
			using (IDbContextScope scope = _scopeFactory.Create())
			{


				List<ApiSensor> apiSensors = new List<ApiSensor>();

				List<Vehicle> vehicles = (await _vehicleDataRepository.ListVehiclesWithRelationsAsync()).Where(x => !x.IsDemoEntry).ToList();

				List<Sensor> dataSensors = vehicles.SelectMany(v => v.Sensors)
				                                   .Where(s => s.SensorType.IsEditable())
				                                   .ToList();

				foreach (int? dataSensorApiId in dataSensors.Select(s => s.ApiSensorId).Distinct())
				{
					if (!dataSensorApiId.HasValue)
						continue;

					ApiSensor apiSensor;
					// A failed fetch is logged and skipped, so one bad sensor id does not abort
					// the whole limit sync.
					try
					{
						apiSensor = await _selmeliaApiService.GetSensorLimits(dataSensorApiId.Value);
					}
					catch (Exception e)
					{
						_log.Warn(e, $"Get sensor limits failed with {e.Message}");
						apiSensor = null;
					}

					if (apiSensor != null)
						apiSensors.Add(apiSensor);
				}

				foreach (int sensorId in dataSensors.Select(s => s.Id))
				{
					// The sensor is reloaded by id inside this scope so that the
					// CautionMin/CautionMax assignments below are saved by this scope.
					Sensor dataSensor = await _vehicleDataRepository.GetSensorAsync(sensorId);

					var apiSensorId = dataSensor.SensorType.ToApiId();

					if (!dataSensor.ApiSensorId.HasValue || !apiSensorId.HasValue)
					{
						continue;
					}

					_log.Info($"Syncing {dataSensor}");

					// apiSensors didn't contain the sensors we wanted
					ApiSensor matchingApiSensor = apiSensors.FirstOrDefault(s => s.Id == dataSensor.ApiSensorId);
					
					if (matchingApiSensor == null)
					{
						_log.Info($"Missing api sensor for {dataSensor}");
						continue;
					}

					// The limit is matched by the API id of the local sensor type, because one API
					// sensor can carry several limits.
					ApiSensorLimit matchingApiSensorLimit = matchingApiSensor.Limits?.FirstOrDefault(l => l.Id == dataSensor.SensorType.ToApiId());

					if (matchingApiSensorLimit == null)
					{	
						_log.Info($"Missing api sensor limit for {dataSensor}");
						continue;
					}
					
					switch (DateTime.Compare(dataSensor.UpdatedAt, matchingApiSensorLimit.UpdatedAt))
					{
						case -1:  //data < api
							// A user value takes precedence over the default. E.g. User null and
							// Default Min 10 gives CautionMin 10.
							dataSensor.CautionMin = matchingApiSensorLimit.User?.Min ?? matchingApiSensorLimit.Default.Min;
							dataSensor.CautionMax = matchingApiSensorLimit.User?.Max ?? matchingApiSensorLimit.Default.Max;
							continue;
						
						case 0:
						case 1: // data >= api
							// Equal timestamps also upload, so when both sides have the same
							// UpdatedAt the local value is written to the server.
							var updateSensorLimit = new SensorLimit
							{
								LimitId = apiSensorId.Value,
								Min = dataSensor.CautionMin,
								Max = dataSensor.CautionMax
							};

							await _selmeliaApiService.UpdateSensorLimits(dataSensor.ApiSensorId.Value, updateSensorLimit);
							continue;
					}
				}

				await scope.SaveChangesAsync();

				// Set only after the save succeeds; the next run's device sync compares timestamps
				// against this value.
				Helpers.Settings.LastSync = DateTime.UtcNow;
			}
		}

		/// <summary>
		/// Local vehicles are pushed first (creates, updates, deletes), then server deletions and
		/// server changes are applied locally, all saved by one SaveChangesAsync at the end.
		/// </summary>
		async Task SyncVehiclesAsync()
		{
			using (IDbContextScope scope = _scopeFactory.Create())
			{
				SelmeliaDbContext context = scope.DbContexts.Get<SelmeliaDbContext>();

				var lastSyncDate = Helpers.Settings.LastSync;

				var dbVehicles = await _vehicleDataRepository.ListVehiclesWithRelationsAsync();

				var apiVehicles = await _selmeliaApiService.GetVehicles();

				// ToDictionary throws if the server returns two vehicles with the same Id, which
				// ends the sync through SyncAsync's catch.
				var remoteApiVehiclesById = apiVehicles.Where(v => v.Id.HasValue)
				                                       .ToDictionary(v => v.Id.Value);

				var localVehicles = dbVehicles.Select(s => new ApiVehicle(s)).ToList();



				// A vehicle with no ApiId that was already deleted locally is never sent to the
				// server.
				List<Vehicle> newlyCreatedDbVehicles = dbVehicles.Where(v => v.ApiId == null  //new vehicles
				                                                             && v.DeletedAt == null)
				                                                 .ToList();

				// Only strictly newer local copies are uploaded; equal timestamps leave the server
				// version in place.
				List<ApiVehicle> apiVehiclesToBeUpdated = localVehicles.Where(v => v.Id.HasValue //previously synced vehicles
				                                                                       && remoteApiVehiclesById.ContainsKey(v.Id.Value) // event where remote has change
				                                                                       && v.UpdatedAt > remoteApiVehiclesById[v.Id.Value].UpdatedAt //local at > remote at
				                                                                       && !v.DeletedAt.HasValue)
				                                                       .ToList();

				List<ApiVehicle> apiVehiclesToBeDeleted = localVehicles.Where(v => v.Id.HasValue    // previously synced vehicles
				                                                                   && v.DeletedAt.HasValue)
				                                                       .ToList();



				foreach (Vehicle createVehicle in newlyCreatedDbVehicles)
				{
					int createdVehicleApiId = await _selmeliaApiService.CreateVehicle(new ApiVehicle(createVehicle));
					// The new ApiId is kept on the tracked entity, so a failure before
					// SaveChangesAsync loses it and the vehicle is created again on the next run.
					createVehicle.ApiId = createdVehicleApiId;
				}

				_log.Info($"Added {newlyCreatedDbVehicles.Count} @ backend");


				foreach (ApiVehicle updateVehicle in apiVehiclesToBeUpdated)
				{
					if (!updateVehicle.Id.HasValue)
						continue;

					if (!remoteApiVehiclesById.ContainsKey(updateVehicle.Id.Value))
						continue;
					
					await _selmeliaApiService.UpdateVehicle(updateVehicle);
					
				}

				_log.Info($"Updated {apiVehiclesToBeUpdated.Count} @ backend");

				foreach (ApiVehicle deleteVehicle in apiVehiclesToBeDeleted)
				{
					if (!deleteVehicle.Id.HasValue)
						continue;
					
					await _selmeliaApiService.DeleteVehicle((int)deleteVehicle.Id);
					
					Vehicle newlyDeleteVehicle = dbVehicles.FirstOrDefault(x => x.ApiId == deleteVehicle.Id);
					// The server delete comes first; the local row is removed only in the context
					// and disappears at SaveChangesAsync.
					context.Vehicles.Remove(deleteVehicle.ToDataVehicle(newlyDeleteVehicle));
				}

				_log.Info($"Deleted {apiVehiclesToBeDeleted.Count} @ backend");

				var serverDeletedVehicles = apiVehicles.Where(v => v.DeletedAt != EmptyDate).ToList();
				var missingApiVehicles = 0;
				foreach (var deletedApiVehicle in serverDeletedVehicles)
				{
					// Queried from the context rather than dbVehicles. A server-deleted vehicle
					// with no local row only raises missingApiVehicles.
					var localVehicle = await context.Vehicles.Where(v => v.ApiId == deletedApiVehicle.Id).FirstOrDefaultAsync();

					if (localVehicle != null)
					{
						context.Vehicles.Remove(localVehicle);
					}
					else
					{
						missingApiVehicles++;
					}
				}

				// E.g. 5 server-deleted vehicles with 2 unknown locally logs "Deleted 3 @ local".
				_log.Info($"Deleted {serverDeletedVehicles.Count - missingApiVehicles} @ local");

				var addedVehicles = new List<ApiVehicle>();
				var updatedVehicles = new List<ApiVehicle>();

				var dataBoxes = await _vehicleDataRepository.GetAllBoxesAsync();

				// apiVehicles was fetched before the creates above, so vehicles created in this
				// run are not in it and are not added twice.
				foreach (ApiVehicle apiVehicle in apiVehicles.Where(v => v.DeletedAt == EmptyDate))
				{
					Vehicle dataVehicle = dbVehicles.FirstOrDefault(v => (v.ApiId == apiVehicle.Id));

					if (dataVehicle != null)
					{
						if (dataVehicle.UpdatedAt < apiVehicle.UpdatedAt)
						{
							dataVehicle = apiVehicle.ToDataVehicle(dataVehicle);
							dataVehicle.Sensors = await DataSensorsFromApi(apiVehicle.Sensors, dataVehicle);

							updatedVehicles.Add(apiVehicle);
						}
					}
					else
					{
						dataVehicle = apiVehicle.ToDataVehicle(null);
						dataVehicle.Sensors = await DataSensorsFromApi(apiVehicle.Sensors, dataVehicle);
						// LastBox is linked only for vehicles new to this device; existing
						// vehicles keep their current box.
						dataVehicle.LastBox = dataBoxes.FirstOrDefault(x => x.SerialNumber == apiVehicle.DeviceId);
						await _vehicleDataRepository.AddVehicleAsync(dataVehicle);
						addedVehicles.Add(apiVehicle);
					}
				}

				_log.Info($"Added {addedVehicles.Count} and updated {updatedVehicles.Count} @ local");

				await scope.SaveChangesAsync();
			}
		}

		/// <summary>
		/// Builds the sensor list for a vehicle from its API sensors, reusing existing entities
		/// with the same SensorId and type and creating the rest through the sensor repository.
		/// </summary>
		async Task<List<Sensor>> DataSensorsFromApi(List<ApiVehicleSensor> sensors, Vehicle vehicle)
		{
			using (IDbContextScope scope = _scopeFactory.Create())
			{
				SelmeliaDbContext context = scope.DbContexts.Get<SelmeliaDbContext>();

				var existingDataSensors = vehicle?.Sensors ?? new List<Sensor>();
				var dataSensors = new List<Sensor>();

				// always add voltage
				if (!sensors.Any(s => s.Type == ApiSensorType.Voltage))
				{
					// This adds to the caller's list, so the ApiVehicle's own Sensors list also
					// gains the voltage entry.
					sensors.Add(new ApiVehicleSensor { Id = null, Type = ApiSensorType.Voltage, Counter = 1 });
				}

				foreach (ApiVehicleSensor sensor in sensors)
				{
					// One API sensor can expand to several local sensor types depending on its
					// Type and Counter, and each gets its own entity.
					foreach (SensorTypeOption sensorType in SensorTypeToApi.ToSensorTypes(sensor.Type, sensor.Counter))
					{
						Sensor existingSensor = existingDataSensors.FirstOrDefault(s => s.SensorId == sensor.Id && s.SensorType == sensorType);

						if (existingSensor == null)
						{
							dataSensors.Add(await _sensorRepository.CreateDataSensor(vehicle, sensor.Id, sensorType));
						}
						else
						{
							dataSensors.Add(existingSensor);
						}
					}
				}

				return dataSensors;
			}
		}
		#endregion
	}
}
