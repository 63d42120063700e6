/*
 * Drives the vehicle list screen on top of the shared vehicle list base class. Activating a
 * vehicle hands the choice to onboarding while onboarding runs. Otherwise it selects the vehicle
 * through the box service and then re-marks the list. Choosing an item opens the detail screen and
 * waits for the vehicle id it returns. It then refreshes the list, and during onboarding it
 * finishes the vehicle step with that id. UpdateSelected keeps each teaser's IsSelected flag and
 * SelectedPosition in line with the stored current vehicle id.
 */
using System;
using System.Threading.Tasks;
using EntityFrameworkCore.DbContextScope;
using selmelia.Core.Helpers;
using selmelia.Core.SelmeliaBox.Contracts;
using selmelia.Core.Resources;
using selmelia.Core.ViewModels.Vehicle;
using selmelia.Data.Contracts;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using selmelia.Core.Contracts;

namespace selmelia.Core.ViewModels
{
    public class VehiclesViewModel : BaseVehiclesViewModel
    {
        /// <summary>
        /// Static, so it is read from the resources once, when the type is initialized.
        /// </summary>
        public static readonly string SelmeliaStandardVehicle = Strings.DefaultVehicleName;

        private readonly ISelmeliaBoxService _selmeliaBoxService;
        private readonly IOnboarding _onboarding;

        private IMvxCommand _continueWithDemoModeCommand;

        private int _selectedPosition;

        public VehiclesViewModel(
            IDbContextScopeFactory scopeFactory,
            IVehicleDataRepository vehicleDataRepository,
            ISelmeliaBoxService selmeliaBoxService,
            IMvxNavigationService navigationService, IOnboarding onboarding) : base(scopeFactory, vehicleDataRepository, navigationService)
        {
            _selmeliaBoxService = selmeliaBoxService;
            _onboarding = onboarding;
        }

        /// <summary>
        /// Created on first access and cached in the field, so every binding gets the same command
        /// instance.
        /// </summary>
        public IMvxCommand ContinueWithDemoModeCommand => _continueWithDemoModeCommand ?? (_continueWithDemoModeCommand = new MvxCommand(ContinueWithDemoModeCommandMethod));

        public int SelectedPosition
        {
            get => _selectedPosition;
            set
            {
                _selectedPosition = value;
                RaisePropertyChanged(() => SelectedPosition);
            }
        }

        protected override async Task Refresh()
        {
            // The base reloads Items first; only then can the selection be applied to the new
            // items.
            await base.Refresh();

            UpdateSelected();
        }

        /// <summary>
        /// During onboarding the box service is not called and the list is not re-marked here.
        /// </summary>
        protected override async Task HandleActivateVehicleCommand(VehicleTeaserModel vehicleTeaser)
        {
            if (_onboarding.IsOnboarding)
            {
                _onboarding.FinishVehicles(this, vehicleTeaser.Id);
            }
            else
            {
                await _selmeliaBoxService.SelectVehicle(this, vehicleTeaser.Id);
                UpdateSelected();
            }
        }

        protected override async Task HandleSelectItemCommand(IVehicleTeaserModel selectedItem)
        {
            var para = new VehicleDetailViewModel.NavigationParameters
            {
                Id = (selectedItem as VehicleTeaserModel)?.Id ?? -1,
                IsAdd = selectedItem is AddVehicleTeaserModel
            };
            // A null result means the detail screen returned no vehicle id, so onboarding is not
            // finished.
            var vehicleId = await NavigationService.Navigate<VehicleDetailViewModel, VehicleDetailViewModel.NavigationParameters, int?>(para);
            // The refresh runs before the onboarding step, so the list already shows any vehicle
            // the detail screen added or changed.
            await Refresh();
            if (vehicleId.HasValue && _onboarding.IsOnboarding)
            {
                _onboarding.FinishVehicles(this, vehicleId.Value);
            }
        }

        private void ContinueWithDemoModeCommandMethod()
        {
            // Outside onboarding this command does nothing.
            if (!_onboarding.IsOnboarding) return;
            _onboarding.FinishVehicles(this, null);
        }

        private void UpdateSelected()
        {
            // pos counts every item, including non-teaser tiles, so it equals the index in Items;
            // with an add tile at 0 and the matching teaser at 2, SelectedPosition becomes 2.
            var pos = 0;
            if (!selmelia.Core.Helpers.Settings.CurrentVehicleId.HasValue)
            {
                // IsSelected flags are not cleared in this case.
                SelectedPosition = 0;
            }
            else
            {
                foreach (var item in Items)
                {
                    if (item is VehicleTeaserModel itemTeaser)
                    {
                        itemTeaser.IsSelected = selmelia.Core.Helpers.Settings.CurrentVehicleId == itemTeaser.Id;
                        if (itemTeaser.IsSelected)
                        {
                            // If no teaser matches, SelectedPosition keeps its earlier value.
                            SelectedPosition = pos;
                        }
                    }

                    pos++;
                }
            }
        }
    }
}
