/*
 * Wraps one diagram sensor as a plotted series. The creator sets the display metadata. A query
 * reads the sensor's recorded values since a given time and converts them to the unit system
 * chosen in Settings.
 */
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Core.Enums;
using selmelia.Core.Extensions;
using selmelia.Core.Helpers;
using selmelia.Core.Resources;
using selmelia.Contracts.Enums;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace selmelia.Core.Model.Diagram
{
    public class DataSerie : MvxNotifyPropertyChanged
    {
        private readonly IDiagramSensor _sensor;
        private readonly SensorTypeOption _sensorType;
        public DataSerie(IDiagramSensor sensor)
        {
            _sensor = sensor;
            // The sensor type is read once here, and every later unit conversion in ValuesSince
            // uses this stored value.
            _sensorType = sensor.SensorType;
        }
        public string Name { get; set; }
        public Color Color { get; set; }
        public string YAxisId { get; set; }
        public int CautionMax { get; set; }
        public int CautionMin { get; set; }

        public List<DiagramValueEntry> ValuesSince(DateTime? since, bool isInitial)
        {
            var diagramValues = _sensor.ValuesSince(since, isInitial);

            // In SI the values are copied unchanged into new entries. In any other setting each
            // value goes through ToOther for the stored sensor type. Settings.Unit is read on
            // every call, and each call builds a new list of new entries.
            return Settings.Unit == UnitTypeOption.SI
                ? diagramValues
                    .Select(e => new DiagramValueEntry
                    {
                        Time = e.Time,
                        Value = e.Value
                    })
                    .ToList()
                : diagramValues
                    .Select(e => new DiagramValueEntry
                    {
                        Time = e.Time,
                        Value = e.Value.ToOther(_sensorType)
                    })
                    .ToList();
        }
    }
}
