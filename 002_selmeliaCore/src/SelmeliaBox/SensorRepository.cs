/*
 * Builds live sensor objects from stored sensor records for a vehicle, and creates the record
 * first when a Bluetooth sensor has none yet. GetOrCreateSensor finds the vehicle's record by
 * type, or builds one from that type's default config, and then passes it to GetSensor. GetSensor
 * picks a demo or a real sensor class from the vehicle's demo flag, checks the type, attaches a
 * config and, for RPM sensors, the vehicle. Real sensors that take a value cache get it from the
 * value service, and each public method opens its own database scope and saves it before it
 * returns.
 */
using EntityFrameworkCore.DbContextScope;
using selmelia.Core.Bluetooth;
using selmelia.Core.Bluetooth.Definitions.Sensors;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Core.SelmeliaBox.Contracts;
using selmelia.Core.Model.Sensor;
using selmelia.Core.Contracts;
using selmelia.Data.Contracts;
using selmelia.Data.Entities;
using selmelia.Contracts.Enums;
using System;
using System.Linq;
using System.Threading.Tasks;
using selmelia.Core.SelmeliaBox.Fake;
using SensorConfig = selmelia.Core.Model.Sensor.SensorConfig;

namespace selmelia.Core.SelmeliaBox
{
    /// <summary>
    /// Holds no mutable state of its own; every call works only through the three injected
    /// services.
    /// </summary>
    public class SensorRepository : ISensorRepository
    {
        /// <summary>
        /// Opens the database scope that each public method wraps its work in.
        /// </summary>
        private readonly IDbContextScopeFactory _scopeFactory;
        /// <summary>
        /// Builds the value caches that SensorFromDataSensor hands to real sensors.
        /// </summary>
        private readonly ISensorValueService _sensorValueService;
        /// <summary>
        /// Supplies default sensor configs per type and stores new sensor records.
        /// </summary>
        private readonly IVehicleDataRepository _vehicleDataRepository;

        public SensorRepository(
            IDbContextScopeFactory scopeFactory, 
            ISensorValueService sensorValueService, 
            IVehicleDataRepository vehicleDataRepository)
        {
            _scopeFactory = scopeFactory;
            _sensorValueService = sensorValueService;
            _vehicleDataRepository = vehicleDataRepository;
        }

        /// <summary>
        /// dataSensor must not be null; dataVehicle is read for its demo flag and, for RPM sensors,
        /// handed to the sensor.
        /// </summary>
        public async Task<ISensor> GetSensor(Sensor dataSensor, Vehicle dataVehicle)
        {
            if (dataSensor == null) throw new ArgumentNullException(nameof(dataSensor));
            using var scope = _scopeFactory.Create();

            // Demo vehicles get fake sensors that need no value cache; all other vehicles get real
            // sensors, which may fetch a cache from the value service.
            var sensor = dataVehicle.IsDemoEntry 
                ? await DemoSensorFromDataSensor(dataSensor)
                : await SensorFromDataSensor(dataSensor);

            // Guards the two switch tables below: if a branch built a sensor of a different type
            // than the record, the call fails here rather than pairing a record with the wrong
            // model.
            if (dataSensor.SensorType != sensor.SensorType) throw new ArgumentException("Check SensorForDataSensor!!!");
            // The config is built after the type check, so it always belongs to a sensor of the
            // record's own type.
            sensor.SensorConfig = CreateSensorConfig(sensor, dataSensor);

            // Only RPM sensors receive the vehicle; no other sensor type is given it.
            if (sensor is RpmSensor rpmSensor) rpmSensor.SetVehicle(dataVehicle);
            await scope.SaveChangesAsync();
            return sensor;
        }
        
        /// <summary>
        /// Matches the Bluetooth sensor to a stored record by sensor type only; its SensorId is
        /// used only when a new record must be created.
        /// </summary>
        public async Task<ISensor> GetOrCreateSensor(BluetoothSensor bluetoothSensor, Vehicle dataVehicle)
        {
            using var scope = _scopeFactory.Create();
            var dataSensor = LoadDataSensor(dataVehicle, bluetoothSensor.SensorType);
            // A vehicle with no record of this type gets one built from the default config for
            // that type.
            if (dataSensor == null)
            {
                dataSensor = await CreateDataSensor(dataVehicle, bluetoothSensor.SensorId, bluetoothSensor.SensorType);
            }

            // The new record is saved before GetSensor runs, and GetSensor opens a scope of its
            // own.
            await scope.SaveChangesAsync();
            return await GetSensor(dataSensor, dataVehicle);
        }

        /// <summary>
        /// Returns the vehicle's first sensor of the given type, or null if it has none, so a
        /// second record of the same type is never found here. A null vehicle throws
        /// ArgumentNullException.
        /// </summary>
        private Sensor LoadDataSensor(Vehicle dataVehicle, SensorTypeOption sensorType)
        {
            if (dataVehicle == null) throw new ArgumentNullException(nameof(dataVehicle));
            var sensor = dataVehicle.Sensors.FirstOrDefault(s => s.SensorType == sensorType);

            return sensor;
        }

        /// <summary>
        /// The record keeps the given id, which may be null, but takes its type and limits from the
        /// fetched config rather than from the sensorType argument.
        /// </summary>
        public async Task<Sensor> CreateDataSensor(Vehicle dataVehicle, int? sensorId, SensorTypeOption sensorType)
        {
            using var scope = _scopeFactory.Create();
            var sensorConfig = await _vehicleDataRepository.GetSensorConfigBySensorTypeAsync(sensorType);
            var sensor = new Sensor
            {
                SensorId = sensorId,
                SensorType = sensorConfig.SensorType,
                MinValue = sensorConfig.MinValue,
                MaxValue = sensorConfig.MaxValue,
                CautionMax = sensorConfig.CautionMax ?? sensorConfig.MaxValue,
                CautionMin = sensorConfig.CautionMin ?? sensorConfig.MinValue,
                YellowRange = sensorConfig.YellowRange
            };

            // The record is only handed to the repository here; the save on the next step commits
            // it.
            await _vehicleDataRepository.AddSensorAsync(dataVehicle, sensor, sensorConfig);

            await scope.SaveChangesAsync();
            return sensor;
        }

        /// <summary>
        /// Analog instrument sensors get the analog config variant and every other sensor gets the
        /// plain one; both are built from the record's stored config and the record itself.
        /// </summary>
        private SensorConfig CreateSensorConfig(ISensor sensor, Sensor dataSensor)
        {
            if (sensor is IAnalogInstrumentSensor)
            {
                return new AnalogSensorConfig(dataSensor.SensorConfig, dataSensor);
            }
            return new SensorConfig(dataSensor.SensorConfig, dataSensor);
        }

        /// <summary>
        /// Every mapped type needs a SensorId and throws ArgumentNullException without one, and any
        /// type not listed yields a null sensor. No async work happens here, so the result is
        /// wrapped in a completed task.
        /// </summary>
        private Task<ISensor> DemoSensorFromDataSensor(Sensor dataSensor)
        {
            ISensor result = dataSensor.SensorType switch
            {
                SensorTypeOption.GpsSpeed => new DemoGpsSpeedSensor(dataSensor.SensorId ?? throw new ArgumentNullException()),
                SensorTypeOption.CoolantTemperature1 => new DemoCoolantTemperatureSensor(dataSensor.SensorId ?? throw new ArgumentNullException()),
                SensorTypeOption.Temperature2 => new DemoComponentTemperature(dataSensor.SensorId ?? throw new ArgumentNullException()),
                SensorTypeOption.OilTemperature1 => new DemoOilTemperatureSensor(dataSensor.SensorId ?? throw new ArgumentNullException()),
                SensorTypeOption.OilPressure1 => new DemoOilPressureSensor(dataSensor.SensorId ?? throw new ArgumentNullException()),
                SensorTypeOption.GpsCoordinates => new DemoGpsCoordinateSensor(dataSensor.SensorId ?? throw new ArgumentNullException()),
                SensorTypeOption.Rpm => new DemoRpmSensor(dataSensor.SensorId ?? throw new ArgumentNullException()),
                _ => null
            };

            return Task.FromResult(result);
        }
        
        /// <summary>
        /// Battery voltage, the Bme280 pressure and humidity sensors, the Nrf temperature sensor,
        /// the gyro and the accelerometer take no arguments. External voltage and the first
        /// external temperature take only a value cache, and every other mapped type needs both the
        /// SensorId and a cache.
        /// </summary>
        private async Task<ISensor> SensorFromDataSensor(Sensor sensor)
        {
            try
            {
                // GpsCoordinates is the only type whose cache uses GpsCoordinateSensor's entry
                // factory, while all the others use SingleValueSensor's. An unmapped type throws
                // ArgumentException directly, which the catch below does not intercept.
                return sensor.SensorType switch
                {
                    SensorTypeOption.VoltageBattery => new VoltageInternalSensor(),
                    SensorTypeOption.VoltageExternal => new VoltageExternalSensor(await _sensorValueService.CreateCache(sensor, SingleValueSensor.CreateValueEntry)),
                    SensorTypeOption.Temperature1External => new Bme280TemperatureSensor(await _sensorValueService.CreateCache(sensor, SingleValueSensor.CreateValueEntry)),
                    SensorTypeOption.Pressure1External => new Bme280PressureSensor(),
                    SensorTypeOption.Temperature1Internal => new Bme280HumiditySensor(),
                    SensorTypeOption.Temperature2Internal => new NrfTemperatureSensor(),
                    SensorTypeOption.OilTemperature1 =>
                        new OilTemperature1Sensor(sensor.SensorId ?? throw new ArgumentNullException(),
                            await _sensorValueService.CreateCache(sensor, SingleValueSensor.CreateValueEntry)),
                    SensorTypeOption.OilTemperature2 =>
                        new OilTemperature2Sensor(sensor.SensorId ?? throw new ArgumentNullException(),
                            await _sensorValueService.CreateCache(sensor, SingleValueSensor.CreateValueEntry)),
                    SensorTypeOption.OilPressure1 =>
                        new OilPressure1Sensor(sensor.SensorId ?? throw new ArgumentNullException(),
                            await _sensorValueService.CreateCache(sensor, SingleValueSensor.CreateValueEntry)),
                    SensorTypeOption.OilPressure2 =>
                        new OilPressure2Sensor(sensor.SensorId ?? throw new ArgumentNullException(),
                            await _sensorValueService.CreateCache(sensor, SingleValueSensor.CreateValueEntry)),
                    SensorTypeOption.Pressure2Internal =>
                        new CoolantPressureSensor(sensor.SensorId ?? throw new ArgumentNullException(),
                            await _sensorValueService.CreateCache(sensor, SingleValueSensor.CreateValueEntry)),
                    SensorTypeOption.CoolantTemperature1 =>
                        new CoolantTemperature1Sensor(sensor.SensorId ?? throw new ArgumentNullException(),
                            await _sensorValueService.CreateCache(sensor, SingleValueSensor.CreateValueEntry)),
                    SensorTypeOption.CoolantTemperature2 =>
                        new CoolantTemperature2Sensor(sensor.SensorId ?? throw new ArgumentNullException(),
                            await _sensorValueService.CreateCache(sensor, SingleValueSensor.CreateValueEntry)),
                    SensorTypeOption.Temperature3External =>
                        new IntakeTemperatureSensor(sensor.SensorId ?? throw new ArgumentNullException(),
                            await _sensorValueService.CreateCache(sensor, SingleValueSensor.CreateValueEntry)),
                    SensorTypeOption.Temperature2 =>
                        new ComponentTemperature1Sensor(sensor.SensorId ?? throw new ArgumentNullException(),
                            await _sensorValueService.CreateCache(sensor, SingleValueSensor.CreateValueEntry)),
                    SensorTypeOption.Temperature3 =>
                        new ComponentTemperature2Sensor(sensor.SensorId ?? throw new ArgumentNullException(),
                            await _sensorValueService.CreateCache(sensor, SingleValueSensor.CreateValueEntry)),
                    SensorTypeOption.Temperature4 =>
                        new HighTemperature1Sensor(sensor.SensorId ?? throw new ArgumentNullException(),
                            await _sensorValueService.CreateCache(sensor, SingleValueSensor.CreateValueEntry)),
                    SensorTypeOption.Temperature5 =>
                        new HighTemperature2Sensor(sensor.SensorId ?? throw new ArgumentNullException(),
                            await _sensorValueService.CreateCache(sensor, SingleValueSensor.CreateValueEntry)),
                    SensorTypeOption.O2Sensor1 =>
                        new Lambda1Sensor(sensor.SensorId ?? throw new ArgumentNullException(),
                            await _sensorValueService.CreateCache(sensor, SingleValueSensor.CreateValueEntry)),
                    SensorTypeOption.O2Sensor2 =>
                        new Lambda2Sensor(sensor.SensorId ?? throw new ArgumentNullException(),
                            await _sensorValueService.CreateCache(sensor, SingleValueSensor.CreateValueEntry)),
                    SensorTypeOption.GyroInternal => new GyroSensor(),
                    SensorTypeOption.AccelerometerInternal => new AccelerometerSensor(),
                    SensorTypeOption.Rpm =>
                        new RpmSensor(sensor.SensorId ?? throw new ArgumentNullException(),
                            await _sensorValueService.CreateCache(sensor, SingleValueSensor.CreateValueEntry)),
                    SensorTypeOption.IntakePressure =>
                        new IntakePressureSensor(sensor.SensorId ?? throw new ArgumentNullException(),
                            await _sensorValueService.CreateCache(sensor, SingleValueSensor.CreateValueEntry)),
                    SensorTypeOption.GpsSpeed => new GpsSpeedSensor(
                        sensor.SensorId ?? throw new ArgumentNullException(),
                        await _sensorValueService.CreateCache(sensor, SingleValueSensor.CreateValueEntry)),
                    SensorTypeOption.GpsCoordinates => new GpsCoordinateSensor(
                        sensor.SensorId ?? throw new ArgumentNullException(),
                        await _sensorValueService.CreateCache(sensor, GpsCoordinateSensor.CreateValueEntry)),
                    _ => throw new ArgumentException($"{sensor.SensorType} has no sensor model")
                };
            }
            catch (ArgumentNullException)
            {
                // Any ArgumentNullException raised inside the switch, whether from a missing
                // SensorId or from a cache call, is rethrown as this ArgumentException naming the
                // sensor type.
                throw new ArgumentException($"{sensor.SensorType} need an sensor id");
            }
        }
    }
}
