/*
 * Supplies chart entries since an optional time, with a flag for the first load, plus a value
 * text.
 */
using System;
using System.Collections.Generic;
using selmelia.Core.Model.Diagram;

namespace selmelia.Core.Bluetooth.Definitions.Sensors.Bases
{
    public interface IDiagramSensor : ICautionSensor
    {
        List<DiagramValueEntry> ValuesSince(DateTime? date, bool isInitial);

        string ValueText { get; }
    }
}
