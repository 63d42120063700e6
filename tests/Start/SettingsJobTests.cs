/*
 * Walks the main screen's jobs (demo mode, vehicles, sensor settings, warnings, units, box) the
 * way a user reaches them: through tab selection and click commands, then Screen, Dialog, Tap and
 * Until from StartHost to wait for each step. Effects are checked in three places: the view
 * models, the database through Load, and the live box service. The fake box's characteristics are
 * rewritten or notified to simulate what the box reports, and OnWrite hooks capture what the app
 * sends. The Core collection runs these tests one after another, since they share StartHost's
 * static state.
 */
using System.Linq;
using System.Threading.Tasks;
using EntityFrameworkCore.DbContextScope;
using selmelia.Contracts.Enums;
using selmelia.Core.Enums;
using selmelia.Core.Bluetooth.Definitions.Sensors;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Core.Helpers;
using selmelia.Core.Resources;
using selmelia.Core.SelmeliaBox.Contracts;
using selmelia.Core.SelmeliaBox.Fake;
using selmelia.Core.ViewModels;
using selmelia.Core.ViewModels.Settings;
using selmelia.Core.ViewModels.Vehicle;
using selmelia.Data.Contracts;
using selmelia.Tests.Core;
using Xunit;
using static selmelia.Tests.Start.StartHost;

namespace selmelia.Tests.Start
{
    /// <summary>The jobs behind the main screen, from where the app leads to them.</summary>
    [Collection("Core")]
    public class SettingsJobTests
    {
        /// <summary>
        /// Selects the settings tab by its key and waits for its view model to be shown.
        /// </summary>
        private static async Task<AppSettings_ViewModel> SettingsTab(MainViewModel main)
        {
            main.BottomNavigationItemSelectedCommand.Execute("settings");
            return await Screen<AppSettings_ViewModel>();
        }

        /// <summary>Settings → sensors, the list loaded: the coolant sensor's entry.</summary>
        private static async Task<SensorSettingTeaserViewModel> CoolantSetting(MainViewModel main)
        {
            (await SettingsTab(main)).SensorsClickCommand.Execute();
            var list = await Screen<SensorSettingsViewModel>();
            await Until(() => list.Items.Any());
            // Single throws unless the list has exactly one coolant entry.
            return list.Items.Single(s => s.SensorType == SensorTypeOption.CoolantTemperature1);
        }

        /// <summary>
        /// The read-only scope stays open until the awaited load has finished, because the await
        /// sits inside the using.
        /// </summary>
        private static async Task<T> Load<T>(System.Func<IVehicleDataRepository, Task<T>> load)
        {
            using (Resolve<IDbContextScopeFactory>().CreateReadOnly())
                return await load(Resolve<IVehicleDataRepository>());
        }

        [Fact]
        public async Task DemoMode_BoxSearchCancelled_LiveShowsTheDemoValues()
        {
            using var host = StartHost.Start();
            (await BoxConnectAsync()).CancelCommand.Execute();
            var live = await Screen<LiveViewModel>(); // the main screen opens its live tab

            Assert.True(live.ShowDemoModeHint);
            // Cast throws if any sensor in the demo box is not an IDigitalSensor.
            var sensors = Resolve<ISelmeliaBoxService>().CurrentBoxOrDemoBox.Sensors.Cast<IDigitalSensor>().ToList();
            Assert.Equal(FakeSelmeliaBox.DefaultSensors().Count, sensors.Count);
            // Waits until no sensor's text begins with a minus sign after its leading spaces; the
            // last argument builds a list of each sensor's type name and text.
            await Until(() => sensors.All(s => !s.ValueText.TrimStart().StartsWith("-")), 10,
                () => string.Join(", ", sensors.Select(s => $"{s.GetType().Name}: {s.ValueText}")));
            // More than one value means the demo GPS track has moved on at least once.
            Assert.True(DemoGpsCoordinateSensor.ValueCount > 1);
            Assert.NotEmpty(live.DigitalInstruments);
            Assert.All(live.DigitalInstruments, i => Assert.DoesNotMatch("^ *-", i.ValueText));
        }

        [Fact]
        public async Task Vehicles_AddEditSelectDelete()
        {
            using var host = StartHost.Start();
            var main = await host.OnboardAsync();
            // .Value throws if onboarding left no current vehicle.
            var first = Settings.CurrentVehicleId.Value;
            (await SettingsTab(main)).CarSettingsClickCommand.Execute();
            var list = await Screen<VehiclesViewModel>();
            Assert.Equal(3, list.Items.Count); // the onboarded vehicle, add, demo

            // add: stroke and cylinders are required
            list.NavigateToDetailCommand.Execute(list.Items.OfType<AddVehicleTeaserModel>().Single());
            var add = await Screen<VehicleDetailViewModel>();
            (add.MakeTextHint, add.ModelTextHint) = ("duc", "monst"); // suggestions from the imported makes
            Assert.Equal(("Ducati", "Monster"), (add.MakeSuggestions.Single().Text, add.ModelSuggestions.Single().Text));
            (add.Name, add.Make, add.Model, add.Stroke) = ("Monster", "Ducati", "Monster", StrokeOption.Four);
            // Not awaited, because the invalid-input alert must be clicked first, which the next
            // line does.
            _ = add.SaveCommand.ExecuteAsync();
            (await Dialog(Strings.VehicleDetailNotValidTitle)).Click(0);
            add.Cylinder = 2;
            // With the cylinder count set, the save passes validation and returns to the vehicle
            // list.
            await add.SaveCommand.ExecuteAsync();
            await Screen<VehiclesViewModel>();
            await Until(() => list.Items.Count == 4);
            // The added vehicle is the only one that is neither the onboarded vehicle nor the
            // demo.
            var added = list.Items.OfType<VehicleTeaserModel>().Single(v => v.Id != first && !v.IsDemo);

            // edit
            list.NavigateToDetailCommand.Execute(added);
            var edit = await Screen<VehicleDetailViewModel>();
            await Until(() => edit.Make == "Ducati");
            Assert.Equal(2, edit.Cylinder);
            (edit.Stroke, edit.Combustion) = (StrokeOption.Two, CombustionOption.Diesel);
            await edit.SaveCommand.ExecuteAsync();
            // Reads the saved row back, so the check covers the database and not just the view
            // model.
            var vehicle = await Load(r => r.GetVehicleAsync(added.Id));
            Assert.Equal((StrokeOption.Two, CombustionOption.Diesel, "Monster", 2), (vehicle.Stroke, vehicle.Combustion, vehicle.Name, vehicle.Cylinder));

            // select: the demo vehicle ends the box connection; the onboarded one (on the box) connects to its box again
            await Screen<VehiclesViewModel>();
            var boxes = Resolve<ISelmeliaBoxService>();
            var demo = list.Items.OfType<VehicleTeaserModel>().Single(v => v.IsDemo);
            demo.SelectVehicleCommand.Execute();
            await Until(() => boxes.CurrentBox == null && Settings.CurrentVehicleId == demo.Id && boxes.IsDemoMode);
            await Until(() => boxes.CurrentBoxOrDemoBox.Sensors.OfType<IDigitalSensor>().All(s => !s.ValueText.TrimStart().StartsWith("-")), 10);
            list.Items.OfType<VehicleTeaserModel>().Single(v => v.Id == first).SelectVehicleCommand.Execute();
            // Reconnecting can take a while, so this wait is given 30 rather than the default.
            await Until(() => boxes.CurrentBox?.IsConnected == true && Settings.CurrentVehicleId == first, 30);
            Assert.Equal(FakeBox.Serial, (await Load(r => r.GetVehicleAsync(first))).LastBox.SerialNumber);

            // assign: the added vehicle (no box yet) is selected while the box is connected, the box now reading a sensor no
            // vehicle knows: the box is searched and picked, the user says which vehicle it is in, which gets the box and sensor
            var ids = Enumerable.Repeat((byte)0xFF, 36).ToArray();
            FakeBox.Bytes(3, (0, 262151, 3)).CopyTo(ids, 0);
            // With only this id in slot 0 and the other slots empty, the box reports a single
            // sensor that no stored vehicle knows.
            host.Box.Characteristics[2].Value = ids;
            list.Items.OfType<VehicleTeaserModel>().Single(v => v.Id == added.Id).SelectVehicleCommand.Execute();
            // The box search list comes up, and the test picks the box by its serial.
            await Tap(FakeBox.Serial);
            var select = await Screen<VehiclesSelectViewModel>();
            (await Dialog(Strings.VehicleNewSensorCongigHeading)).Click(0);
            await Until(() => select.Items.OfType<VehicleTeaserModel>().Any(v => v.Id == added.Id));
            select.Items.OfType<VehicleTeaserModel>().Single(v => v.Id == added.Id).SelectVehicleCommand.Execute();
            // .Result blocks inside the polled condition until the added vehicle's row has a
            // LastBox.
            await Until(() => boxes.CurrentBox?.IsConnected == true && Load(r => r.GetVehicleAsync(added.Id)).Result.LastBox != null, 30);
            var assigned = await Load(r => r.GetVehicleAsync(added.Id));
            // The sensor with a SensorId must carry the id written into slot 0 above.
            Assert.Equal((FakeBox.Serial, 262151), (assigned.LastBox.SerialNumber, assigned.Sensors.Single(x => x.SensorId.HasValue).SensorId));

            // delete (after a yes); the current vehicle falls back to one with a box or the demo
            list.NavigateToDetailCommand.Execute(added);
            var delete = await Screen<VehicleDetailViewModel>();
            delete.DeleteCommand.Execute();
            (await Dialog(Strings.AlertDeleteVehicleTitle)).Click(1);
            // The list is back to the onboarded vehicle, the add entry and the demo.
            await Until(() => list.Items.Count == 3 && Settings.CurrentVehicleId == demo.Id);
            Assert.Null(await Load(r => r.GetVehicleAsync(added.Id)));
        }

        [Fact]
        public async Task SensorSettings_ListDetailSavedResetDeleted()
        {
            using var host = StartHost.Start();
            var coolant = await CoolantSetting(await host.OnboardAsync());

            coolant.NavigateToDetailCommand.Execute();
            var vm = await Screen<SensorSettingsDetailViewModel>();
            // The factory values, in the order ValueMax, ValueMin, CautionMin, CautionMax.
            Assert.Equal((180d, -20d, 0d, 100d), (vm.ValueMax, vm.ValueMin, vm.CautionMin, vm.CautionMax));
            (vm.ValueMax, vm.CautionMin, vm.CautionMax, vm.SensorNamedByUser) = (150, -10, 95, "Radiator");
            await ((MvvmCross.Commands.IMvxAsyncCommand)vm.SaveCommand).ExecuteAsync();
            var saved = await Load(r => r.GetSensorAsync(coolant.Id));
            Assert.Equal((150d, -10d, 95d, "Radiator"), (saved.MaxValue, saved.CautionMin, saved.CautionMax, saved.SensorNamedByUser));
            var live = Resolve<ISelmeliaBoxService>().CurrentBox.Sensors.OfType<CoolantTemperature1Sensor>().Single();
            // Compared to 6 decimal places, so floating-point noise in the stored limit does not
            // fail the test.
            Assert.Equal(95, live.SensorConfig.CautionMax, 6); // the running sensor takes the new limit

            // reset to the factory values, also from a minimum above the factory maximum
            coolant.NavigateToDetailCommand.Execute();
            vm = await Screen<SensorSettingsDetailViewModel>();
            (vm.ValueMax, vm.ValueMin) = (250, 200);
            await ((MvvmCross.Commands.IMvxAsyncCommand)vm.FactorySettingsCommand).ExecuteAsync();
            await ((MvvmCross.Commands.IMvxAsyncCommand)vm.SaveCommand).ExecuteAsync();
            saved = await Load(r => r.GetSensorAsync(coolant.Id));
            // The reset restores maximum 180 and caution 0..100, and empties the user's name for
            // the sensor.
            Assert.Equal((180d, 0d, 100d, ""), (saved.MaxValue, saved.CautionMin, saved.CautionMax, saved.SensorNamedByUser));

            // a sensor the box reports is not deleted; once the box no longer reports it, it is (after a yes)
            Assert.False(vm.DeleteCommand.CanExecute(null));
            // An all-0xFF id list means the box now reports no sensors.
            host.Box.Characteristics[2].Notify(Enumerable.Repeat((byte)0xFF, 36).ToArray());
            coolant.NavigateToDetailCommand.Execute();
            vm = await Screen<SensorSettingsDetailViewModel>();
            // The detail screen picks up the box's new list with a delay, so the test waits for
            // delete to become available.
            await Until(() => vm.DeleteCommand.CanExecute(null));
            vm.DeleteCommand.Execute();
            (await Dialog(Strings.SettingsSensorDetailDeleteAlertTitle)).Click(1);
            // Polls the database until the row is gone.
            await Until(() => Load(r => r.GetSensorAsync(coolant.Id)).Result == null);
        }

        [Fact]
        public async Task Warnings_SettingsAndSound_ValuePastItsLimitRaisesTheCaution()
        {
            using var host = StartHost.Start();
            var main = await host.OnboardAsync();
            // After onboarding, the presenter shows the live tab; the coolant instrument is taken
            // from it to check its caution flag later.
            var instrument = ((LiveViewModel)Presenter.Current).DigitalInstruments.Single(i => i.SensorType == SensorTypeOption.CoolantTemperature1);
            // Started now so that the five-second window runs alongside the settings steps below;
            // the extra 200 ms is margin.
            var settled = Task.Delay(5200); // no caution in the first 5 s after the first value
            (await SettingsTab(main)).WarningSettingsClickCommand.Execute();
            var warnings = await Screen<SettingsWarningViewModel>();
            warnings.SwitchVibrate = false;
            Assert.False(Settings.Vibration);
            // Set back on so that the caution further down comes with vibration.
            warnings.SwitchVibrate = true;
            Assert.Equal("Alarm", warnings.InAppSoundName); // the first ringtone, while none is chosen

            warnings.SelectNotificationSoundCommand.Execute();
            var sounds = await Screen<SoundSelectionViewModel>();
            Assert.Equal(new[] { "Alarm", "Beep", "Chime", "Ring" }, sounds.Sounds.Select(s => s.Sound.Name));
            // Index 2 is Chime in the order checked just above.
            await sounds.SoundSelectedCommand.ExecuteAsync(sounds.Sounds[2]);
            Assert.Equal(("Chime", true), (Settings.SelectedNotificationSound, sounds.Sounds[2].IsSelected));
            await Resolve<MvvmCross.Navigation.IMvxNavigationService>().Close(sounds);
            Assert.Equal("Chime", (await Screen<SettingsWarningViewModel>()).NotificationSoundName);

            // coolant 85 °C, caution limits 0..100: 110 °C raises the alert (with sound and vibration), 95 °C ends the caution
            var coolant = Resolve<ISelmeliaBoxService>().CurrentBox.Sensors.OfType<CoolantTemperature1Sensor>().Single();
            Assert.False(coolant.IsCaution);
            // Builds a characteristic 8 payload with the other fields as in FakeBox's default and
            // coolant in tenths at offset 6; for example, 1100 becomes 0x04, 0x4C, which is 110.0
            // °C.
            byte[] Coolant(int tenths) => FakeBox.Bytes(22, (0, 3500, 2), (2, 900, 2), (6, tenths, 2));
            host.Box.Characteristics[8].Notify(Coolant(1050)); // past the limit in the first 5 s: the alert comes with the next value after them
            await settled;
            host.Box.Characteristics[8].Notify(Coolant(1100));
            Assert.Equal((CautionOption.TooHigh, true), (coolant.Caution, instrument.IsCaution)); // the instrument shows it with the value
            (await Dialog(Strings.CautionAlertTitle)).Click(0);
            // 95.0 °C lies inside the 0..100 caution range, so the caution ends.
            host.Box.Characteristics[8].Notify(Coolant(950));
            Assert.False(coolant.IsCaution);

            // the user leaves the app (its activity is paused and stopped): a notification with the chosen sound instead
            var activity = Resolve<MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>().Activity;
            activity.MoveToState(1);
            host.Box.Characteristics[8].Notify(Coolant(1100));
            Assert.True(coolant.IsCaution);
            await Until(() => Android.App.NotificationManager.Posted.Any(n => n.Title == Strings.CautionServiceAttentionTitle));
            Assert.Equal("content://media/alarm/3", Android.App.NotificationManager.Posted.Last(n => n.Title == Strings.CautionServiceAttentionTitle).Sound.ToString()); // Chime: row 3, after "Beep" twice
            // While the activity is paused, no in-app caution alert is shown; only the
            // notification is.
            Assert.DoesNotContain(AndroidX.AppCompat.App.AlertDialog.Showing, d => d.Title == Strings.CautionAlertTitle);
            activity.MoveToState(3);

            // with no activity left (the app's screens are gone) a toast ends at once
            var top = (MvvmCross.Platforms.Android.MvxAndroidCurrentTopActivity)Resolve<MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>();
            top.Activity = null;
            await Resolve<selmelia.Core.Alerts.Contracts.IAlertService>().Show(selmelia.Core.Alerts.Alert<bool>.CreateNotification(Strings.Saved));
            // Restored so that the later steps of this test have an activity again.
            top.Activity = activity;

            // a jump of more than 30 °C waits a second; a reading back at 110 °C before then drops it
            host.Box.Characteristics[8].Notify(Coolant(1500));
            host.Box.Characteristics[8].Notify(Coolant(1100));
            // Longer than the one-second hold, so a dropped 150 °C would already show if it had
            // been kept.
            await Task.Delay(1300);
            Assert.Equal(110, coolant.Value);
        }

        [Fact]
        public async Task Units_ImperialSaved_LiveValuesConverted_SensorLimitsShownAndKept()
        {
            using var host = StartHost.Start();
            // Cloned so that the box's default list is not changed in place; offset 30 is slot 10
            // of the twelve.
            var ids = (byte[])host.Box.Characteristics[2].Value.Clone(); // and a high-temperature sensor at 205 °C
            FakeBox.Bytes(3, (0, 1835009, 3)).CopyTo(ids, 30);
            host.Box.Characteristics[2].Value = ids;
            // Offset 14 carries 2050 tenths, that is 205 °C, for the added high-temperature
            // sensor.
            host.Box.Characteristics[8].Value = FakeBox.Bytes(22, (0, 3500, 2), (2, 900, 2), (6, 850, 2), (14, 2050, 2));
            var main = await host.OnboardAsync();
            (await SettingsTab(main)).UnitsSettingsClickCommand.Execute();
            var units = await Screen<UnitSettingsViewModel>();
            Assert.True(units.CheckedSi);
            // Checking Other clears CheckedSi and stores the Other unit setting.
            units.CheckedOther = true;
            Assert.Equal((UnitTypeOption.Other, false), (Settings.Unit, units.CheckedSi));

            main.BottomNavigationItemSelectedCommand.Execute("live");
            var live = await Screen<LiveViewModel>();
            Assert.Contains(live.DigitalInstruments, i => i.ValueText == "194 °F");
            var sensors = Resolve<ISelmeliaBoxService>().CurrentBox.Sensors;
            Assert.Equal("55 mi/mph", sensors.OfType<GpsSpeedSensor>().Single().ValueText);
            Assert.Equal("15 psi", sensors.OfType<Bme280PressureSensor>().Single().ValueText);
            // 205 °C × 9 / 5 + 32 = 401 °F.
            Assert.Equal("401 °F", sensors.OfType<HighTemperature1Sensor>().Single().ValueText);

            // coolant limits in °F (caution 0..100 °C); leaving the screen keeps them
            var coolant = await CoolantSetting(main);
            coolant.NavigateToDetailCommand.Execute();
            var vm = await Screen<SensorSettingsDetailViewModel>();
            // The stored °C limits shown in °F: 180 → 356, 0 → 32, 100 → 212.
            Assert.Equal((356d, 32d, 212d), (vm.ValueMax, vm.CautionMin, vm.CautionMax));
            await Resolve<MvvmCross.Navigation.IMvxNavigationService>().Close(vm);
            await Task.Delay(500); // the save on leaving
            var saved = await Load(r => r.GetSensorAsync(coolant.Id));
            // Rounded because converting °C to °F and back leaves floating-point error in the
            // saved values.
            Assert.Equal((180d, 0d, 100d), (System.Math.Round(saved.MaxValue, 6), System.Math.Round(saved.CautionMin, 6), System.Math.Round(saved.CautionMax, 6)));
        }

        [Fact]
        public async Task DemoMode_DiagramsAndMapGetTheDemoValues()
        {
            using var host = StartHost.Start();
            (await BoxConnectAsync()).CancelCommand.Execute();
            // The main activity's view model drives the tab selection, since this test skips
            // onboarding.
            var main = ((selmelia.Droid.Activities.MainView)Resolve<MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>().Activity).ViewModel;
            await Screen<LiveViewModel>();
            main.BottomNavigationItemSelectedCommand.Execute("graph");
            var diagrams = await Screen<DiagramsViewModel>();
            Assert.True(diagrams.ShowDemoModeHint);
            Assert.NotEmpty(diagrams.CurveDiagrams);
            Assert.NotEmpty(diagrams.BarDiagrams);
            // Every curve must have more than one value, and no bar's text may begin with a minus
            // sign.
            await Until(() => diagrams.CurveDiagrams.SelectMany(c => c.DataSeries).All(d => d.ValuesSince(null, true).Count > 1)
                && diagrams.BarDiagrams.All(b => !b.ValueText.TrimStart().StartsWith("-")), 10);

            // demo mode shows the offline map with the demo GPS track
            main.BottomNavigationItemSelectedCommand.Execute("map");
            var map = (await Screen<MapViewModel>()).OfflineMapModel;
            Assert.True(map.ShowDemoModeHint);
            await Until(() => map.Coordinates.Count > 1 && !map.GpsIsNotAvailable, 10);
            // The current GPS coordinate is the newest point of the track.
            Assert.Equal(map.Coordinates.Last(), map.GpsCoordinate);
        }

        [Fact]
        public async Task Box_RenameSaved_Shutdown_ConnectionsSwitch()
        {
            using var host = StartHost.Start();
            var main = await host.OnboardAsync();
            var settings = await SettingsTab(main);
            settings.BoxSettingsClickCommand.Execute();
            var box = await Screen<BoxViewModel>();
            box.Name = "Garage";
            await ((MvvmCross.Commands.IMvxAsyncCommand)box.SaveCommand).ExecuteAsync();
            var boxes = Resolve<ISelmeliaBoxService>();
            // The new name must reach both the database row and the connected box's in-memory
            // data.
            Assert.Equal(("Garage", "Garage"), ((await Load(r => r.GetBoxAsync(box.Id))).Name, boxes.CurrentBox.DataBox.Name));

            // shutdown (after an Ok): byte 19 of characteristic 1 set to 0xCD
            settings.BoxSettingsClickCommand.Execute();
            box = await Screen<BoxViewModel>();
            byte[] written = null;
            // Captures the last bytes the app writes to characteristic 1.
            host.Box.Characteristics[1].OnWrite = b => written = b;
            box.ShutdownBoxCommand.Execute();
            (await Dialog(Strings.SettingsBoxShutdownAlertTitle)).Click(0);
            await Until(() => written != null);
            Assert.Equal(0xCD, written[19]);

            // the connections switch ends the box connection and connects again
            await Resolve<MvvmCross.Navigation.IMvxNavigationService>().Close(box);
            (await SettingsTab(main)).ConnectionsSettingsClickCommand.Execute();
            var connections = await Screen<SettingsConnectionsViewModel>();
            Assert.True(connections.IsConnectedToBox);
            connections.IsConnectedToBox = false;
            await Until(() => boxes.CurrentBox?.IsConnected != true);
            connections.IsConnectedToBox = true;
            // Turning the connection back on goes through the box search, where the box is picked
            // by its serial.
            await Tap(FakeBox.Serial);
            await Until(() => boxes.CurrentBox?.IsConnected == true && connections.IsConnectedToBox, 30);
        }
    }
}
