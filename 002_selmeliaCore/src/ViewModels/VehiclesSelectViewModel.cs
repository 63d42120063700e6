/*
 * Lists vehicles for the user to pick one and closes with the chosen vehicle id, or with null when
 * cancelled. Picking an existing item or the add item opens the detail screen. When that screen
 * returns an id, the list is refreshed and that vehicle is selected. Selection closes the screen
 * only if the vehicle service reports the vehicle as prepared.
 */
using EntityFrameworkCore.DbContextScope;
using selmelia.Core.Alerts;
using selmelia.Core.Alerts.Contracts;
using selmelia.Core.Contracts;
using selmelia.Core.Resources;
using selmelia.Core.ViewModels.Vehicle;
using selmelia.Data.Contracts;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using System.Threading.Tasks;

namespace selmelia.Core.ViewModels
{
    public class VehiclesSelectViewModel : BaseVehiclesViewModel
    {
        private readonly IVehicleService _vehicleService;
        private readonly IAlertService _alertService;

        public VehiclesSelectViewModel(
            IDbContextScopeFactory scopeFactory,
            IVehicleDataRepository vehicleDataRepository,
            IVehicleService vehicleService,
            IMvxNavigationService navigationService,
            IAlertService alertService) : base(scopeFactory, vehicleDataRepository, navigationService)
        {
            _vehicleService = vehicleService;
            _alertService = alertService;
        }

        public IMvxCommand CancelCommand => new MvxAsyncCommand(HandleCancelCommand);

        protected override async Task HandleActivateVehicleCommand(VehicleTeaserModel vehicleTeaser)
        {
            await SelectVehicle(vehicleTeaser.Id);
        }

        protected override async Task HandleSelectItemCommand(IVehicleTeaserModel selectedItem)
        {
            // The add item is not a VehicleTeaserModel, so it gets -1 as its Id and IsAdd set to
            // true.
            VehicleDetailViewModel.NavigationParameters parameters = new VehicleDetailViewModel.NavigationParameters()
            {
                Id = (selectedItem as VehicleTeaserModel)?.Id ?? -1,
                IsAdd = selectedItem is AddVehicleTeaserModel
            };
            int? result = await NavigationService.Navigate<VehicleDetailViewModel, VehicleDetailViewModel.NavigationParameters, int?>(parameters);
            // The list is refreshed even when no id comes back.
            await Refresh();
            if (result.HasValue)
            {
                await SelectVehicle(result.Value);
            }
        }

        private async Task HandleCancelCommand()
        {
            // A null result tells the caller that no vehicle was chosen.
            await NavigationService.Close(this, (int?)null);
        }

        private async Task SelectVehicle(int vehicleId)
        {
            // When preparation fails, the screen stays open.
            if (await _vehicleService.PrepareVehicleForSelectionByUser(vehicleId))
            {
                await NavigationService.Close(this, vehicleId);
            }
        }

        private bool _firstTime = true;
        public override void ViewAppeared()
        {
            base.ViewAppeared();

            // The info alert is shown only on the first appearance of this instance, and the Show
            // task is not awaited.
            if (!_firstTime)
                return;
            _firstTime = false;

            _alertService.Show(Alert.CreateInfoAlert(Strings.VehicleNewSensorCongigHeading, Strings.VehicleNewSensorCongigText));
        }

    }
}
