/*
 * Replays lists of demo values on background tasks. Each method calls a callback for selected
 * entries and loops back to the start until the token is cancelled. The numeric variant waits 100
 * ms per entry and skips a value equal to the last one delivered in the same pass. The coordinate
 * variant waits 200 ms per entry and delivers every selected entry. Both copy the list into an
 * array once the task runs.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using selmelia.Core.Bluetooth.Definitions.Characteristics.Bases;
using selmelia.Core.Bluetooth.Definitions.Sensors.Bases;
using selmelia.Core.Bluetooth.Definitions.Sensors.Values;

namespace selmelia.Core.SelmeliaBox.Fake
{
    public static class DemoSensorSensorUpdatesExtension
    {
        /// <summary>
        /// Replays demoValues in an endless loop on a background task, one entry every 100 ms,
        /// until the token is cancelled. Only every step-th index is used; with 3, indexes
        /// 0, 3, 6 and so on. Zero throws on the modulo inside the task.
        /// </summary>
        public static void RunSensorValueUpdates<TDefinition>(this SingleValueSensor<TDefinition> sensor, Action<double> updateValue, System.Collections.Generic.List<double> demoValues, int step, System.Threading.CancellationToken token) where TDefinition : CharacteristicDefinition
        {
            // Returning early on an empty list keeps the while loop from spinning with no delay at
            // all.
            if (demoValues.Any() == false) return;

            Task.Run(async () =>
            {
                var values = demoValues.ToArray();
                var count = values.Length;

                while (true)
                {
                    // Reset on each pass, so the first selected value of every pass is delivered
                    // even if it equals the last value of the previous pass.
                    double? lastValue = null;
                    for (var i = 0; i < count; i++)
                    {
                        if (token.IsCancellationRequested)
                        {
                            break;
                        }
                        // Cancelling during the delay throws OperationCanceledException, which
                        // ends the task as cancelled instead of reaching the break.
                        await Task.Delay(TimeSpan.FromMilliseconds(100d), token).ConfigureAwait(false); // time to get values.
                        if (i % step == 0)
                        {
                            var currentValue = values[i];
                            // With values 5, 5, 7 and step 1, updateValue is called with 5 and
                            // then 7.
                            if (lastValue.HasValue == false || lastValue.Value.Equals(currentValue) == false)
                            {
                                updateValue(currentValue);
                                lastValue = currentValue;
                            }
                        }
                    }

                    if (token.IsCancellationRequested)
                    {
                        break;
                    }
                }
            }, token);
        }

        public static void RunSensorValuesUpdates<TDefinition>(this ValueSensor<TDefinition, CoordinateValue> sensor, Action<CoordinateValue> updateValue, System.Collections.Generic.List<CoordinateValue> demoValues, int step, System.Threading.CancellationToken token) where TDefinition : CharacteristicDefinition
        {
            // Returning early on an empty list prevents a tight loop with no delay.
            if (demoValues.Any() == false) return;

            Task.Run(async () =>
            {
                var values = demoValues.ToArray();
                var count = values.Length;

                while (true)
                {
                    for (var i = 0; i < count; i++)
                    {
                        if (token.IsCancellationRequested)
                        {
                            break;
                        }

                        // One pass of 10 coordinates with step 1 takes about 2 seconds. Skipped
                        // indexes still wait their delay.
                        await Task.Delay(TimeSpan.FromMilliseconds(200d), token).ConfigureAwait(false); // time to get values.
                        // Step must be nonzero. With step 2 and 5 entries, indexes 0, 2 and 4 are
                        // sent.
                        if (i % step == 0)
                        {
                            // There is no duplicate check here, unlike the numeric variant, so
                            // repeated coordinates are all delivered.
                            updateValue(values[i]);
                        }
                    }

                    if (token.IsCancellationRequested)
                    {
                        break;
                    }
                }
            }, token);
        }
    }
}
