/*
 * Runs a first start end to end through StartHost: onboarding with a failed login and then a good
 * one, a second run of the setup that must add nothing twice, and then the live tab and the sensor
 * values decoded from the fake box's characteristics. StartHost shares its state statically:
 * Resolve, Screen and Presenter reach the running app, and the host returned by Start is disposed
 * at the end of the test. The last step pushes a notification on one characteristic and reads the
 * changed value straight back.
 */
using System.Linq;
using System.Threading.Tasks;
using EntityFrameworkCore.DbContextScope;
using Microsoft.EntityFrameworkCore;
using selmelia.Core.Bluetooth.Definitions.Sensors;
using selmelia.Core.Contracts;
using selmelia.Core.Resources;
using selmelia.Core.SelmeliaBox.Contracts;
using selmelia.Core.Services;
using selmelia.Core.ViewModels;
using selmelia.Core.ViewModels.Settings;
using selmelia.Data;
using selmelia.Data.Entities;
using selmelia.Tests.Core;
using Xunit;

namespace selmelia.Tests.Start
{
    /// <summary>
    /// The collection is shared with the other Core test classes, so xUnit runs them one after
    /// another rather than in parallel over StartHost's static state.
    /// </summary>
    [Collection("Core")]
    public class FirstStartTests
    {
        [Fact]
        public async Task FirstStart_Setup_Onboarding_Login_Box_Vehicle_Sensors_MainScreenWithLiveValues()
        {
            using var host = StartHost.Start();

            // The callback gets the login view model and must leave it logged in; OnboardAsync
            // then returns the main view model.
            var main = await host.OnboardAsync(async login =>
            {
                login.Mail = host.Api.Email;
                // A wrong password (the right one plus "x") must set the LoginFailed error and
                // keep the login screen as the presenter's current view.
                login.Pw = host.Api.Password + "x";
                await login.LoginCommand.ExecuteAsync();
                Assert.Equal(Strings.LoginFailed, login.PasswordErrorText);
                Assert.IsType<LoginViewModel>(StartHost.Presenter.Current);

                login.Pw = host.Api.Password;
                await login.LoginCommand.ExecuteAsync();
            });

            // the start migrated the database, stored the seed data and imported the makes; running it again adds nothing twice
            await StartHost.Resolve<ISetupService>().Setup();
            using (StartHost.Resolve<IDbContextScopeFactory>().CreateReadOnly())
            {
                var db = StartHost.Resolve<IAmbientDbContextLocator>().Get<SelmeliaDbContext>();
                // After the second Setup call the config count still equals the initial array's
                // length and there is exactly one demo vehicle, so the repeated run stored no
                // duplicates.
                Assert.Equal(SensorConfig.InitialSensorConfigs.Length, await db.SensorConfigs.CountAsync());
                Assert.Equal(1, await db.Vehicles.CountAsync(v => v.IsDemoEntry));
            }
            var makes = await StartHost.Resolve<IMakesService>().ListMakes();
            Assert.Contains(makes, m => m.Name == "Audi" && m.Models.Any(x => x.Name == "A4"));
            // The distinct name count equals the total count only if no make was imported twice.
            Assert.Equal(makes.Count, makes.Select(m => m.Name).Distinct().Count());

            main.BottomNavigationItemSelectedCommand.Execute("live");
            // Screen waits until the live view model is the current screen before its instruments
            // are read.
            var live = await StartHost.Screen<LiveViewModel>();
            Assert.Contains(live.BigAnalogInstruments, i => i.Sensor is OilTemperature1Sensor s && s.Value.Value == 90);

            // the box's characteristic bytes as sensor values: 1 serial number and alarm state, 2 the sensors behind the ids
            var box = StartHost.Resolve<ISelmeliaBoxService>().CurrentBox;
            // Single throws unless the box has exactly one sensor of the type, so each type used
            // below must appear once.
            T Sensor<T>() => box.Sensors.OfType<T>().Single();
            Assert.Equal(FakeBox.Serial, box.DataBox.SerialNumber);
            Assert.True(box.IsAlarmActivated);
            Assert.Equal(589830, Sensor<OilTemperature1Sensor>().SensorId);
            Assert.Equal(1572865, Sensor<Lambda1Sensor>().SensorId);
            Assert.Equal(8 + 7, box.Sensors.Count);
            // Every sensor must report connected; the type name is the message when one does not.
            Assert.All(box.Sensors, s => Assert.True(s.IsConnected, s.GetType().Name));

            // The trailing numbers name the characteristic a group of values comes from, as in the
            // comment above; the third argument is the number of decimal places compared.
            Assert.Equal(1013.2, Sensor<Bme280PressureSensor>().Value.Value, 3);      // 5
            Assert.Equal(21.5, Sensor<Bme280TemperatureSensor>().Value.Value, 3);
            Assert.Equal(45.5, Sensor<Bme280HumiditySensor>().Value.Value, 3);
            Assert.Equal(31, Sensor<NrfTemperatureSensor>().Value.Value, 3);
            Assert.Equal(3.7, Sensor<VoltageInternalSensor>().Value.Value, 3);        // 6
            Assert.Equal(13.8, Sensor<VoltageExternalSensor>().Value.Value, 3);
            Assert.Equal(0.7869, Sensor<Lambda1Sensor>().Value.Value, 4);
            Assert.Equal(3.5, Sensor<OilPressure1Sensor>().Value.Value, 3);           // 8
            Assert.Equal(85, Sensor<CoolantTemperature1Sensor>().Value.Value, 3);
            // The expected value is computed as raw times 500 / 32767, so raw 100 gives about
            // 1.526 and raw -100 on Y about -1.526.
            Assert.Equal(100 / 32767d * 500, Sensor<GyroSensor>().Value.X, 3);       // 9
            Assert.Equal(-100 / 32767d * 500, Sensor<GyroSensor>().Value.Y, 3);
            Assert.Equal(48.7758, Sensor<GpsCoordinateSensor>().Value.Latitude, 4);
            Assert.Equal(9.1889, Sensor<GpsCoordinateSensor>().Value.Longitude, 4);
            Assert.Equal("88 km/h", Sensor<GpsSpeedSensor>().ValueText);
            Assert.Equal(1500, Sensor<RpmSensor>().Value.Value, 3);                   // 10: 4-stroke, 4 cylinders

            // a notification brings the new value
            host.Box.Characteristics[8].Notify(FakeBox.Bytes(22, (0, 3500, 2), (2, 1000, 2), (6, 850, 2)));
            // The notified pair at position 2 carries 1000 and shows as "100 °C" straight after
            // Notify, without any wait.
            Assert.Equal("100 °C", Sensor<OilTemperature1Sensor>().ValueText);
        }
    }
}
