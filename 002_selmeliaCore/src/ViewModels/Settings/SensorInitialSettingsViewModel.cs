/*
 * Prepare parses the sensor types from the parameter. GetItemsAsync then loads the current vehicle
 * in a read-only scope and keeps only the sensors whose type is in that list and is editable,
 * wrapped as teaser items. Closing through the command returns true to the caller. When the view
 * goes away without that, the pending result is cancelled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EntityFrameworkCore.DbContextScope;
using selmelia.Contracts.Enums;
using selmelia.Core.Extensions;
using selmelia.Core.Model.Sensor;
using selmelia.Data.Contracts;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace selmelia.Core.ViewModels.Settings
{
    /// <summary>
    /// Lists the editable sensors just added to the current vehicle; the navigation parameter is
    /// their sensor type numbers joined with ";" (e.g. "12;34;").
    /// </summary>
    public class SensorInitialSettingsViewModel : BaseListViewModel<SensorSettingTeaserViewModel>, IMvxViewModel<string, bool>
    {
        private readonly IDbContextScopeFactory _scopeFactory;
        private readonly IVehicleDataRepository _vehicleDataRepository;
        private readonly IMvxNavigationService _navigationService;
        /// <summary>
        /// Empty by default, so a list loaded before Prepare shows no sensors.
        /// </summary>
        private List<SensorTypeOption> _addedSensorTypes = new List<SensorTypeOption>();

        public SensorInitialSettingsViewModel(IDbContextScopeFactory scopeFactory, IVehicleDataRepository vehicleDataRepository,
            IMvxNavigationService navigationService)
        {
            _scopeFactory = scopeFactory;
            _vehicleDataRepository = vehicleDataRepository;
            _navigationService = navigationService;
        }

        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        public IMvxAsyncCommand CloseInitialSettingsViewCommand => new MvxAsyncCommand(HandleCloseInitialSettingsViewCommand);

        public void Prepare(string parameter)
        {
            // For example, "12;34;" gives types 12 and 34, and the trailing empty entry is
            // dropped. Null or empty gives an empty list, and a non-numeric entry makes int.Parse
            // throw.
            _addedSensorTypes = (parameter ?? string.Empty)
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(id => (SensorTypeOption)int.Parse(id))
                .ToList();
        }

        protected override async Task GetItemsAsync()
        {
            // With no current vehicle there is nothing to configure, so the list is emptied.
            if (!Helpers.Settings.CurrentVehicleId.HasValue)
            {
                UpdateItems(new List<SensorSettingTeaserViewModel>());
                return;
            }

            using (_scopeFactory.CreateReadOnly())
            {
                var vehicle = await _vehicleDataRepository.GetVehicleAsync(Helpers.Settings.CurrentVehicleId.Value);
                // A missing vehicle or a missing sensor collection also gives an empty list.
                if (vehicle?.Sensors == null)
                {
                    UpdateItems(new List<SensorSettingTeaserViewModel>());
                    return;
                }

                // Each stored sensor is wrapped in UserSensor to get its SensorType before
                // filtering.
                var list = vehicle.Sensors
                    .Select(s => new UserSensor(s))
                    .Where(s => _addedSensorTypes.Contains(s.SensorType) && s.SensorType.IsEditable())
                    .Select(SensorSettingTeaserViewModel.From)
                    .ToList();
                UpdateItems(list);
            }
        }

        private async Task HandleCloseInitialSettingsViewCommand()
        {
            // Closing with true completes the caller's pending result with that value.
            await _navigationService.Close(this, true);
        }

        /// <summary>
        /// As in BaseViewModel&lt;TParameter, TReturn&gt;: a view finished without a result cancels
        /// the pending result so the awaiting caller resumes.
        /// </summary>
        public override void ViewDestroy(bool viewFinishing = true)
        {
            // Cancelled only when the view is finishing and the result is still pending, as when
            // the view is closed without the close command.
            if (viewFinishing &&
                CloseCompletionSource != null &&
                !CloseCompletionSource.Task.IsCompleted &&
                !CloseCompletionSource.Task.IsFaulted)
                CloseCompletionSource?.TrySetCanceled();
            base.ViewDestroy(viewFinishing);
        }
    }
}
