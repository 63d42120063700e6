/*
 * Collects a vehicle's cylinder count and stroke type during onboarding and saves them to the
 * stored vehicle whose id arrives as the navigation parameter. The two pickers are backed by fixed
 * option dictionaries, and each change re-evaluates whether Continue may run. Continue writes both
 * values inside a database context scope. If the vehicle has an ignition comparer sensor, Continue
 * asks the box service to reload that sensor's configuration, and then hands the vehicle to the
 * onboarding flow.
 */
using EntityFrameworkCore.DbContextScope;
using selmelia.Contracts.Enums;
using selmelia.Core.Contracts;
using selmelia.Core.Extensions;
using selmelia.Core.SelmeliaBox.Contracts;
using selmelia.Core.Resources;
using selmelia.Data.Contracts;
using selmelia.Data.Entities;
using MvvmCross.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace selmelia.Core.ViewModels
{
    public class VehicleRequiredSetupViewModel : BaseViewModel<int>
    {
        private readonly IDbContextScopeFactory _scopeFactory;
        private readonly IVehicleDataRepository _vehicleDataRepository;
        private readonly ISelmeliaBoxService _selmeliaBoxService;
        private readonly IOnboarding _onboarding;

        /// <summary>
        /// Key and display text are the same number, for example 8 maps to "8". The counts skip 7,
        /// 9, 11 and the values between 12 and 16.
        /// </summary>
        public Dictionary<int, string> Cylinders { get; } = new List<int>() { 1, 2, 3, 4, 5, 6, 8, 10, 12, 16 }.ToDictionary(x => x, x => x.ToString());
        /// <summary>
        /// Holds one entry per StrokeOption value, labeled with its display string.
        /// </summary>
        public Dictionary<StrokeOption, string> Strokes { get; } = Enum.GetValues(typeof(StrokeOption)).Cast<StrokeOption>().ToDictionary(x => x, x => x.ToDisplayString());

        public VehicleRequiredSetupViewModel(
            IDbContextScopeFactory scopeFactory,
            IVehicleDataRepository vehicleDataRepository,
            ISelmeliaBoxService selmeliaBoxService,
            IOnboarding onboarding)
        {
            _scopeFactory = scopeFactory;
            _vehicleDataRepository = vehicleDataRepository;
            _selmeliaBoxService = selmeliaBoxService;
            _onboarding = onboarding;
        }

        private int VehicleId => Parameter;

        private IMvxCommand _continueCommand;
        /// <summary>
        /// Cached so that the RaiseCanExecuteChanged calls in the setters reach the instance the
        /// view bound to.
        /// </summary>
        public IMvxCommand ContinueCommand => _continueCommand ?? (_continueCommand = new MvxAsyncCommand(Continue, CanContinue));

        private int? _cylinder;
        public int? Cylinder
        {
            get => _cylinder;
            set
            {
                if (SetProperty(ref _cylinder, value))
                {
                    RaisePropertyChanged(() => CylinderText);
                    ContinueCommand.RaiseCanExecuteChanged();
                }
            }
        }
        public string CylinderText => Cylinder?.ToString() ?? Strings.VehicleDetailNumberPickerDefaultText;

        private StrokeOption? _stroke;
        public StrokeOption? Stroke
        {
            get => _stroke;
            set
            {
                if (SetProperty(ref _stroke, value))
                {
                    RaisePropertyChanged(() => StrokeText);
                    ContinueCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public string StrokeText
        {
            // Falls back to the default picker text when nothing is chosen or the value is missing
            // from Strokes.
            get => Stroke == null || !Strokes.ContainsKey(Stroke.Value) ? Strings.VehicleDetailNumberPickerDefaultText : Strokes[Stroke.Value];
        }

        private bool CanContinue()
        {
            return Cylinder != null && Stroke != null;
        }

        private async Task Continue()
        {
            // The guard runs again here so that the .Value reads below cannot hit a null.
            if (Stroke == null || Cylinder == null)
                return;

            selmelia.Data.Entities.Vehicle vehicle = null;
            using (IDbContextScope scope = _scopeFactory.Create())
            {
                vehicle = await _vehicleDataRepository.GetVehicleAsync(VehicleId);
                vehicle.Cylinder = Cylinder.Value;
                vehicle.Stroke = Stroke.Value;
                // Saving inside the scope commits both fields before the scope is disposed and
                // before the box is asked to reload.
                await scope.SaveChangesAsync();
            }
            // Only a sensor with a stored SensorId can be reloaded; otherwise the box step is
            // skipped.
            Sensor ignitionSensor = vehicle?.Sensors?.FirstOrDefault(x => x.SensorType == SensorTypeOption.IgnitionKWComparer);
            if (ignitionSensor != null && ignitionSensor.SensorId.HasValue)
            {
                await _selmeliaBoxService.ReloadSensorConfiguration(ignitionSensor.SensorId.Value);
            }

            _onboarding.FinishVehicleRequiredSetup(this, vehicle);
        }

    }
}
