/*
 * Loads demo sensor readings from JSON files embedded in this assembly, either as a list of
 * numbers or as a list of coordinate values. Both methods build the resource name the same way
 * from the sensor type. Both return an empty list when no such resource exists, and otherwise
 * deserialize the whole stream with Json.NET. The logger comes from the MvvmCross IoC container at
 * construction, so that container must be set up before an instance is created.
 */
using selmelia.Contracts.Enums;
using MvvmCross.Logging;
using MvvmCross;
using Newtonsoft.Json;
using System.IO;
using System.Reflection;

namespace selmelia.Core.Helpers
{
    public class DemoSensorValuesImport
    {
        private readonly IMvxLog _log;
        public DemoSensorValuesImport()
        {
            var log = Mvx.IoCProvider.Resolve<IMvxLogProvider>();
            _log = log.GetLogFor<DemoSensorValuesImport>();
        }

        public System.Collections.Generic.List<double> ImportSensorValues(SensorTypeOption sensor)
        {
            _log.Trace($"Start import of DemoSensorValues {sensor} from json");
            // The resource name comes from the enum name, for example
            // selmelia.Core.Resources.RPMDigital.json for Rpm (ToString gives RPMDigital, its number's name). Renaming an enum member breaks
            // the lookup.
            string resourceName = $"selmelia.Core.Resources.{sensor}.json";

            var assembly = GetType().Assembly;
            var stream = assembly.GetManifestResourceStream(resourceName);

            // A missing resource gives an empty list rather than an exception, so callers cannot
            // tell "no file" apart from "file with an empty array".
            if (stream == null)
            {
                return new System.Collections.Generic.List<double>();
            }

            // Disposing the reader chain also disposes the resource stream, so nothing stays open
            // after the return.
            using (var reader = new StreamReader(stream))
            {
                using (var textReader = new JsonTextReader(reader))
                {
                    // A resource whose JSON is the literal null makes Deserialize return null, so
                    // a caller can get null here as well as an empty list.
                    var result = new JsonSerializer().Deserialize<System.Collections.Generic.List<double>>(textReader);
                    _log.Trace($"Imported demoSensorValues {sensor} from json");
                    return result;
                }
            }
        }

        public System.Collections.Generic.List<Bluetooth.Definitions.Sensors.Values.CoordinateValue> ImportSensorValueArray(SensorTypeOption sensor)
        {
            _log.Trace($"Start import of DemoSensorValues {sensor} from json");
            // This is the same name as in ImportSensorValues, so one resource serves one sensor
            // type, and its JSON shape must match whichever method reads it.
            string resourceName = $"selmelia.Core.Resources.{sensor}.json";

            var assembly = GetType().Assembly;
            var stream = assembly.GetManifestResourceStream(resourceName);

            if (stream == null)
            {
                return new System.Collections.Generic.List<Bluetooth.Definitions.Sensors.Values.CoordinateValue>();
            }

            using (var reader = new StreamReader(stream))
            {
                using (var textReader = new JsonTextReader(reader))
                {
                    var result = new JsonSerializer().Deserialize<System.Collections.Generic.List<Bluetooth.Definitions.Sensors.Values.CoordinateValue>>(textReader);
                    _log.Trace($"Imported demoSensorValues {sensor} from json");
                    return result;
                }
            }
        }

    }
}
