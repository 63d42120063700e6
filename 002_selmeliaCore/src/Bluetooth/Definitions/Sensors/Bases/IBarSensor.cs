/*
 * Exposes a sensor's nullable value, its display text, a change event and the colors for normal,
 * low-caution and high-caution display.
 */
using System;
using selmelia.Core.Model;

namespace selmelia.Core.Bluetooth.Definitions.Sensors.Bases
{
    public interface IBarSensor : ISensor
    {
        string ValueText { get; }
        event EventHandler ValueChanged;
        double? Value { get; }
        Color MinCautionColor { get; }
        Color Color { get; }
        Color MaxCautionColor { get; }
    }
}
