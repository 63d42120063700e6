/*
 * Builds the chart lists for the diagrams tab from the sensors of the current box, or the demo
 * box, and opens sensor settings when a bar is tapped. Prepare and every box, sensor-config or
 * unit-type message run ReloadDiagrams, which replaces BarDiagrams and CurveDiagrams with fresh
 * lists instead of editing them, so each reload raises one change notification per list. Bar
 * charts map one-to-one from bar sensors, while curve charts group related sensors into fixed
 * panels. Tapping a bar looks up the matching editable sensor of the current vehicle in the
 * database and then either navigates to its settings page or shows a hint toast.
 */
using selmelia.Core.API.Models;
using selmelia.Core.Alerts.Contracts;
using selmelia.Core.Bluetooth.Definitions.Sensors;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Core.Contracts;
using selmelia.Core.Extensions;
using selmelia.Core.Helpers;
using selmelia.Core.SelmeliaBox.Contracts;
using selmelia.Core.Messages;
using selmelia.Core.Model;
using selmelia.Core.Model.Diagram;
using selmelia.Core.Resources;
using selmelia.Core.Services;
using selmelia.Core.ViewModels.Settings;
using selmelia.Core.ViewModels.ThresholdViewModels;
using selmelia.Core.ViewModels.Vehicle;
using selmelia.Data.Contracts;
using selmelia.Data.Entities;
using EntityFrameworkCore.DbContextScope;
using Microsoft.EntityFrameworkCore;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace selmelia.Core.ViewModels
{
    public class DiagramsViewModel : TabViewModel
    {
        private readonly ISelmeliaBoxService _selmeliaBoxService;
        private readonly IVehicleDataRepository _vehicleDataRepository;
        private readonly IDbContextScopeFactory _scopeFactory;
        private readonly IAlertService _alertService;
        /// <summary>
        /// Subscription tokens are kept in fields because the MvvmCross messenger keeps a
        /// subscription alive only while its token is referenced; without them the handlers could
        /// stop firing.
        /// </summary>
        private MvxSubscriptionToken _selmeliaBoxChangedMessageToken,
            _selmeliaBoxSensorConfigChangedMessageToken,
            _unitTypeChangedMessageToken;
        private IMvxCommand<DiagramBarModel> _showSensorDetailsCommand;
        private List<DiagramCurveModel> _curveDiagrams = new List<DiagramCurveModel>();
        private List<DiagramBarModel> _barDiagrams = new List<DiagramBarModel>();

        /// <summary>
        /// Created on first access and then cached, so bindings always get the same command
        /// instance.
        /// </summary>
        public IMvxCommand<DiagramBarModel> ShowSensorDetailsCommand => _showSensorDetailsCommand ?? (_showSensorDetailsCommand = new MvxAsyncCommand<DiagramBarModel>(ShowSensorDetails));

        /// <summary>
        /// Read live from the service with no backing field, so the view only sees a new value when
        /// HandleSelmeliaBoxChangedMessage raises its change notification.
        /// </summary>
        public bool ShowDemoModeHint => _selmeliaBoxService.IsDemoMode;

        public List<DiagramCurveModel> CurveDiagrams
        {
            get => _curveDiagrams;
            set => SetProperty(ref _curveDiagrams, value);
        }

        public List<DiagramBarModel> BarDiagrams
        {
            get => _barDiagrams;
            set => SetProperty(ref _barDiagrams, value);
        }

        public DiagramsViewModel(ISelmeliaBoxService selmeliaBoxService, IMvxMessenger messenger, IVehicleDataRepository vehicleDataRepository, IDbContextScopeFactory scopeFactory, IAlertService alertService)
        {
            _selmeliaBoxService = selmeliaBoxService;
            _vehicleDataRepository = vehicleDataRepository;
            _scopeFactory = scopeFactory;
            _alertService = alertService;
            // Handlers are dispatched on the main thread, so the list setters they reach raise
            // property changes on the UI thread.
            _selmeliaBoxChangedMessageToken = messenger.SubscribeOnMainThread<SelmeliaBoxChangedMessage>(HandleSelmeliaBoxChangedMessage);
            _selmeliaBoxSensorConfigChangedMessageToken = messenger.SubscribeOnMainThread<SelmeliaBoxSensorConfigChangedMessage>(HandleSelmeliaBoxSensorConfigChangedMessage);
            _unitTypeChangedMessageToken = messenger.SubscribeOnMainThread<UnitTypeChangedMessage>(HandleUnitTypeChangedMessage);

            TabId = "graph";
        }

        public override void Prepare()
        {
            base.Prepare();

            // Charts are built once here before the view shows; later rebuilds come only from the
            // message handlers.
            ReloadDiagrams();
        }

        private void ReloadDiagrams()
        {
            ReloadBarDiagrams();
            ReloadCurveDiagrams();
        }

        private void ReloadBarDiagrams()
        {
            // A missing box or sensor collection yields an empty list, so the view gets zero bars
            // and never a null; one bar model is made per bar sensor, in the box's sensor order.
            var sensors = (_selmeliaBoxService.CurrentBoxOrDemoBox?.Sensors?.OfType<IBarSensor>().ToList()) ?? new List<IBarSensor>();
            BarDiagrams = sensors.Select(s => new DiagramBarModel(s)).ToList();
        }

        private void ReloadCurveDiagrams()
        {
            // Panels are collected in a local list and assigned once at the end, so the view sees
            // a single replacement and never a half-built list.
            var newCurveDiagrams = new List<DiagramCurveModel>();

            var sensors = (_selmeliaBoxService.CurrentBoxOrDemoBox?.Sensors?.OfType<IDiagramSensor>().ToList()) ?? new List<IDiagramSensor>();

            // RPM
            var rpmSensor = sensors.FirstOrDefaultOfType<IDiagramSensor, RpmSensor>();
            if (rpmSensor != null)
                newCurveDiagrams.Add(new DiagramCurveModel(rpmSensor));

            // Lambda
            var lambdaSensor1 = sensors.FirstOrDefaultOfType<IDiagramSensor, Lambda1Sensor>();
            var lambdaSensor2 = sensors.FirstOrDefaultOfType<IDiagramSensor, Lambda2Sensor>();
            // A paired panel is added when either sensor exists, and the missing one is passed as
            // null; for example, a box with only Lambda2Sensor yields DiagramCurveModel(null,
            // lambdaSensor2).
            if (lambdaSensor1 != null || lambdaSensor2 != null)
                newCurveDiagrams.Add(new DiagramCurveModel(lambdaSensor1, lambdaSensor2));

            // CylinderHead Temperature
            var cylinderHeadTemperatureSensor1 = sensors.FirstOrDefaultOfType<IDiagramSensor, HighTemperature1Sensor>();
            var cylinderHeadTemperatureSensor2 = sensors.FirstOrDefaultOfType<IDiagramSensor, HighTemperature2Sensor>();
            if (cylinderHeadTemperatureSensor1 != null || cylinderHeadTemperatureSensor2 != null)
                newCurveDiagrams.Add(new DiagramCurveModel(cylinderHeadTemperatureSensor1, cylinderHeadTemperatureSensor2));

            // Oil Pressure 
            var oilPressure1 = sensors.FirstOrDefaultOfType<IDiagramSensor, OilPressure1Sensor>();
            var oilPressure2 = sensors.FirstOrDefaultOfType<IDiagramSensor, OilPressure2Sensor>();
            if (oilPressure1 != null || oilPressure2 != null)
                newCurveDiagrams.Add(new DiagramCurveModel(oilPressure1, oilPressure2));

            // Oil Temperature
            var oilTemperature1 = sensors.FirstOrDefaultOfType<IDiagramSensor, OilTemperature1Sensor>();
            var oilTemperature2 = sensors.FirstOrDefaultOfType<IDiagramSensor, OilTemperature2Sensor>();
            if (oilTemperature1 != null || oilTemperature2 != null)
                newCurveDiagrams.Add(new DiagramCurveModel(oilTemperature1, oilTemperature2));

            // Component and Coolant Temperature
            var sensor1 = sensors.FirstOrDefaultOfType<IDiagramSensor, ComponentTemperature1Sensor>();
            var sensor2 = sensors.FirstOrDefaultOfType<IDiagramSensor, ComponentTemperature2Sensor>();
            var coolantTemperature1 = sensors.FirstOrDefaultOfType<IDiagramSensor, CoolantTemperature1Sensor>();
            var coolantTemperature2 = sensors.FirstOrDefaultOfType<IDiagramSensor, CoolantTemperature2Sensor>();
            // Component and coolant temperatures share one panel of up to four curves, added when
            // any of the four is present.
            if (sensor1 != null || sensor2 != null || coolantTemperature1 != null || coolantTemperature2 != null)
                newCurveDiagrams.Add(new DiagramCurveModel(sensor1, sensor2, coolantTemperature1, coolantTemperature2));

            // GPS Speed
            var gpsSpeedSensor = sensors.FirstOrDefaultOfType<IDiagramSensor, GpsSpeedSensor>();
            // Unlike the other panels, this test scans the sensor list itself rather than checking
            // the lookup result for null.
            if (sensors.Any(x => x is GpsSpeedSensor))
            newCurveDiagrams.Add(new DiagramCurveModel(gpsSpeedSensor));

            // Voltage
            var voltageExternalSensor = sensors.FirstOrDefaultOfType<IDiagramSensor, VoltageExternalSensor>();
            var voltageInternalSensor = sensors.FirstOrDefaultOfType<IDiagramSensor, VoltageInternalSensor>();
            if (voltageExternalSensor != null || voltageInternalSensor != null)
                newCurveDiagrams.Add(new DiagramCurveModel(voltageExternalSensor, voltageInternalSensor));

            // The panel order is fixed by the sequence above: RPM, lambda, cylinder head, oil
            // pressure, oil temperature, component and coolant, GPS speed, voltage.
            CurveDiagrams = newCurveDiagrams;
        }

        private async Task ShowSensorDetails(DiagramBarModel barModel)
        {
            // A read-only scope, joined to any existing one, wraps both the load and the
            // navigation and is disposed only after Navigate completes.
            using (_scopeFactory.CreateReadOnly(DbContextScopeOption.JoinExisting))
            {
                // With no vehicle selected the tap does nothing and shows no toast.
                if (!Helpers.Settings.CurrentVehicleId.HasValue)
                    return;

                var currentVehicle = await _vehicleDataRepository.GetVehicleAsync(Helpers.Settings.CurrentVehicleId.Value);
                // Only sensors whose type is editable and equal to the tapped bar's type qualify;
                // if the vehicle has several, the first match wins.
                var sensor = currentVehicle.Sensors.FirstOrDefault(s => s.SensorType.IsEditable() && s.SensorType == barModel.SensorType);
                if (sensor == null)
                {
                    // A bar with no editable configured sensor on the current vehicle gets a hint
                    // toast instead of navigation.
                    _alertService.ShowToast(Strings.SensorClickToConfigHint);
                    return;
                }

                // Only the sensor's database Id is handed to the settings page.
                var navigationParameters = new SensorSettingsDetailViewModel.NavigationParameters()
                {
                    Id = sensor.Id
                };

                await App.NavigationService.Navigate<SensorSettingsDetailViewModel, SensorSettingsDetailViewModel.NavigationParameters>(navigationParameters);
            }
        }

        private void HandleSelmeliaBoxChangedMessage(SelmeliaBoxChangedMessage obj)
        {
            // The demo-mode hint is refreshed first because a box change can switch between a real
            // box and the demo box.
            RaisePropertyChanged(() => ShowDemoModeHint);
            ReloadDiagrams();
        }

        private void HandleUnitTypeChangedMessage(UnitTypeChangedMessage msg)
        {
            // Unit and sensor-config changes get the same full rebuild as a box change, but leave
            // the demo hint untouched.
            ReloadDiagrams();
        }

        private void HandleSelmeliaBoxSensorConfigChangedMessage(SelmeliaBoxSensorConfigChangedMessage message)
        {
            ReloadDiagrams();
        }
    }
}
