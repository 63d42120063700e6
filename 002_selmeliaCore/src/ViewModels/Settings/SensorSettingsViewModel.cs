/*
 * Lists the current vehicle's sensors of editable types as teaser items that open the sensor
 * detail editor. GetItemsAsync reads the vehicle in a read-only scope, wraps each sensor entity in
 * a UserSensor, turns it into a SensorSettingTeaserViewModel and drops non-editable types. With no
 * current vehicle, or no vehicle or sensor list found, the list is replaced with an empty one.
 * Each teaser navigates to SensorSettingsDetailViewModel with its sensor id.
 */
using selmelia.Contracts.Enums;
using selmelia.Core.Resources;
using EntityFrameworkCore.DbContextScope;
using selmelia.Core.Extensions;
using selmelia.Core.Model.Sensor;
using MvvmCross.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using selmelia.Data.Contracts;

namespace selmelia.Core.ViewModels.Settings
{
    public class SensorSettingsViewModel : BaseListViewModel<SensorSettingTeaserViewModel>
    {
        private readonly IDbContextScopeFactory _scopeFactory;
        private readonly IVehicleDataRepository _vehicleDataRepository;

        public SensorSettingsViewModel(IDbContextScopeFactory scopeFactory, IVehicleDataRepository vehicleDataRepository)
        {
            _scopeFactory = scopeFactory;
            _vehicleDataRepository = vehicleDataRepository;
        }

        protected override async Task GetItemsAsync()
        {
            // No vehicle selected: the list is replaced with an empty one instead of querying.
            if (!selmelia.Core.Helpers.Settings.CurrentVehicleId.HasValue)
            {
                UpdateItems(new System.Collections.Generic.List<SensorSettingTeaserViewModel>());
                return;
            }

            using (_scopeFactory.CreateReadOnly())
            {
                var vehicle = await _vehicleDataRepository.GetVehicleAsync(selmelia.Core.Helpers.Settings.CurrentVehicleId.Value);
                if (vehicle?.Sensors == null)
                {
                    UpdateItems(new System.Collections.Generic.List<SensorSettingTeaserViewModel>());
                    return;
                }

                // Filtering runs after mapping, on the teaser's SensorType, using the same check
                // that From stores in IsEditable.
                var list = vehicle.Sensors
                    .Select(s => new UserSensor(s))
                    .Select(SensorSettingTeaserViewModel.From)
                    .Where(s => s.SensorType.IsEditable())
                    .ToList();
                UpdateItems(list);
            }
        }
    }

    public class SensorSettingTeaserViewModel : BaseTeaserViewModel
    {
        public SensorSettingTeaserViewModel()
        {
        }

        private SensorTypeOption _sensorType;
        private Int32 _id;

        public Int32 Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }

        /// <summary>
        /// Plain auto-property without change notification; From sets it.
        /// </summary>
        public String SensorCustomName { get; set; }

        /// <summary>
        /// The user's custom name wins; otherwise the type's display name.
        /// </summary>
        public String SensorName
        {
            get
            {
                if (!string.IsNullOrEmpty(SensorCustomName))
                    return SensorCustomName;
                return SensorType.ToDisplayString();
            }
        }

        public SensorTypeOption SensorType
        {
            get => _sensorType;
            set
            {
                // Name derives from SensorType through SensorName, so its change is raised here.
                if (SetProperty(ref _sensorType, value))
                    RaisePropertyChanged(() => Name);
            }
        }

        public string Name => SensorName;

        private Boolean _isEditAble;

        public Boolean IsEditable
        {
            get => _isEditAble;
            set => SetProperty(ref _isEditAble, value);
        }

        protected override Task NavigateToDetailAsync()
        {
            // Passes only the sensor id; the detail view model loads everything else itself.
            var param = new SensorSettingsDetailViewModel.NavigationParameters { Id = Id };
            return App.NavigationService.Navigate<SensorSettingsDetailViewModel, SensorSettingsDetailViewModel.NavigationParameters>(param);
        }

        public static SensorSettingTeaserViewModel From(UserSensor sensor)
        {
            return new SensorSettingTeaserViewModel
            {
                SensorCustomName = sensor.SensorNamedByUser,
                IsEditable = sensor.SensorType.IsEditable(),
                Id = sensor.Id,
                SensorType = sensor.SensorType
            };
        }
    }
}
