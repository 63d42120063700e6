/*
 * Base for screens that list vehicles as teaser tiles. Initialize loads the tiles once through
 * Refresh and then initializes CrossMedia. Refresh reads vehicles inside a read-only database
 * scope, maps each one to a VehicleTeaserModel wired to ActivateVehicleCommand, and adds an
 * add-vehicle tile. Subclasses decide what activating or selecting a tile does. The navigation
 * parameter, or else App.IsInLoginFlow, decides whether demo vehicles are included.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.ViewModels;
using Plugin.Settings;
using EntityFrameworkCore.DbContextScope;
using selmelia.Core.ViewModels.Vehicle;
using selmelia.Data.Contracts;
using Plugin.Media;
using static selmelia.Core.App;
using MvvmCross.Commands;
using System.Collections.Generic;
using MvvmCross.Navigation;

namespace selmelia.Core.ViewModels
{
    public class VehiclesNavigationParameter
    {
        public bool ShowDemoVehicle { get; set; }
    }

    public abstract class BaseVehiclesViewModel : BaseViewModel<VehiclesNavigationParameter, int?>
    {
        private List<IVehicleTeaserModel> _items;
        private IMvxCommand<IVehicleTeaserModel> _selectItemCommand;

        protected IDbContextScopeFactory ScopeFactory { get; }
        protected IVehicleDataRepository VehicleDataRepository { get; }
        protected IMvxNavigationService NavigationService { get; }

        protected BaseVehiclesViewModel(IDbContextScopeFactory scopeFactory,
            IVehicleDataRepository vehicleDataRepository,
            IMvxNavigationService navigationService)
        {
            ScopeFactory = scopeFactory;
            VehicleDataRepository = vehicleDataRepository;
            NavigationService = navigationService;
        }

        /// <summary>
        /// A passed parameter wins; with a null Parameter the login-flow flag decides, so during
        /// login without a parameter demo vehicles are listed.
        /// </summary>
        protected bool ShowDemoVehicle => Parameter?.ShowDemoVehicle ?? IsInLoginFlow;

        public List<IVehicleTeaserModel> Items
        {
            get => _items;
            set => SetProperty(ref _items, value);
        }

        /// <summary>
        /// Created once and cached, unlike ActivateVehicleCommand, which builds a new command on
        /// each read and so gives every teaser its own instance.
        /// </summary>
        public IMvxCommand<IVehicleTeaserModel> NavigateToDetailCommand => _selectItemCommand ?? (_selectItemCommand = new MvxAsyncCommand<IVehicleTeaserModel>(HandleSelectItemCommand));

        protected IMvxCommand<VehicleTeaserModel> ActivateVehicleCommand => new MvxAsyncCommand<VehicleTeaserModel>(HandleActivateVehicleCommand);

        protected abstract Task HandleActivateVehicleCommand(VehicleTeaserModel vehicleTeaser);
        protected abstract Task HandleSelectItemCommand(IVehicleTeaserModel selectedItem);

        public override async Task Initialize()
        {
            await base.Initialize();
            await Refresh();

            await CrossMedia.Current.Initialize();
        }

        protected virtual async Task Refresh()
        {
            using (ScopeFactory.CreateReadOnly())
            {
                var allDevices = await VehicleDataRepository.ListVehiclesAsync(ShowDemoVehicle);
                // Non-demo teasers come first because false sorts before true; within each group
                // they are ordered by Id.
                var teaserModels = allDevices
                    .Select((v) => VehicleTeaserModel.From(ActivateVehicleCommand, v))
                    .OrderBy((v) => v.IsDemo)
                    .ThenBy((v) => v.Id)
                    .Cast<IVehicleTeaserModel>()
                    .ToList();

                var addModel = new AddVehicleTeaserModel();

                // With a demo entry present, the add tile goes one place before the end, so [A, B,
                // D] becomes [A, B, Add, D]. The list cannot be empty here because the demo entry
                // produced a teaser, so Count - 1 is at least 0.
                if (allDevices.Any((v) => v.IsDemoEntry))
                {
                    teaserModels.Insert(teaserModels.Count - 1, addModel); //Insert at second the last position
                }
                else
                {
                    teaserModels.Add(addModel); //Insert at last item
                }

                Items = teaserModels;
            }
        }
    }
}
