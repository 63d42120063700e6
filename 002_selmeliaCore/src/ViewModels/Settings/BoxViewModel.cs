/*
 * Edits the stored record of the current box and can ask that box to shut down. Initialize copies
 * Id, serial number, name and last access from the box service's current box into bindable
 * properties, and it requires that box to exist. Saving reads the stored box by Id, writes the
 * properties back through MapTo, commits, and then refreshes the live box. A save runs whenever
 * the view disappears and also through SaveCommand. Connection changes arrive on the main thread
 * through the messenger and refresh IsConnected, the Bluetooth text and whether the shutdown
 * command is enabled.
 */
using System;
using System.Threading.Tasks;
using EntityFrameworkCore.DbContextScope;
using selmelia.Core.Alerts;
using selmelia.Core.Alerts.Contracts;
using selmelia.Core.SelmeliaBox;
using selmelia.Core.SelmeliaBox.Contracts;
using selmelia.Core.Messages;
using selmelia.Core.Resources;
using selmelia.Data.Contracts;
using selmelia.Data.Entities;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Plugin.Messenger;

namespace selmelia.Core.ViewModels.Settings
{
    public class BoxViewModel : BaseViewModel
    {
        private readonly IDbContextScopeFactory _scopeFactory;
        private readonly IVehicleDataRepository _vehicleDataRepository;
        private readonly ISelmeliaBoxService _selmeliaBoxService;
        private readonly IAlertService _alertService;
        /// <summary>
        /// Kept referenced so the main-thread subscription stays alive for as long as this view
        /// model does.
        /// </summary>
        private readonly MvxSubscriptionToken _selmeliaBoxIsConnectedChangedToken;
        private IMvxCommand _shutdownBoxCommand;
        private IMvxCommand _saveCommand;
        private int _id;
        private string _name;
        private DateTime _lastAccess;
        private string _serialNumber;

        public BoxViewModel(
            IDbContextScopeFactory scopeFactory,
            IVehicleDataRepository vehicleDataRepository,
            ISelmeliaBoxService selmeliaBoxService,
            IMvxMessenger messenger,
            IAlertService alertService)
        {
            _scopeFactory = scopeFactory;
            _vehicleDataRepository = vehicleDataRepository;
            _selmeliaBoxService = selmeliaBoxService;
            _alertService = alertService;
            _selmeliaBoxIsConnectedChangedToken =
                messenger.SubscribeOnMainThread<SelmeliaBoxIsConnectedChangedMessage>(OnSelmeliaBoxIsConnectedChanged);
        }

        public IMvxCommand ShutdownBoxCommand
        {
            get
            {
                // Cached so that RaiseCanExecuteChanged in UpdateIsConnected reaches the same
                // instance the view bound to. A fresh command on every read would never be
                // refreshed.
                return _shutdownBoxCommand ??
                       (_shutdownBoxCommand = new MvxAsyncCommand(HandleShutdownBoxCommand, CanHandleShutdownBoxCommand));
            }
        }
        public IMvxCommand SaveCommand
        {
            get
            {
                return _saveCommand ??
                       (_saveCommand = new MvxAsyncCommand(HandleSaveCommand));
            }
        }

        public int Id
        {
            get => _id;
            // These setters raise PropertyChanged on every assignment, even when the value is
            // unchanged.
            set
            {
                _id = value;
                RaisePropertyChanged(() => Id);
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        public DateTime LastAccess
        {
            get => _lastAccess;
            set
            {
                _lastAccess = value;
                RaisePropertyChanged(() => LastAccess);
            }
        }

        public string SerialNumber
        {
            get => _serialNumber;
            set
            {
                _serialNumber = value;
                RaisePropertyChanged(() => SerialNumber);
            }
        }

        /// <summary>
        /// Computed from the box service on every read, with no backing field, so listeners learn
        /// of changes only through UpdateIsConnected. It is false when there is no current box.
        /// </summary>
        public bool IsConnected => _selmeliaBoxService.CurrentBox?.IsConnected ?? false;

        public string BluetoothStateText
        {
            get
            {
                return IsConnected ? Strings.SettingsBluetoothStateActive : Strings.SettingsBluetoothStateInactive;
            }
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            var box = _selmeliaBoxService.CurrentBox?.DataBox;
            if (box == null)
            {
                // Precondition: a current box with a DataBox must exist. The settings tab checks
                // CurrentBox before navigating here.
                throw new ArgumentNullException(nameof(box));
            }
            Id = box.Id;
            SerialNumber = box.SerialNumber;
            Name = box.Name;
            // Shown in local time and written back by MapTo as UTC on every save.
            LastAccess = box.LastAccess.ToLocalTime();
        }

        public override void ViewDisappearing()
        {
            base.ViewDisappearing();
            // Every exit from the view saves the edited fields, whether or not SaveCommand was
            // used. This save is started and not awaited.
            StartSave();
        }

        private void OnSelmeliaBoxIsConnectedChanged(SelmeliaBoxIsConnectedChangedMessage obj)
        {
            UpdateIsConnected();
        }

        private void UpdateIsConnected()
        {
            ShutdownBoxCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(() => BluetoothStateText);
            RaisePropertyChanged(() => IsConnected);
        }

        /// <summary>
        /// async void so the synchronous ViewDisappearing can start it. A failed save is caught
        /// here and only logged.
        /// </summary>
        private async void StartSave()
        {
            try
            {
                await SaveAsync();
            }
            catch (Exception e)
            {
                App.Log.Error(e, $"Save failed {e.StackTrace} {e.Message}");
            }
        }

        private async Task SaveAsync()
        {
            using (var scope = _scopeFactory.Create())
            {
                // Changes are written to the stored box by Id, then copied into the live SelmeliaBox
                // so it matches the database.
                var box = await _vehicleDataRepository.GetBoxAsync(Id);
                if (box == null)
                {
                    // If the box has been deleted from the database since Initialize, the save
                    // fails here. StartSave logs the failure, while HandleSaveCommand lets it
                    // propagate and skips CloseAsync.
                    throw new ArgumentNullException(nameof(box));
                }
                MapTo(box);
                await scope.SaveChangesAsync();
                // Only a current box of the concrete SelmeliaBox type receives the refreshed
                // record; any other implementation is left unchanged.
                if (_selmeliaBoxService.CurrentBox is SelmeliaBox.SelmeliaBox selmeliaBox)
                {
                    selmeliaBox.UpdateDataBox(box);
                }
            }
        }

        private bool CanHandleShutdownBoxCommand()
        {
            // Shutdown is enabled only while the current box reports a connection.
            return IsConnected;
        }

        private async Task HandleShutdownBoxCommand()
        {
            // The box is captured before the dialog opens. Its connection is checked again after
            // confirmation, because it may drop while the dialog is open.
            var box = _selmeliaBoxService.CurrentBox;
            var alert = Alert<bool>.CreateAlert(Strings.SettingsBoxShutdownAlertTitle,
                string.Format(Strings.SettingsBoxShutdownAlertMessage, SerialNumber), null,
                new System.Collections.Generic.List<AlertAction<bool>>
                {
                    AlertAction.OkAction(true),
                    AlertAction.CancelAction(false)
                });
            var result = await _alertService.Show(alert);
            // OK yields true and Cancel yields false, so only an explicit OK continues.
            if (!result)
            {
                return;
            }
            if (box != null && box.IsConnected)
            {
                try
                {
                    await box.BluetoothBox.SetShutdown();
                }
                catch (Exception e)
                {
                    // A failed write leaves the box on; the state is refreshed below either way.
                    App.Log.Error(e, "Box shutdown failed");
                }
                // The state is refreshed one second after the write attempt, whether that attempt
                // succeeded or failed.
                await Task.Delay(TimeSpan.FromSeconds(1));
                UpdateIsConnected();
            }
        }

        private async Task HandleSaveCommand()
        {
            await SaveAsync();
            // Closes only after a successful save; an exception from SaveAsync leaves the page
            // open.
            await CloseAsync();
        }

        private void MapTo(Box box)
        {
            box.SerialNumber = SerialNumber;
            box.Name = Name;
            // Example: in a UTC+2 zone, a stored 08:00 UTC is shown as 10:00 local and written
            // back as 08:00 UTC, so an unedited value survives the round trip.
            box.LastAccess = LastAccess.ToUniversalTime();
        }
    }
}
