/*
 * Declares the service that holds the current box and sets it up from a Bluetooth box, auto start
 * or a demo vehicle. CurrentBox is the real box, and CurrentBoxOrDemoBox also covers demo mode.
 * Further members search, connect and disconnect, select a vehicle, switch the alarm, reload a
 * sensor's configuration, check for new firmware, bring the box online and reset it to factory
 * settings.
 */
using System.Threading.Tasks;
using selmelia.Core.Bluetooth;
using selmelia.Core.Model;
using selmelia.Core.ViewModels;

namespace selmelia.Core.SelmeliaBox.Contracts
{
    public interface ISelmeliaBoxService
    {
        ISelmeliaBox CurrentBox { get; }
        ISelmeliaBox CurrentBoxOrDemoBox { get; }

        SelmeliaBoxAutoConnectState AutoConnectState { get; }

        bool IsDemoMode { get; }

        Task InitializeWithDemoVehicle();

        Task InitializeAutoStart();

        Task<BluetoothBox> InitializeBox(IBaseViewModel viewModel, BluetoothBox bluetoothBox);

        Task InitializeWithBox(IBaseViewModel viewModel, BluetoothBox bluetoothBox, int vehicleId);

        Task<bool> SearchAndConnectToBox(IBaseViewModel viewModel);

        Task DisconnectFromBox();

        Task SelectVehicle(IBaseViewModel viewModel, int vehicleId);

        Task SetIsAlarmActivated(bool isAlarmActivated);

        Task ReloadSensorConfiguration(int sensorDatabaseId);

        Task<bool> NewVersionAvailable(Plugin.BLE.Abstractions.Contracts.IDevice device = null);

        Task TrySetSelmeliaBoxOnline();

        Task ResetToFactorySettings();
    }
}
