/*
 * Builds the model for one time-based curve diagram. Each public constructor takes a fixed group
 * of sensors of one kind, gives each sensor a color, and passes the group to CreateYAxis.
 * CreateYAxis drops null sensors, labels and sizes the single left Y axis, and appends one
 * DataSerie per sensor to DataSeries. Every public constructor first runs the private one through
 * this(), so XAxis and the empty DataSeries list exist before CreateYAxis adds to them. Axis
 * limits and caution thresholds are converted to the Settings unit system once, at construction.
 */
using selmelia.Core.Bluetooth.Definitions.Sensors;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Core.Enums;
using selmelia.Core.Extensions;
using selmelia.Core.Helpers;
using selmelia.Core.Resources;
using selmelia.Contracts.Enums;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.ViewModels;

namespace selmelia.Core.Model.Diagram
{
    public class DiagramCurveModel : MvxNotifyPropertyChanged
    {

        /// <summary>
        /// Pairs a sensor with the color its series is drawn in. It is used only as input to
        /// CreateYAxis.
        /// </summary>
        private class SensorDescription
        {
            public IDiagramSensor Sensor { get; set; }
            public Color Color { get; set; }
        }

        /// <summary>
        /// Runs before every public constructor body. It sets the X axis title and creates the list
        /// that CreateYAxis fills.
        /// </summary>
        private DiagramCurveModel()
        {
            XAxis = new XAxis()
            {
                AxisTitle = Strings.DiagramCurveXAxisTitle
            };
            DataSeries = new List<DataSerie>();
        }
        public DiagramCurveModel(RpmSensor rpmSensor) : this()
        {
            // Builds a single series. If the sensor's type is RPMDigital, the axis label becomes
            // the RPM digital unit string.
            YAxisLeft = CreateYAxis("axisLeft", new List<SensorDescription>() {
                new SensorDescription () {Sensor = rpmSensor, Color = Color.SteelBlue4 }
                });


        }
        /// <summary>
        /// A sensor passed as null is dropped by CreateYAxis, so this and the other paired
        /// constructors work with one sensor of the pair. At least one sensor must be non-null,
        /// because First, Min and Max then run on the filtered list.
        /// </summary>
        public DiagramCurveModel(Lambda1Sensor lambda1Sensor, Lambda2Sensor lambda2Sensor) : this()
        {
            YAxisLeft = CreateYAxis("axisLeft", new List<SensorDescription>() {
                new SensorDescription () {Sensor = lambda1Sensor, Color = Color.DarkGoldenRod4 },
                new SensorDescription () {Sensor = lambda2Sensor, Color = Color.SlateBlue4 }
                });


        }
        public DiagramCurveModel(HighTemperature1Sensor highTemperature1Sensor, HighTemperature2Sensor highTemperature2Sensor) : this()
        {
            YAxisLeft = CreateYAxis("axisLeft", new List<SensorDescription>() {
                new SensorDescription () {Sensor = highTemperature1Sensor, Color = Color.DarkGoldenRod4 },
                new SensorDescription () {Sensor = highTemperature2Sensor, Color = Color.SlateBlue4 }
                });


        }
        public DiagramCurveModel(OilPressure1Sensor oilPressure1Sensor, OilPressure2Sensor oilPressure2Sensor) : this()
        {
            YAxisLeft = CreateYAxis("axisLeft", new List<SensorDescription>() {
                new SensorDescription () {Sensor = oilPressure1Sensor, Color = Color.DarkGoldenRod4 },
                new SensorDescription () {Sensor = oilPressure2Sensor, Color = Color.SlateBlue4 }
                });


        }
        public DiagramCurveModel(OilTemperature1Sensor oilTemperature1Sensor, OilTemperature2Sensor oilTemperature2Sensor) : this()
        {
            YAxisLeft = CreateYAxis("axisLeft", new List<SensorDescription>() {
                new SensorDescription () {Sensor = oilTemperature1Sensor, Color = Color.DarkGoldenRod4 },
                new SensorDescription () {Sensor = oilTemperature2Sensor, Color = Color.SlateBlue4 }
                });


        }
        /// <summary>
        /// Four temperature series share one axis. The label is taken from the first non-null
        /// sensor's type only.
        /// </summary>
        public DiagramCurveModel(
            ComponentTemperature1Sensor componentTemperature1Sensor,
            ComponentTemperature2Sensor componentTemperature2Sensor,
            CoolantTemperature1Sensor coolantTemperature1Sensor,
            CoolantTemperature2Sensor coolantTemperature2Sensor) : this()
        {
            YAxisLeft = CreateYAxis("axisLeft", new List<SensorDescription>() {
                new SensorDescription () {Sensor = componentTemperature1Sensor, Color = Color.DodgerBlue4 },
                new SensorDescription () {Sensor = componentTemperature2Sensor, Color = Color.GoldenRod4 },
                new SensorDescription () {Sensor = coolantTemperature1Sensor, Color = Color.Kaki4 },
                new SensorDescription () {Sensor = coolantTemperature2Sensor, Color = Color.Chartreuse4 }
                });


        }
        public DiagramCurveModel(GpsSpeedSensor gpsSpeedSensor) : this()
        {
            YAxisLeft = CreateYAxis("axisLeft", new List<SensorDescription>() {
                new SensorDescription () {Sensor = gpsSpeedSensor, Color = Color.SlateBlue4 }
                });


        }
        public DiagramCurveModel(VoltageExternalSensor voltageExternalSensor, VoltageInternalSensor voltageInternalSensor) : this()
        {
            YAxisLeft = CreateYAxis("axisLeft", new List<SensorDescription>() {
                new SensorDescription () {Sensor = voltageExternalSensor, Color = Color.DarkGoldenRod4 },
                new SensorDescription () {Sensor = voltageInternalSensor, Color = Color.SlateBlue4 }
                });


        }

        public XAxis XAxis { get; }
        public YAxis YAxisLeft { get; }

        public List<DataSerie> DataSeries { get; }

        /// <summary>
        /// Besides returning the axis, this appends one series per remaining sensor to DataSeries,
        /// each tagged with axisId. It therefore depends on the private constructor having created
        /// the list.
        /// </summary>
        private YAxis CreateYAxis(string axisId, List<SensorDescription> sensorDescriptions)
        {
            // Nulls are removed first so that First, Min and Max see only real sensors. If every
            // sensor is null, those calls throw.
            sensorDescriptions = sensorDescriptions.Where(s => s.Sensor != null).ToList();
            string axisLabel;
            // If any sensor is RPMDigital, the RPM digital unit label is used instead of the first
            // sensor's unit text.
            if (sensorDescriptions.Exists(x => x.Sensor.SensorType == SensorTypeOption.RPMDigital))
            {
                axisLabel = Strings.UnitRPMDigital;
            }
            else
            {
                axisLabel = sensorDescriptions.First().Sensor.SensorType.UnitText(Settings.Unit);
            }
            // The visible limit spans all sensors' padded ranges. For example, 0..110 and -10..150
            // give Min -10 and Max 150.
            var axisRanges = sensorDescriptions
                    .Select(d => d.Sensor)
                    .Select(GetAxisRange)
                    .ToList();

            var yAxis = new YAxis()
            {
                AxisTitle = axisLabel,
                AxisId = axisId,
                AxisVisibleRangeLimit = new DoubleRange()
                {
                    Min = axisRanges.Min(r => r.Min),
                    Max = axisRanges.Max(r => r.Max),
                }
            };

            foreach (var sensorDescription in sensorDescriptions)
            {
                // The name falls back to the type's display string when the user-given name is
                // null or empty. Caution limits are converted like the axis, then cut toward zero
                // by the int cast, so 12.7 becomes 12.
                DataSeries.Add(new DataSerie(sensorDescription.Sensor)
                {
                    Name = string.IsNullOrEmpty(sensorDescription.Sensor.SensorConfig.SensorNamedByUser) ? sensorDescription.Sensor.SensorType.ToDisplayString() : sensorDescription.Sensor.SensorConfig.SensorNamedByUser,
                    Color = sensorDescription.Color,
                    CautionMax = (int)sensorDescription.Sensor.SensorConfig.CautionMax.ToOtherIfNeeded(sensorDescription.Sensor.SensorType),
                    CautionMin = (int)sensorDescription.Sensor.SensorConfig.CautionMin.ToOtherIfNeeded(sensorDescription.Sensor.SensorType),
                    YAxisId = axisId
                });
            }

            return yAxis;
        }

        /// <summary>
        /// Pads the configured min and max by the category's IncrementLowRange, or by zero if the
        /// category has no entry, then converts to the current unit. A min within 0.001 of zero is
        /// kept unpadded. With increment 10, a 0..100 sensor gives 0..110 and a 20..100 sensor
        /// gives 10..110.
        /// </summary>
        private static DoubleRange GetAxisRange(IDiagramSensor sensor)
        {
            double increment = 0;

            if (SensorConfigurationDetail.All.TryGetValue(sensor.Category, out var result))
            {
                increment = result.IncrementLowRange;
            }

            var min = sensor.SensorConfig.MinValue;
            return new DoubleRange()
            {
                Min = (System.Math.Abs(min) < 0.001 ? min : min - increment).ToOtherIfNeeded(sensor.SensorType),
                Max = (sensor.SensorConfig.MaxValue + increment).ToOtherIfNeeded(sensor.SensorType)
            };
        }
    }
}
