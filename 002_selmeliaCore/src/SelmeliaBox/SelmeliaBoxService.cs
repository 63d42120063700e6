/*
 * Manages which data-logger box the app works with: a real Bluetooth box bound to a stored
 * vehicle, or a fake demo box fed by a demo vehicle. Startup, vehicle selection and manual search
 * all end in one of three paths: demo mode, a background auto-connect loop to the vehicle's last
 * box, or an interactive scan-and-pick. Connecting runs through SetupBox and UpdateSensors, which
 * persist the box record, merge stored and reported sensors, and replace CurrentBox. Each
 * CurrentBox replacement is broadcast over the messenger. Events from the Bluetooth service for
 * lost connections and changed sensor sets feed back into auto-connect and sensor rebuilding.
 */
using EntityFrameworkCore.DbContextScope;
using selmelia.Core.Model;
using selmelia.Core.Alerts;
using selmelia.Core.Alerts.Contracts;
using selmelia.Core.Bluetooth;
using selmelia.Core.Bluetooth.Contracts;
using selmelia.Core.Bluetooth.Definitions.Sensors;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Core.Bluetooth.Exceptions;
using selmelia.Core.Contracts;
using selmelia.Core.Extensions;
using selmelia.Core.Helpers;
using selmelia.Core.SelmeliaBox.Contracts;
using selmelia.Core.SelmeliaBox.Fake;
using selmelia.Core.Messages;
using selmelia.Core.Services;
using selmelia.Core.ViewModels;
using selmelia.Core.ViewModels.Settings;
using selmelia.Data.Contracts;
using selmelia.Data.Entities;
using selmelia.Contracts.Models;
using selmelia.Contracts.Enums;
using MvvmCross;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using ISelmeliaBoxService = selmelia.Core.SelmeliaBox.Contracts.ISelmeliaBoxService;

namespace selmelia.Core.SelmeliaBox
{
  /// <summary>
  /// Holds the current and demo box as shared state. Any path that changes the connection goes
  /// through CurrentBox's setter, so listeners get messages. Any path that needs a fresh connection
  /// cancels or replaces the auto-connect token source first.
  /// </summary>
  public class SelmeliaBoxService : ISelmeliaBoxService
  {
    private readonly IMvxLog _log;
    private readonly IDbContextScopeFactory _scopeFactory;
    private readonly IVehicleDataRepository _vehicleDataRepository;
    private readonly IBluetoothBoxService _bluetoothBoxService;
    private readonly ISensorRepository _sensorRepository;
    private readonly IAlertService _alertService;
    private readonly IMvxMessenger _messenger;
    private readonly IMvxNavigationService _navigationService;
    private readonly ISelmeliaApiService _apiService;
    private readonly IVehicleService _vehicleService;
    private readonly IDeviceService _deviceService;
    /// <summary>
    /// Built by LoadDemoBox from the demo vehicle. It stays null when no demo vehicle is stored,
    /// and then CurrentBoxOrDemoBox can be null as well.
    /// </summary>
    private FakeSelmeliaBox _demoBox;
    /// <summary>
    /// Null in demo mode. Otherwise either an offline box rebuilt from the database by TryLoadBox
    /// or a connected box built by UpdateSensors.
    /// </summary>
    private ISelmeliaBox _currentBox;
    /// <summary>
    /// Owned by StartAutoConnect. StartDemoMode and SearchAndConnectToBox cancel it so a running
    /// loop stops before they take over the connection.
    /// </summary>
    private CancellationTokenSource _autoConnectCancellationTokenSource;
    /// <summary>
    /// Starts as Cancelled, meaning no auto-connect attempt is running.
    /// </summary>
    private SelmeliaBoxAutoConnectState _autoConnectState = SelmeliaBoxAutoConnectState.Cancelled;
    /// <summary>
    /// Set under _startAutoConnectMutex, so a second StartAutoConnect call made during the
    /// one-second wait for the old loop returns without starting another loop.
    /// </summary>
    private bool _autoConnectIsStarting;
    private readonly object _startAutoConnectMutex = new object();

    public SelmeliaBoxService(
      IMvxLogProvider logProvider,
      IDbContextScopeFactory scopeFactory,
      IVehicleDataRepository vehicleDataRepository,
      IBluetoothBoxService bluetoothBoxService,
      ISensorRepository sensorRepository,
      IAlertService alertService,
      IMvxMessenger messenger,
      IMvxNavigationService navigationService,
      ISensorValueService sensorValueService,
      ISelmeliaApiService apiService,
      IVehicleService vehicleService,
      IDeviceService deviceService)
    {
      _log = logProvider.GetLogFor<SelmeliaBoxService>();
      _scopeFactory = scopeFactory;
      _vehicleDataRepository = vehicleDataRepository;
      _bluetoothBoxService = bluetoothBoxService;
      _sensorRepository = sensorRepository;
      _alertService = alertService;
      _messenger = messenger;
      _navigationService = navigationService;
      _apiService = apiService;
      _vehicleService = vehicleService;
      _deviceService = deviceService;

      // The constructor starts sensor value logging and subscribes weakly to three Bluetooth
      // service events. The service holds no strong reference back to this instance.
      sensorValueService.StartLogValuesAsync();
      _bluetoothBoxService.WeakSubscribe(nameof(_bluetoothBoxService.ConnectionLost), OnBluetoothBoxServiceConnectionLost);
      _bluetoothBoxService.WeakSubscribe(nameof(_bluetoothBoxService.ConnectedBoxChanged), OnBluetoothBoxServiceConnectedBoxChanged);
      _bluetoothBoxService.WeakSubscribe(nameof(_bluetoothBoxService.ConnectedSensorsChanged), OnBluetoothBoxServiceConnectedSensorsChanged);
    }

    /// <summary>
    /// Falls back to the demo box whenever no real box is set. Callers therefore get the demo
    /// sensors in demo mode.
    /// </summary>
    public Contracts.ISelmeliaBox CurrentBoxOrDemoBox => CurrentBox ?? _demoBox;

    public Contracts.ISelmeliaBox CurrentBox
    {
      get => _currentBox;
      // Assigning the same instance does nothing. Any other value, including null, stops demo
      // sensor updates unless the value is the demo box itself. A newly connected box clears the
      // stored engine-rotation tracker values. All three change messages are then published, with
      // a null sensor type meaning the whole configuration changed.
      private set
      {
        if (Equals(_currentBox, value))
          return;

        if (!Equals(value, _demoBox))
          _demoBox?.StopSensorUpdates();

        _currentBox = value;
        if (_currentBox is not null && _currentBox.IsConnected)
          _vehicleDataRepository.RemoveAllSensorValues(SensorTypeOption.EngineRotationsSensorTracker);

        _messenger.PublishIfSubscribed(new SelmeliaBoxChangedMessage(this));
        _messenger.PublishIfSubscribed(new SelmeliaBoxIsConnectedChangedMessage(this));
        _messenger.PublishIfSubscribed(new SelmeliaBoxSensorConfigChangedMessage(this, null));
      }
    }

    public SelmeliaBoxAutoConnectState AutoConnectState
    {
      get => _autoConnectState;
      // Publishes the change message only on a real transition, so repeated assignments of
      // Cancelled in the error paths send a single message.
      private set
      {
        if (Equals(_autoConnectState, value))
          return;

        _autoConnectState = value;
        _messenger.PublishIfSubscribed(new SelmeliaBoxAutoConnectStateChangedMessage(this, value));
      }
    }

    /// <summary>
    /// True when no real box is set and a demo box exists, or when CurrentBox itself is a
    /// FakeSelmeliaBox.
    /// </summary>
    public bool IsDemoMode => CurrentBoxOrDemoBox is FakeSelmeliaBox;

    /// <summary>
    /// Every initialization path first rebuilds the demo box, so demo mode stays available as a
    /// fallback.
    /// </summary>
    private async Task InitializeService()
    {
      await LoadDemoBox();
    }

    public async Task InitializeWithDemoVehicle()
    {
      await InitializeService();
      await StartDemoMode();
    }

    /// <summary>
    /// With a stored box for a non-demo current vehicle, reconnection runs in the background.
    /// Otherwise the app starts in demo mode.
    /// </summary>
    public async Task InitializeAutoStart()
    {
      await InitializeService();

      if (await TryLoadBox())
      {
        StartAutoConnect();
      }
      else
      {
        await StartDemoMode();
      }
    }

    /// <summary>
    /// Connects only: no vehicle lookup, no database write, no CurrentBox change. A box with
    /// unsupported firmware shows the forced update dialog. Any failure returns null, and the busy
    /// indicator is released on every path by the using block.
    /// </summary>
    public async Task<Bluetooth.BluetoothBox> InitializeBox(IBaseViewModel viewModel, Bluetooth.BluetoothBox bluetoothBox)
    {
      using (new BaseViewModel.Waiting(viewModel))
      {
        try
        {
          return await _bluetoothBoxService.Connect(bluetoothBox);
        }
        catch (NotSupportedBoxVersionException e)
        {
          await HandleNotSupportedVersionException(e);
          return null;
        }
        catch (Exception e)
        {
          _log.Error(e, $"Failed to connect to {bluetoothBox}");
          return null;
        }
      }
    }

    /// <summary>
    /// When Setup fails, InitializeWithDemoVehicle rebuilds the demo box a second time and switches
    /// to demo mode.
    /// </summary>
    public async Task InitializeWithBox(IBaseViewModel viewModel, Bluetooth.BluetoothBox bluetoothBox, int vehicleId)
    {
      if (bluetoothBox is null)
        throw new ArgumentNullException(nameof(bluetoothBox));

      await InitializeService();
      if (await Setup(viewModel, bluetoothBox, vehicleId))
        return;

      await InitializeWithDemoVehicle();
    }

    /// <summary>
    /// Resolves the chosen vehicle inside one database scope. The interactive search runs only
    /// after that scope has been saved and disposed. A demo vehicle goes to demo mode, a vehicle
    /// with a stored box starts auto-connect, and any other vehicle triggers a search. If the
    /// search fails, the app falls back to demo mode.
    /// </summary>
    public async Task SelectVehicle(IBaseViewModel viewModel, int vehicleId)
    {
      //Stop if already a box is connected
      await ResetConnection();

      _log.Trace($"User selected vehicle with id {vehicleId}");
      var search = false;
      using (var scope = _scopeFactory.Create())
      {
        var vehicle = await _vehicleDataRepository.GetVehicleAsync(vehicleId);
        if (vehicle is null)
          throw new ArgumentException($"Unknown vehicle id {vehicleId}");

        // Set before any branch, because TryLoadBox reads the current vehicle id from Settings.
        Settings.CurrentVehicleId = vehicleId;

        if (vehicle.IsDemoEntry)
        {
          await StartDemoMode();
        }
        else if (await TryLoadBox())
        {
          StartAutoConnect();
        }
        else
        {
          await ResetConnection();
          search = true;
        }

        await scope.SaveChangesAsync();
      }

      if (search && !await SearchAndConnectToBox(viewModel))
      {
        await StartDemoMode();
      }
    }

    /// <summary>
    /// Disconnects only if a connected box exists, stops demo updates and rebuilds the demo box.
    /// CurrentBox and the auto-connect loop are left as they are.
    /// </summary>
    public async Task ResetToFactorySettings()
    {
      if (CurrentBox?.IsConnected == true)
      {
        await DisconnectFromBox();
      }
      _demoBox?.StopSensorUpdates();
      await InitializeService();
    }

    /// <summary>
    /// Returns without touching the old demo box when no demo vehicle is stored. Otherwise each
    /// default sensor is fetched or created for the demo vehicle, and the new box replaces the old
    /// one only after its updates are stopped.
    /// </summary>
    private async Task LoadDemoBox()
    {
      using var scope = _scopeFactory.Create();
      var vehicle = await _vehicleDataRepository.GetDemoVehicleAsync();
      if (vehicle is null)
        return;

      var sensors = new List<ISensor>();
      foreach (var bluetoothSensor in FakeSelmeliaBox.DefaultSensors().Select(s => new BluetoothSensor(s.SensorType, s.SensorId)))
      {
        sensors.Add(await _sensorRepository.GetOrCreateSensor(bluetoothSensor, vehicle));
      }

      var box = new FakeSelmeliaBox(sensors);

      await scope.SaveChangesAsync();

      _demoBox?.StopSensorUpdates();
      _demoBox = box;
    }

    /// <summary>
    /// Cancels any auto-connect loop and drops the real box.
    /// </summary>
    private async Task StartDemoMode()
    {
      _autoConnectCancellationTokenSource?.Cancel();
      _autoConnectCancellationTokenSource = null;

      if (CurrentBox != null)
      {
        await ResetConnection();
      }

      // Assigning null through the setter stops demo updates. For that reason StartSensorUpdates
      // must come after this line, or the demo box would stay silent.
      CurrentBox = null;
      using (_scopeFactory.CreateReadOnly())
      {
        // Becomes null when no demo vehicle is stored.
        Settings.CurrentVehicleId = (await _vehicleDataRepository.GetDemoVehicleAsync())?.Id;
      }

      _demoBox?.StartSensorUpdates();
    }

    /// <summary>
    /// Returns false without touching CurrentBox when there is no current vehicle id, the vehicle
    /// is missing or is the demo entry, or it has no last box. Otherwise CurrentBox becomes an
    /// unconnected box built from stored data, with no Bluetooth box and with sensors sorted by
    /// SensorId. That box supplies the device id TryAutoConnect needs.
    /// </summary>
    private async Task<bool> TryLoadBox()
    {
      using var scope = _scopeFactory.Create();
      if (!Settings.CurrentVehicleId.HasValue)
        return false;

      var vehicle = await _vehicleDataRepository.GetVehicleAsync(Settings.CurrentVehicleId.Value);
      if (vehicle is null || vehicle.IsDemoEntry)
        return false;

      var box = vehicle.LastBox;
      if (box is null)
        return false;

      var sensors = await LoadSensorsFromDatabase(vehicle);
      sensors = sensors.OrderBy(s => s.SensorId).ToList();

      CurrentBox = new SelmeliaBox(box, sensors, null);

      await scope.SaveChangesAsync();

      return true;
    }

    /// <summary>
    /// Resolves each stored sensor one at a time in the vehicle's order. Because of
    /// ConfigureAwait(false), later iterations may continue on a thread-pool thread.
    /// </summary>
    private async Task<List<ISensor>> LoadSensorsFromDatabase(Vehicle vehicle)
    {
      var sensors = new List<ISensor>();

      foreach (var sensor in vehicle.Sensors)
      {
        sensors.Add(await _sensorRepository.GetSensor(sensor, vehicle).ConfigureAwait(false));
      }

      return sensors;
    }

    /// <summary>
    /// As async void, it runs detached from its callers, so every exception has to be handled by
    /// the catch at the end.
    /// </summary>
    private async void StartAutoConnect()
    {
      lock (_startAutoConnectMutex)
      {
        if (_autoConnectIsStarting)
          return;
        _log.Trace("!Mark!");
        _autoConnectIsStarting = true;
      }

      _log.Trace("!Start!");
      // The one-second delay gives the old loop time to notice its cancelled token before a new
      // source replaces it.
      if (_autoConnectCancellationTokenSource is not null)
      {
        _log.Trace("!Cancel old!");
        _autoConnectCancellationTokenSource.Cancel();
        await Task.Delay(TimeSpan.FromSeconds(1));
      }

      _autoConnectCancellationTokenSource = new CancellationTokenSource();
      _autoConnectIsStarting = false;
      var token = _autoConnectCancellationTokenSource.Token;
      try
      {
        // Each pass marks the state Connecting, then tries once. On success it offers a firmware
        // update and ends the loop. On failure it disconnects, marks Cancelled and retries after
        // five seconds.
        while (!token.IsCancellationRequested)
        {
          AutoConnectState = SelmeliaBoxAutoConnectState.Connecting;
          if (await TryAutoConnect(token))
          {
            await CheckFirmwareVersionAndAskForUpdate(token);
            return;
          }

          // TryAutoConnect swallows cancellation and returns false, so the token is checked again
          // here to leave the loop instead of retrying.
          token.ThrowIfCancellationRequested();
          await ResetConnection();

          AutoConnectState = SelmeliaBoxAutoConnectState.Cancelled;
          await Task.Delay(TimeSpan.FromSeconds(5), token);
        }
      }
      catch (Exception e)
      {
        // Cancellation during the five-second delay lands here as well, which ends the loop with
        // the state Cancelled.
        _log.Trace($"Loop AutoConnect canceled because of error {e}");
        AutoConnectState = SelmeliaBoxAutoConnectState.Cancelled;
      }
    }

    /// <summary>
    /// Returns true only when the box connects, belongs to the current vehicle, is set up and has
    /// become CurrentBox. A timeout or token cancellation returns false quietly. Validation errors
    /// are raised as ArgumentException and reach the general catch, which disconnects and shows a
    /// toast.
    /// </summary>
    private async Task<bool> TryAutoConnect(CancellationToken token = default(CancellationToken))
    {
      _log.Trace("AutoConnect started");
      var boxDeviceId = CurrentBox?.DataBox?.BluetoothDeviceId;
      _log.Trace($"AutoConnect to box with device id {boxDeviceId}");

      try
      {
        // Each attempt is limited to five seconds and also stops when the caller's token is
        // cancelled.
        var cts = new CancellationTokenSource(TimeSpan.FromSeconds(5));
        var connectCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cts.Token, token);
        Bluetooth.BluetoothBox newBox;
        try
        {
          if (boxDeviceId.HasValue)
          {
            // Uses the stored Bluetooth device id when known. Otherwise it falls back to the
            // stored box record. With neither available, nothing is attempted.
            newBox = await _bluetoothBoxService.ConnectToKnownDevice(boxDeviceId.Value, connectCancellationTokenSource.Token);
          }
          else if (CurrentBox?.DataBox is not null)
          {
            newBox = await _bluetoothBoxService.ConnectToKnownDeviceWithoutUuid(CurrentBox?.DataBox, connectCancellationTokenSource.Token);
          }
          else
          {
            newBox = null;
          }
        }
        catch (NotSupportedBoxVersionException e)
        {
          // Only logged, because this runs in the background and must not open a forced-update
          // dialog on every retry.
          await HandleNotSupportedVersionException(e, true);
          newBox = null;
        }

        if (newBox is null)
        {
          _log.Trace("AutoConnect canceled because of no bluetooth box found or connection failed");
          AutoConnectState = SelmeliaBoxAutoConnectState.Cancelled;
          return false;
        }

        var sensorIds = string.Join(", ", newBox.Sensors?.Select(s => s.SensorId?.ToString() ?? "no Id") ?? Array.Empty<string>());

        _log.Trace("AutoConnect to box with sensors: " + sensorIds);

        AutoConnectState = SelmeliaBoxAutoConnectState.Validating;

        Vehicle vehicle;
        using (var scope = _scopeFactory.Create())
        {
          // Without user input, VehicleForBox accepts only the current vehicle. A box linked to
          // another vehicle is therefore rejected.
          var vehicleId = await VehicleForBox(newBox, false);
          if (!vehicleId.HasValue)
          {
            _log.Trace($"Cancel search and connect! No vehicle");
            throw new ArgumentException("No vehicle");
          }

          token.ThrowIfCancellationRequested();
          vehicle = await _vehicleDataRepository.GetVehicleAsync(vehicleId.Value);
          // On success SetupBox has already replaced CurrentBox through UpdateSensors, which is
          // why CurrentBox is checked further down.
          var setup = await SetupBox(newBox, vehicle, token);

          if (setup is null)
          {
            _log.Trace("AutoConnect canceled because of setup box failed");
            throw new ArgumentException("Setup box failed");
          }

          await scope.SaveChangesAsync(token);
          await InformUserAboutChangedSensorSet(setup.AddedSensors, setup.RemovedSensors);
        }

        if (CurrentBox is not null)
        {
          token.ThrowIfCancellationRequested();
          _log.Trace("AutoConnect was success");
          AutoConnectState = SelmeliaBoxAutoConnectState.Cancelled;

          // Drops the first four characters of the advertised name, so a name shorter than four
          // characters throws and ends in the general catch.
          var boxName = CurrentBox.BluetoothBox.Name.Substring(4, CurrentBox.BluetoothBox.Name.Length - 4);
          // The box-only message is used only when both Make and Model are null, empty or "n/a".
          // With only one of them set, the toast joins them with a space. For example, Make "A"
          // and Model null give "A ".
          if ((vehicle?.Model == string.Empty || vehicle?.Model == "n/a" || vehicle?.Model == null) && (vehicle?.Make == string.Empty || vehicle?.Make == "n/a" || vehicle?.Make == null))
          {
            _alertService.ShowToast(string.Format(Resources.Strings.MessageIdOfConnectedToBoxWoCar, boxName));
            return true;
          }

          var vehicleModel = vehicle?.Make + " " + vehicle?.Model;
          _alertService.ShowToast(string.Format(Resources.Strings.MessageIdOfConnectedToBox, vehicleModel, boxName));
          return true;
        }

        _log.Trace("AutoConnect canceled because of current box is empty");
        throw new ArgumentException("Box is empty");
      }
      catch (OperationCanceledException)
      {
        _log.Trace("AutoConnect canceled by token");
        AutoConnectState = SelmeliaBoxAutoConnectState.Cancelled;
        return false;
      }
      catch (Exception e)
      {
        _log.Trace("AutoConnect canceled because of error " + e.Message);
        AutoConnectState = SelmeliaBoxAutoConnectState.Cancelled;
        await ResetConnection();
        _alertService.ShowToast(Resources.Strings.AutoConnectValidationFailedNotification);
        return false;
      }
    }

    /// <summary>
    /// Interactive counterpart of auto-connect. A disabled Bluetooth adapter shows an info alert,
    /// and a missing location permission returns false silently. Otherwise it stops auto-connect,
    /// disconnects, lets the user pick a box, connects and runs Setup. Every false result sends the
    /// caller back to the demo vehicle.
    /// </summary>
    public async Task<bool> SearchAndConnectToBox(IBaseViewModel viewModel)
    {
      if (!_bluetoothBoxService.IsOn)
      {
        await _alertService.Show(Alert.CreateInfoAlert(Resources.Strings.SelmeliaBoxBleNotActive, Resources.Strings.SelmeliaBoxNotActiveMessage));
        return false;
      }

      var isLocationPermissionGranted = Mvx.IoCProvider.Resolve<IDeviceService>().IsMainLocationPermissionEnabled();

      if (!isLocationPermissionGranted)
        return false; // Skip search and go back to Demo Vehicle

      using (new BaseViewModel.Waiting(viewModel))
      {
        // The running loop is cancelled and given one second so it does not compete for the
        // connection during the scan.
        if (_autoConnectCancellationTokenSource is not null)
        {
          _autoConnectCancellationTokenSource.Cancel();
          await Task.Delay(TimeSpan.FromSeconds(1));
        }

        await ResetConnection();
        var selectedBox = await Search();
        if (selectedBox is null)
        {
          _log.Trace("No selmelia box found!");
          return false; //Skip connect and go back to Demo Vehicle
        }

        try
        {
          selectedBox = await _bluetoothBoxService.Connect(selectedBox);
        }
        catch (NotSupportedBoxVersionException e)
        {
          await HandleNotSupportedVersionException(e);
          selectedBox = null;
        }

        if (selectedBox == null)
        {
          _log.Warn("Connect to box failed!");
          return false; // Skip connect and go back to Demo Vehicle
        }

        // The bottom navigation is visible only while the user chooses a vehicle. It is hidden
        // again on both the failure and the success path.
        _deviceService.ShowBottomNavigation(true); // Set BottomNav Visible here and after Selecting Vehicle or Error

        var vehicleId = await VehicleForBox(selectedBox, true);

        if (!vehicleId.HasValue)
        {
          _deviceService.ShowBottomNavigation(false);
          _log.Trace($"Cancel search and connect! No vehicle");
          return false; // Skip connect and go back to Demo Vehicle
        }

        var successfullyConnected = await Setup(viewModel, selectedBox, vehicleId.Value);
        _deviceService.ShowBottomNavigation(false);
        return successfullyConnected;
      }
    }


    public async Task DisconnectFromBox()
    {
      await _bluetoothBoxService.Disconnect();
    }

    private async Task ResetConnection()
    {
      await _bluetoothBoxService.Disconnect();
    }

    /// <summary>
    /// Asks the vehicle service for a vehicle matching the box's serial number and its distinct
    /// non-null sensor ids. With user input disabled, a result other than the current vehicle id is
    /// discarded. Any exception is logged and becomes null.
    /// </summary>
    private async Task<int?> VehicleForBox(Bluetooth.BluetoothBox bluetoothBox, bool allowUserInput)
    {
      try
      {
        var serialNumber = await _bluetoothBoxService.GetSerialNumber(bluetoothBox);
        var sensorIds = bluetoothBox.Sensors.Where(s => s.SensorId.HasValue).Select(s => s.SensorId.Value).Distinct().ToList();
        var selectedVehicleId = await _vehicleService.SelectVehicle(serialNumber, sensorIds, allowUserInput);
        if (!allowUserInput && selectedVehicleId.HasValue && Settings.CurrentVehicleId != selectedVehicleId)
          selectedVehicleId = null;

        return selectedVehicleId;
      }
      catch (Exception e)
      {
        _log.Error($"Vehicle for box failed with exception {e}");
        return null;
      }
    }

    /// <summary>
    /// When the stored vehicle is gone, the user is asked to choose again. If that also yields
    /// nothing, SetupBox gets null, returns null, and the connection is reset. Exceptions
    /// disconnect and show an error alert. A new box opens the initial sensor settings, and a known
    /// box reports sensor changes. The firmware prompt is skipped during onboarding.
    /// </summary>
    private async Task<bool> Setup(IBaseViewModel viewModel, Bluetooth.BluetoothBox bluetoothBox, int vehicleId)
    {
      SetupBoxResult setup;
      try
      {
        using var scope = _scopeFactory.Create();
        using (new BaseViewModel.Waiting(viewModel))
        {
          var vehicle = await _vehicleDataRepository.GetVehicleAsync(vehicleId);
          if (vehicle == null)
          {
            var vehicleIdResult = await VehicleForBox(bluetoothBox, true);
            if (vehicleIdResult.HasValue)
            {
              vehicle = await _vehicleDataRepository.GetVehicleAsync(vehicleIdResult.Value);
            }
          }

          setup = await SetupBox(bluetoothBox, vehicle);
          // Falls back to the requested id when no vehicle was found, even though setup then
          // fails.
          Settings.CurrentVehicleId = vehicle?.Id ?? vehicleId;
          await scope.SaveChangesAsync();
        }
      }
      catch (Exception e)
      {
        _log.Error(e, $"Connect to {bluetoothBox.Device.Id} failed with error {e.Message}");
        await ResetConnection();
        await _alertService.Show(Alert.CreateErrorAlert(Resources.Strings.Error, Resources.Strings.CouldntConnectToBox));
        return false;
      }

      if (setup != null)
      {
        if (setup.IsNewBox)
        {
          await ShowInitialSensorSetting(setup.AddedSensors);
        }
        else
        {
          await InformUserAboutChangedSensorSet(setup.AddedSensors, setup.RemovedSensors);
        }
      }
      else
      {
        await ResetConnection();
        return false;
      }

      if (!Mvx.IoCProvider.Resolve<Core.Contracts.IOnboarding>().IsOnboarding)
        await CheckFirmwareVersionAndAskForUpdate();

      return true;
    }

    /// <summary>
    /// Carries what SetupBox learned to its callers: whether the box counts as new and which sensor
    /// types were added or removed.
    /// </summary>
    private class SetupBoxResult
    {
      public bool IsNewBox { get; }

      public List<SensorTypeOption> AddedSensors { get; }

      public List<SensorTypeOption> RemovedSensors { get; }

      public SetupBoxResult(bool isNewBox, List<SensorTypeOption> addedSensors, List<SensorTypeOption> removedSensors)
      {
        IsNewBox = isNewBox;
        AddedSensors = addedSensors;
        RemovedSensors = removedSensors;
      }
    }
    /// <summary>
    /// Returns null only when no vehicle is given. A missing serial number, a cancelled token or a
    /// database error throws instead. The box record is created or refreshed, sensors are rebuilt
    /// and CurrentBox is replaced. Sensor-id updates start only after the scope is saved.
    /// </summary>
    private async Task<SetupBoxResult> SetupBox(Bluetooth.BluetoothBox bluetoothBox, Vehicle vehicle, CancellationToken token = default(CancellationToken))
    {
      var isNewBox = false;
      Changes<SensorTypeOption> changes;

      using (var scope = _scopeFactory.Create())
      {
        if (vehicle is null)
        {
          _log.Trace("Cancel setup! No vehicle");
          return null;
        }

        _log.Trace($"Using vehicle {vehicle} - {token.IsCancellationRequested}");
        token.ThrowIfCancellationRequested();

        var serialNumber = await _bluetoothBoxService.GetSerialNumber(bluetoothBox, token);
        if (serialNumber is null)
          throw new ArgumentNullException(nameof(serialNumber));

        var manufacturerData = bluetoothBox.Device.AdvertisementRecords.FirstOrDefault(x => x.Type == AdvertisementRecordType.ManufacturerSpecificData);
        // Takes six bytes starting at index 2 of the manufacturer-specific advertisement data as
        // hex without dashes. The fixed fallback string is used when that record is missing.
        var macAddress = manufacturerData?.Data?.Skip(2).Take(6).ToArray().ToHexString().Replace("-", "") ?? "ffffffffffff";

        var dataBox = await _vehicleDataRepository.GetBoxBySerialNumberAsync(serialNumber);
        if (dataBox is null)
        {
          isNewBox = true;
          dataBox = new Box
          {
            BluetoothDeviceId = bluetoothBox.Device.Id,
            SerialNumber = serialNumber,
            Name = bluetoothBox.Name,
            MacAddress = macAddress,
            LastAccess = DateTime.UtcNow
          };

          await _vehicleDataRepository.AddBoxAsync(dataBox);
        }
        else
        {
          // A stored box counts as new when its LastAccess was never set.
          isNewBox = dataBox.LastAccess == DateTime.MinValue;
          // if Old box without address then set it. Or Old Box Address is not Valid than set Address.
          if (dataBox.MacAddress == null)
          {
            dataBox.MacAddress = macAddress;
          }
          else if (dataBox.MacAddress == string.Empty || dataBox.MacAddress.Equals("ffffffffffff"))
          {
            dataBox.MacAddress = macAddress;
          }
          else
          {
            dataBox.MacAddress = dataBox.MacAddress;
          }

          dataBox.BluetoothDeviceId = bluetoothBox.Device.Id;
          dataBox.SerialNumber = serialNumber;
          dataBox.LastAccess = DateTime.UtcNow;
        }

        token.ThrowIfCancellationRequested();
        dataBox.IsAlarmActivated = await bluetoothBox.GetAlarm();

        // Captured before UpdateSensors replaces CurrentBox. The diff therefore compares the
        // vehicle's previously stored sensor types with the sensors connected on the new box.
        var oldSensorTypes = vehicle.Sensors.Select(s => s.SensorType).ToList();
        await UpdateSensors(bluetoothBox, dataBox, vehicle, token);

        await scope.SaveChangesAsync(token);
        changes = Changes<SensorTypeOption>.From(oldSensorTypes, CurrentBox?
          .Sensors.Where(s => s.IsConnected).Select(s => s.SensorType));

        Settings.CurrentVehicleId = vehicle.Id;
      }

      await _bluetoothBoxService.StartUpdatingSensorIds();
      return new SetupBoxResult(isNewBox, changes.Added, changes.Removed);
    }

    /// <summary>
    /// Does nothing unless a connected box exists.
    /// </summary>
    public async Task TrySetSelmeliaBoxOnline()
    {
      if (!(CurrentBox?.IsConnected ?? false))
        return;

      await SetSelmeliaBoxOnline(CurrentBox);
    }

    /// <summary>
    /// Returns true only after prompting the user and switching the box to online status.
    /// Requirements: the API session is authenticated, the box is not already online, its firmware
    /// is newer than v0.9.8, and the API lists a device whose Id equals the box serial number. A
    /// service-unavailable error shows an alert, and other errors are logged.
    /// </summary>
    private async Task<bool> SetSelmeliaBoxOnline(ISelmeliaBox selmeliaBox)
    {
      if (!_apiService.IsAuthenticated)
        return false;

      _log.Trace("Try set box online");
      try
      {
        if (await selmeliaBox.BluetoothBox.IsBoxOnline())
        {
          _log.Trace("Box is already online");
          return false;
        }

        var version = await selmeliaBox.BluetoothBox.GetVersion();
        // A result of zero or more means the box reports v0.9.8 or lower. For example, a box
        // reporting v0.9.8 compares as 0 and is skipped.
        if (VersionsComparison.CompareVersions("v0.9.8", version) >= 0)
        {
          _log.Trace($"Box version ({version}) is lower or equal v0.9.8 (not supported)");
          return false;
        }

        var devices = await _apiService.GetDevices();
        var device = devices.FirstOrDefault(d => Equals(d.Id, selmeliaBox.DataBox.SerialNumber));
        if (device is not null)
        {
          await _alertService.Show(Alert.CreateInfoAlert(Resources.Strings.SetSelmeliaBoxOnlineHeading,
            string.Format(Resources.Strings.SetSelmeliaBoxOnlineMessage, device.Id)));

          selmeliaBox.BluetoothBox.SetBoxOnlineStatus();
          _log.Trace("Box is updating to online mode");
          return true;
        }
      }
      catch (selmelia.Core.API.RestClientException e) when (e.StatusCode == HttpStatusCode.ServiceUnavailable)
      {
        await _alertService.Show(Alert.CreateInfoAlert(Resources.Strings.SetSelmeliaBoxOnlineErrorHeading, Resources.Strings.SetSelmeliaBoxOnlineErrorMessage));
      }
      catch (Exception e)
      {
        _log.Error(e, "Set box online failed");
      }

      return false;
    }

    /// <summary>
    /// As an async void event handler, any failure must be caught here. A failed rebuild
    /// disconnects and restarts auto-connect instead of leaving a half-updated box.
    /// </summary>
    private async void OnBluetoothBoxServiceConnectedSensorsChanged(object sender, EventArgs args)
    {
      try
      {
        _log.Info("Update sensors started");
        await UpdateSensors();
        _log.Info("Update sensors ended");
      }
      catch (Exception e)
      {
        _log.Error("Update sensors failed with " + e.Message);
        _log.Trace(e.StackTrace);
        await ResetConnection();
        StartAutoConnect();
      }
    }

    /// <summary>
    /// Each missing prerequisite throws ArgumentNullException, which the event handler turns into a
    /// reconnect: no connected Bluetooth box, no serial number, no stored box for that serial, or
    /// no current vehicle id.
    /// </summary>
    private async Task UpdateSensors()
    {
      List<SensorTypeOption> addedSensors = null;
      List<SensorTypeOption> removedSensors = null;

      using (var scope = _scopeFactory.Create())
      {
        var bluetoothBox = _bluetoothBoxService.ConnectedBox ?? throw new ArgumentNullException("bluetoothBox");
        var serialNumber = await _bluetoothBoxService.GetSerialNumber(bluetoothBox);
        if (serialNumber is null)
          throw new ArgumentNullException(nameof(serialNumber));

        var dataBox = await _vehicleDataRepository.GetBoxBySerialNumberAsync(serialNumber) ?? throw new ArgumentNullException("dataBox");
        var vehicleId = Settings.CurrentVehicleId ?? throw new ArgumentNullException("vehicleId");
        var vehicle = await _vehicleDataRepository.GetVehicleAsync(vehicleId);

        // Snapshot of the connected sensor types taken before the rebuild. Comparing it with the
        // new CurrentBox yields the added and removed types to announce.
        var connectedSensors = CurrentBox?.Sensors.Where(s => s.IsConnected).Select(s => s.SensorType).ToList();

        await UpdateSensors(bluetoothBox, dataBox, vehicle);

        if (CurrentBox is not null && connectedSensors is not null)
        {
          var changes = Changes<SensorTypeOption>.From(connectedSensors, CurrentBox.Sensors.Where(s => s.IsConnected).Select(s => s.SensorType));
          addedSensors = changes.Added;
          removedSensors = changes.Removed;
        }

        await scope.SaveChangesAsync();
      }

      await InformUserAboutChangedSensorSet(addedSensors, removedSensors);
    }

    /// <summary>
    /// Rebuilds the sensor list as the union of the vehicle's stored sensors and those the box
    /// reports. Existing sensor objects are reused first, then stored ones are loaded, and only
    /// unknown ones are created. Live value updates start for reported sensors, and the result
    /// becomes CurrentBox.
    /// </summary>
    private async Task UpdateSensors(Bluetooth.BluetoothBox bluetoothBox, Box dataBox, Vehicle vehicle, CancellationToken token = default(CancellationToken))
    {
      token.ThrowIfCancellationRequested();

      Dictionary<SensorKey, ISensor> existingSensors;

      using (var scope = _scopeFactory.Create())
      {
        // Existing sensor objects are reused only when the same stored box and the current vehicle
        // are involved and the vehicle already has sensors. Switching box or vehicle therefore
        // starts from fresh objects.
        if (CurrentBox?.DataBox.Id == dataBox.Id &&
            Settings.CurrentVehicleId == vehicle.Id && vehicle.Sensors.Count > 0)
        {
          existingSensors = (CurrentBox?.Sensors ?? new List<ISensor>()).ToDictionary(s => s.SensorKey);
        }
        else
        {
          existingSensors = new Dictionary<SensorKey, ISensor>();
        }

        // ToDictionary throws when two sensors share a SensorKey, which aborts the rebuild.
        var bluetoothSensors = bluetoothBox.Sensors.ToDictionary(s => s.SensorKey);
        var dataSensors = vehicle.Sensors.ToDictionary(s => s.SensorKey);
        var allSensorKeys = dataSensors.Keys.Union(bluetoothSensors.Keys).Distinct().ToList();

        var sensors = new List<ISensor>();
        // Example: stored keys {A,B}, reported keys {B,C} and reusable keys {A,B} give sensors A
        // and B reused and C created. A is then reset below because the box no longer reports it.
        foreach (var sensorKey in allSensorKeys)
        {
          if (existingSensors.TryGetValue(sensorKey, out var existingSensor))
          {
            sensors.Add(existingSensor);
          }
          else if (dataSensors.TryGetValue(sensorKey, out var dataSensor))
          {
            sensors.Add(await _sensorRepository.GetSensor(dataSensor, vehicle));
          }
          else if (bluetoothSensors.TryGetValue(sensorKey, out var bluetoothSensor))
          {
            sensors.Add(await _sensorRepository.GetOrCreateSensor(bluetoothSensor, vehicle));
          }
        }

        // Reused sensors that the box no longer reports are reset rather than dropped, so they
        // stay listed but without live data.
        foreach (var missingSensor in existingSensors.Keys.Except(bluetoothSensors.Keys))
        {
          existingSensors[missingSensor].ResetSensor();
        }

        vehicle.LastBox = dataBox;
        var selmeliaBox = new SelmeliaBox(dataBox, sensors, bluetoothBox);

        token.ThrowIfCancellationRequested();

        // Only sensors the box actually reports get value updates. Stored-only sensors stay idle.
        await _bluetoothBoxService.StartUpdatingSensorValues(selmeliaBox.Sensors
            .Where(s => bluetoothSensors.ContainsKey(s.SensorKey)).ToList());

        // Assigned before saving, so listeners hear of the new box even if the save then fails.
        CurrentBox = selmeliaBox;
        await scope.SaveChangesAsync(token);
      }
    }

    /// <summary>
    /// Shows one notification per editable sensor type, one after another. NoSensor is excluded
    /// from the added list only. A null list is skipped.
    /// </summary>
    private async Task InformUserAboutChangedSensorSet(List<SensorTypeOption> addedSensors, List<SensorTypeOption> removedSensors)
    {
      if (addedSensors != null)
      {
        addedSensors = addedSensors.Where(s => s.IsEditable()).Where(s => s != SensorTypeOption.NoSensor).ToList();
        if (addedSensors.Any())
        {
          foreach (var addedSensor in addedSensors)
          {
            var message = string.Format(Resources.Strings.SensorAdded, addedSensor.ToDisplayString());
            await _alertService.Show(Alert.CreateNotification(message));
          }
        }
      }

      if (removedSensors != null)
      {
        removedSensors = removedSensors.Where(s => s.IsEditable()).ToList();
        if (removedSensors.Any())
        {
          foreach (var removedSensor in removedSensors)
          {
            var message = string.Format(Resources.Strings.SensorRemoved, removedSensor.ToDisplayString());
            await _alertService.Show(Alert.CreateNotification(message));
          }
        }
      }
    }

    /// <summary>
    /// Only a non-forced prompt: declining it leaves the connection intact.
    /// </summary>
    private async Task CheckFirmwareVersionAndAskForUpdate(CancellationToken token = default(CancellationToken))
    {
      if (CurrentBox == null)
        return;

      var updateNeeded = await NewVersionAvailable();
      if (updateNeeded == false)
        return;

      await ShowUpdateFirmwareDialog(forceUpdate: false, token: token);
    }

    /// <summary>
    /// With justLog set, the message is only logged. Otherwise the user gets the forced update
    /// dialog for the device named in the exception.
    /// </summary>
    private async Task HandleNotSupportedVersionException(NotSupportedBoxVersionException e, bool justLog = false)
    {
      if (justLog)
      {
        _log.Info(e.Message);
      }
      else
      {
        await ShowUpdateFirmwareDialog(forceUpdate: true, deviceId: e.DeviceId);
      }
    }

    /// <summary>
    /// Waits in 200 ms steps until no other alert is shown, so this dialog never overlaps another.
    /// On yes it opens the firmware update screen, then retries one auto-connect if no box is set.
    /// Declining a forced update disconnects the box.
    /// </summary>
    private async Task ShowUpdateFirmwareDialog(bool forceUpdate, Guid deviceId = default(Guid), CancellationToken token = default(CancellationToken))
    {
      var title = forceUpdate ? Resources.Strings.AlertFirmwareUpdateNeededTitle : Resources.Strings.AlertFirmwareUpdateAvailableTitle;
      var message = forceUpdate ? Resources.Strings.AlertFirmwareUpdateNeededMessage : Resources.Strings.AlertFirmwareUpdateAvailableMessage;

      var alert = Alert.CreateYesNoAlert(title, message);

      while (_alertService.IsAlertShown())
        await Task.Delay(TimeSpan.FromMilliseconds(200));

      if (await _alertService.Show(alert, token))
      {
        await _navigationService.Navigate<DFUViewModel, string, bool>(deviceId.ToString(), null);
        if (CurrentBox == null)
          await TryAutoConnect(token);
      }
      else
      {
        if (forceUpdate)
          await DisconnectFromBox();
      }
    }

    /// <summary>
    /// Checks the given device if one is passed, otherwise the current box. Returns true only when
    /// the online firmware version compares greater than the box's version. Having no box or any
    /// error returns false.
    /// </summary>
    public async Task<bool> NewVersionAvailable(IDevice device = null)
    {
      BluetoothBox box = null;
      if (device is not null)
        box = new BluetoothBox(device);

      box ??= CurrentBox?.BluetoothBox;

      if (box == null)
        return false;

      try
      {
        var onlineVersion = (await _apiService.GetFirmwareVersion()).Version;
        var boxVersion = await box.GetVersion();

        return VersionsComparison.CompareVersions(onlineVersion, boxVersion) > 0;
      }
      catch (Exception e)
      {
        _log.Error("failed comparing Firmware Versions with error " + e.Message);
        return false;
      }
    }

    /// <summary>
    /// Opens the initial settings screen only when a current vehicle exists and at least one added
    /// type is editable. All added types are passed, including non-editable ones. For example,
    /// types with values 3 and 7 give "3;7;".
    /// </summary>
    private async Task ShowInitialSensorSetting(List<SensorTypeOption> addedSenorTypes)
    {
      if (addedSenorTypes == null || !addedSenorTypes.Any())
        return;

      if (!Settings.CurrentVehicleId.HasValue)
        return;

      if (!addedSenorTypes.Any(t => t.IsEditable()))
        return;

      string sensorTypeIds = addedSenorTypes.Aggregate("", (prev, current) => prev + (int)current + ";");

      await _navigationService.Navigate<SensorInitialSettingsViewModel, string, bool>(sensorTypeIds, null);
    }

    /// <summary>
    /// Refreshes one sensor in the current or demo box from the database. A sensor whose record no
    /// longer exists is removed from the box's list. An RPM sensor also gets the current vehicle
    /// again. The change message is published in every case once the sensor was found.
    /// </summary>
    public async Task ReloadSensorConfiguration(int sensorId)
    {
      var sensor = CurrentBoxOrDemoBox?.Sensors?.FirstOrDefault(s => s.SensorConfig.DataSensor.Id == sensorId);
      if (sensor is null)
        return;

      using (_scopeFactory.CreateReadOnly())
      {
        var dataSensor = await _vehicleDataRepository.GetSensorAsync(sensorId);
        if (dataSensor is not null)
        {
          sensor.SensorConfig.UpdateWithSensor(dataSensor);
          sensor.SensorConfigUpdated();
        }
        else
        {
          CurrentBoxOrDemoBox.Sensors.Remove(sensor);
        }
        if (sensor is RpmSensor rpmSensor)
        {
          if (Settings.CurrentVehicleId.HasValue)
          {
            var vehicle = await _vehicleDataRepository.GetVehicleAsync(Settings.CurrentVehicleId.Value);
            rpmSensor.SetVehicle(vehicle);
          }
        }
      }
      _messenger.PublishIfSubscribed(new SelmeliaBoxSensorConfigChangedMessage(this, sensor.SensorConfig.SensorType));
    }

    /// <summary>
    /// Loops until the user picks a box or cancels. An empty ten-second scan shows an alert and
    /// returns null. Only the first scan in a call passes true for its first argument.
    /// </summary>
    private async Task<Bluetooth.BluetoothBox> Search()
    {
      bool isFirstSearch = true;

      while (true)
      {
        var bluetoothBoxes = await _bluetoothBoxService.Scan(isFirstSearch, TimeSpan.FromSeconds(10));
        isFirstSearch = false;

        if (!bluetoothBoxes.Any())
        {
          await _alertService.Show(Alert.CreateInfoAlert(Resources.Strings.SelmeliaBoxConnectNoBoxFound, string.Empty));
          return null;
        }

        var buttons = new List<AlertAction<BluetoothBoxFoundModel>>();
        foreach (var foundBox in bluetoothBoxes)
        {
          // Button titles drop the first four characters of each box name, so a shorter name
          // throws here.
          var button = new AlertAction<BluetoothBoxFoundModel>(
            foundBox.Name.Substring(4, foundBox.Name.Length - 4),
            AlertActionStyle.Default,
            new BluetoothBoxFoundModel()
            {
              BluetoothBox = foundBox
            });
          buttons.Add(button);
        }
        buttons.Add(
          new AlertAction<BluetoothBoxFoundModel>(
            Resources.Strings.SelmeliaBoxConnectRepeatSearch,
            AlertActionStyle.Default,
            new BluetoothBoxFoundModel()
            {
              BluetoothBox = null,
              NewSearch = true,
              Cancel = false
            }));
        buttons.Add(
          new AlertAction<BluetoothBoxFoundModel>(
            Resources.Strings.AlertCancel,
            AlertActionStyle.Default,
            new BluetoothBoxFoundModel()
            {
              BluetoothBox = null,
              NewSearch = false,
              Cancel = true
            }));

        var pairingConfirmAlert = Alert<BluetoothBoxFoundModel>.CreateAlert(
          bluetoothBoxes.Count == 1 ? Resources.Strings.SelmeliaBoxConnectOneBoxFoundTitle : Resources.Strings.SelmeliaBoxConnectManyBoxesFoundTitle,
          Resources.Strings.SelmeliaBoxConnectManyBoxesFoundMessage,
          null,
          buttons);

        var output = await _alertService.Show(pairingConfirmAlert);

        // The repeat-search choice starts another scan. The cancel choice returns null.
        if (output.BluetoothBox == null)
        {
          if (output.NewSearch)
            continue;
          if (output.Cancel)
            return null;
        }

        return output.BluetoothBox;
      }
    }

    /// <summary>
    /// Any lost connection restarts the auto-connect loop. The start flag keeps overlapping
    /// triggers from creating parallel loops.
    /// </summary>
    private void OnBluetoothBoxServiceConnectionLost(object sender, EventArgs e)
    {
      App.Log.Trace($"SelmeliaBoxService: Connection lost");
      StartAutoConnect();
    }

    /// <summary>
    /// Refreshes the current box's sensors and tells listeners the connection state may have
    /// changed, without replacing CurrentBox.
    /// </summary>
    private void OnBluetoothBoxServiceConnectedBoxChanged(object sender, EventArgs e)
    {
      CurrentBox?.UpdateSensors();
      _messenger.PublishIfSubscribed(new SelmeliaBoxIsConnectedChangedMessage(this));
    }

    /// <summary>
    /// CurrentBox must be set, or this throws NullReferenceException. An unchanged value does
    /// nothing, and a disconnected box throws. The box itself is written first, then the stored
    /// record and the in-memory record.
    /// </summary>
    public async Task SetIsAlarmActivated(bool isAlarmActivated)
    {
      if (CurrentBox.IsAlarmActivated == isAlarmActivated)
        return;

      if (!CurrentBox.IsConnected)
        throw new ArgumentException("Not connected to box");

      await CurrentBox.BluetoothBox.SetAlarm(isAlarmActivated);
      using (var scope = _scopeFactory.Create())
      {
        var box = await _vehicleDataRepository.GetBoxAsync(CurrentBox.DataBox.Id);
        box.IsAlarmActivated = isAlarmActivated;
        CurrentBox.DataBox.IsAlarmActivated = isAlarmActivated;

        await scope.SaveChangesAsync();
      }
    }
  }
}
