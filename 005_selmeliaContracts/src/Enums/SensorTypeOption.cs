/*
 * Gives each stored sensor number its names: every group starts with a member holding an explicit
 * value and adds aliases equal to it, so all names in a group are the same value. One member of
 * each tagged group carries EnumSensorTypeOptionsAttribute, and EnumSensorTypeOptionsAttribute.Get
 * finds it by value, so any alias gets its group's category. Numbers 1 to 28 are written out; from
 * 40 and from 70 the values count up implicitly, so member order there fixes the numbers. Because
 * names overlap, code and storage must rely on the value, not on a member's name.
 */
using selmelia.Contracts.Attributes;

namespace selmelia.Contracts.Enums
{
    /// <summary>
    /// Sensor kinds, stored as INTEGER: keep the numbers. Each kind of the seed table
    /// (SensorConfig.InitialSensorConfigs) comes first, followed by the names the box models, the
    /// box id slots, the unit/limit lists and the API mapping give the same kind.
    /// </summary>
    public enum SensorTypeOption
    {
        /// <summary>
        /// Also default(SensorTypeOption), so an unset field reads as NoSensor; it has no
        /// attribute, so Get returns None for it.
        /// </summary>
        NoSensor = 0,

        /// <summary>
        /// C# attaches an attribute to one field only, here MurphyPressure; the aliases below still
        /// get its category because Get matches by value.
        /// </summary>
        [EnumSensorTypeOptions(CategorySensorTypeOption.Rotation)]
        MurphyPressure = 1,
        /// <summary>
        /// Each alias is its own field with value 1; ToString or Enum.GetName for 1 may return any
        /// of these names, so store and compare numbers, not names.
        /// </summary>
        Rpm = MurphyPressure, RPM = MurphyPressure, RPMAnalog = MurphyPressure, RPMDigital = MurphyPressure,
        MpuPressure = MurphyPressure, VehicleRev = MurphyPressure, VehicleSensor = MurphyPressure,
        IgnitionKWComparer = MurphyPressure,

        [EnumSensorTypeOptions(CategorySensorTypeOption.Temperature)]
        TempFromThermistor = 2,
        OilTemperature1 = TempFromThermistor, OilTemperature = TempFromThermistor, OilTemperature1Sensor = TempFromThermistor,
        PhTemp = TempFromThermistor, VehicleOilTemp = TempFromThermistor,

        /// <summary>
        /// Groups 3 and 5 are Oilpressure, while 20 uses the separate OilPressureBar category.
        /// </summary>
        [EnumSensorTypeOptions(CategorySensorTypeOption.Oilpressure)]
        Pressure100PSI = 3,
        OilPressure1 = Pressure100PSI, OilPressure1Analog = Pressure100PSI, OilPressureSensor = Pressure100PSI,
        OrpTemp = Pressure100PSI, FuelPressure = Pressure100PSI, VehicleOilPressure = Pressure100PSI,

        [EnumSensorTypeOptions(CategorySensorTypeOption.Temperature)]
        CrankSensorTempFromThermistor = 4,
        OilTemperature2 = CrankSensorTempFromThermistor, OilTemperature2Sensor = CrankSensorTempFromThermistor,
        DosisRate = CrankSensorTempFromThermistor, FuelTemperature = CrankSensorTempFromThermistor, VehicleOilTemp2 = CrankSensorTempFromThermistor,

        [EnumSensorTypeOptions(CategorySensorTypeOption.Oilpressure)]
        CrankSensorPressure = 5,
        OilPressure2 = CrankSensorPressure, OilPressure2Analog = CrankSensorPressure, OilPressure2Sensor = CrankSensorPressure,
        MpuAcceleration = CrankSensorPressure, EnginePressure = CrankSensorPressure, VehicleOilPressure2 = CrankSensorPressure,

        [EnumSensorTypeOptions(CategorySensorTypeOption.Temperature)]
        CrankValue = 6,
        CoolantTemperature1 = CrankValue, CoolantTemperatureSensor = CrankValue, ChlorineTemp = CrankValue,
        CoolantTemperature = CrankValue, VehicleFuelConsum = CrankValue,

        [EnumSensorTypeOptions(CategorySensorTypeOption.Temperature)]
        CrankValueFloat = 7,
        CoolantTemperature2 = CrankValueFloat, CoolantTemperature2Sensor = CrankValueFloat, DeapDetection = CrankValueFloat,
        WaterTemperature = CrankValueFloat, VehicleFuelConsum2 = CrankValueFloat,

        [EnumSensorTypeOptions(CategorySensorTypeOption.Level)]
        ThrottlePosition = 8,
        /// <summary>
        /// Gps here is 8, while GPS in the next group is 9; they differ only in letter case, so
        /// parsing with ignoreCase can't tell them apart.
        /// </summary>
        GpsSpeed = ThrottlePosition, Gps = ThrottlePosition, AnalogSignalSensor = ThrottlePosition,
        DistanceWaterTemperature = ThrottlePosition, Speed = ThrottlePosition, VehicleSpeed = ThrottlePosition,

        /// <summary>
        /// No attribute on this group or on 10, 11, 21 and 23 to 27, so Get returns None for all of
        /// them.
        /// </summary>
        LambdaFactor = 9,
        GpsCoordinates = LambdaFactor, GpsCoordinate = LambdaFactor, PositionSensor = LambdaFactor,
        DistanceVolume = LambdaFactor, GPS = LambdaFactor, VehicleGps = LambdaFactor,

        CrankLambdaFactor = 10,
        /// <summary>
        /// GpsLongitude is 10 and GpsLatitude 11, each the single alias of its group.
        /// </summary>
        GpsLongitude = CrankLambdaFactor,

        CrankLambdaExhaust = 11,
        GpsLatitude = CrankLambdaExhaust,

        [EnumSensorTypeOptions(CategorySensorTypeOption.Temperature)]
        CrankExhaustTemperature = 12,
        Temperature2 = CrankExhaustTemperature, ComponentTemperature1 = CrankExhaustTemperature, PressureSensor = CrankExhaustTemperature,
        DeapLevel = CrankExhaustTemperature, BatteryTemperature = CrankExhaustTemperature, VehicleCompression = CrankExhaustTemperature,

        [EnumSensorTypeOptions(CategorySensorTypeOption.Temperature)]
        ExhaustTemperature = 13,
        Temperature3 = ExhaustTemperature, ComponentTemperature2 = ExhaustTemperature, PressureSensor2 = ExhaustTemperature,
        EatLostImpulses = ExhaustTemperature, EngineTemperature = ExhaustTemperature, VehicleCompression2 = ExhaustTemperature,

        [EnumSensorTypeOptions(CategorySensorTypeOption.Adblue)]
        LambdaSample = 14,
        O2Sensor1 = LambdaSample, Lambda1Analog = LambdaSample, Lambda1Sensor = LambdaSample,
        GsmPower = LambdaSample, Lambda = LambdaSample, VehicleLambda = LambdaSample,

        [EnumSensorTypeOptions(CategorySensorTypeOption.Adblue)]
        CrankLambdaSample = 15,
        O2Sensor2 = CrankLambdaSample, Lambda2Analog = CrankLambdaSample, Lambda2Sensor = CrankLambdaSample,
        /// <summary>
        /// GpsHeight is 15 and shares the Adblue category of LambdaSample's group; GPS_Height
        /// further down is a different kind, 87.
        /// </summary>
        GpsHeight = CrankLambdaSample, FuelLambda = CrankLambdaSample, VehicleLambda2 = CrankLambdaSample,

        [EnumSensorTypeOptions(CategorySensorTypeOption.Temperature)]
        Exhaust = 16,
        Temperature4 = Exhaust, HighTemperature = Exhaust, HighTempSensor = Exhaust,
        SdSize = Exhaust, RearBrakeTemperature = Exhaust, VehicleExhaust = Exhaust,

        [EnumSensorTypeOptions(CategorySensorTypeOption.Temperature)]
        CrankExhaustMagnitude = 17,
        Temperature5 = CrankExhaustMagnitude, HighTemperature2 = CrankExhaustMagnitude, HighTempSensor2 = CrankExhaustMagnitude,
        PowerInput = CrankExhaustMagnitude, FrontBrakeTemperature = CrankExhaustMagnitude, VehicleExhaust2 = CrankExhaustMagnitude,

        /// <summary>
        /// 18 and 19 are both Voltage and all their aliases are untagged, so VoltageExternal gets
        /// Voltage through VarOutput0_20V.
        /// </summary>
        [EnumSensorTypeOptions(CategorySensorTypeOption.Voltage)]
        VarOutput0_6V = 18,
        VoltageBattery = VarOutput0_6V, Voltage = VarOutput0_6V, InternalVoltage = VarOutput0_6V,

        [EnumSensorTypeOptions(CategorySensorTypeOption.Voltage)]
        VarOutput0_20V = 19,
        VoltageExternal = VarOutput0_20V, InputVoltage = VarOutput0_20V, VehicleVoltage = VarOutput0_20V,

        [EnumSensorTypeOptions(CategorySensorTypeOption.OilPressureBar)]
        Pressure0_10kPa = 20,
        Pressure2Internal = Pressure0_10kPa, CoolantPressure = Pressure0_10kPa, CoolantPressure1Sensor = Pressure0_10kPa,
        ManifoldPressure = Pressure0_10kPa,

        FuelLevel = 21,
        Temperature2Internal = FuelLevel, NrfTemperature = FuelLevel, OutletWaterTemperature = FuelLevel,

        [EnumSensorTypeOptions(CategorySensorTypeOption.Temperature)]
        InclinationX = 22,
        Temperature3External = InclinationX, IntakeTemperature = InclinationX, IntakeAirTemperature = InclinationX,

        Current = 23,
        Pressure1External = Current, Pressure = Current, StaticPressure = Current,

        TemperatureContinuous = 24,
        Temperature1External = TemperatureContinuous, Temperature = TemperatureContinuous, AmbientTemperature = TemperatureContinuous,

        VarOutput0_100 = 25,
        Temperature1Internal = VarOutput0_100, Humidity = VarOutput0_100,

        Var32KResistivity = 26,
        GyroInternal = Var32KResistivity, Gyro = Var32KResistivity, Gyroscope = Var32KResistivity,

        Vehicle12VPower = 27,
        AccelerometerInternal = Vehicle12VPower, Acceleration = Vehicle12VPower, Accelerometer = Vehicle12VPower,

        /// <summary>
        /// 28 is the last explicit value of the seeded groups; 29 to 39 name nothing.
        /// </summary>
        [EnumSensorTypeOptions(CategorySensorTypeOption.Pressure)]
        UnprocessedInput1_000 = 28,
        IntakePressure = UnprocessedInput1_000, AmbientPressure = UnprocessedInput1_000,

        // Kinds with no seed entry.
        Magnetometer = 40,
        /// <summary>
        /// Implicit values count on from Magnetometer's 40: Throttle 41, DynamicPressure 42, up to
        /// EngineRotationsSensorTracker 57; inserting or moving a member shifts every later number
        /// and changes what stored integers mean.
        /// </summary>
        Throttle,
        DynamicPressure,
        MilesTransmitter,
        I1,
        AngularVelocity,
        MpuTempHum,
        PhOrp,
        Chlorine,
        MpuTilt,
        DeapFake,
        Deap,
        Eat,
        Distance,
        Gsm,
        Sd,
        Power,
        EngineRotationsSensorTracker,

        /// <summary>
        /// Numbering restarts at 70, leaving 58 to 69 unnamed; this block runs from
        /// TO_VehicleSpeedBike 70 to Impact_MaxImpactForceSumZ 91, so a member appended at the end
        /// gets 92.
        /// </summary>
        TO_VehicleSpeedBike = 70,
        TO_EngineHour,
        TO_EngineTime,
        TO_Temperature1_Brake,
        TO_Temperature2_Brake,
        TO_Temperature3_FrontSuspension,
        TO_Temperature4_RearSuspension,
        TO_Temperature5_FrontWheel,
        TO_Temperature6_RearWheel,
        TO_Temperature7_Chain,
        /// <summary>
        /// TO_Humidity1_Helmet is 80: the seven temperatures after TO_EngineTime 72 take 73 to 79.
        /// </summary>
        TO_Humidity1_Helmet,
        TO_Humidity2_Jacket,
        TO_Humidity3_Pants,
        TO_Humidity4_Gloves,
        TO_Humidity5_FrontWheel,
        TO_Humidity6_RearWheel,
        /// <summary>
        /// GPS_Speed is 86, not GpsSpeed (8): the underscore makes a distinct name and a distinct
        /// kind.
        /// </summary>
        GPS_Speed,
        GPS_Height,
        GPS_GpsVisualization,
        GPS_Distance,
        Impact_CurrentImpactForceSumZ,
        Impact_MaxImpactForceSumZ
    }
}
