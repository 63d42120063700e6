/*
 * Polls a DataSerie every 200 ms while enabled and pushes new points into a chart series owned by
 * a subclass. Subclasses report the time of their last point and add or remove entries. When a
 * poll brings no data, the last real value is added again at the current time as a placeholder.
 * The next poll removes that placeholder, so the line keeps reaching up to now. Setting UpdateData
 * to true starts the loop, and setting it to false cancels it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace selmelia.Core.Model.Diagram
{
    public abstract class TimedDataSerieSource : IDisposable
    {
        private const int UpdateDelay = 200;
        private CancellationTokenSource _tokenSource;
        private readonly DataSerie _dataSerie;
        /// <summary>
        /// True while the final entry in the subclass's series is a placeholder rather than real
        /// data.
        /// </summary>
        private bool _lastValueIsPlaceholder;
        private double? _lastValue;

        protected TimedDataSerieSource(DataSerie dataSerie)
        {
            _dataSerie = dataSerie;
        }

        protected abstract DateTime? GetLastTimeUpdated();
        protected abstract void AddEntriesToDataSeries(List<DiagramValueEntry> entries);
        protected abstract void RemoveLastEntryFromDataSeries();

        public bool UpdateData
        {
            // Reports false both before any start and after a stop, since StopUpdates clears the
            // source.
            get => _tokenSource?.IsCancellationRequested == false;
            set
            {
                if (value)
                {
                    StartUpdates();
                }
                else StopUpdates();
            }
        }

        private async void StartUpdates()
        {
            // A start while a loop is already running is ignored, so only one loop polls at a
            // time.
            if (_tokenSource != null)
                return;
            _tokenSource = new CancellationTokenSource();
            var token = _tokenSource.Token;
            do
            {
                await Task.Delay(UpdateDelay);
                // The token is checked after the delay so that a stop during the wait skips the
                // pending update.
                if (token.IsCancellationRequested)
                    break;
                UpdateDiagramData();
            } while (!token.IsCancellationRequested);
        }

        private void StopUpdates()
        {
            _tokenSource?.Cancel();
            // Clearing the field lets a later start create a fresh loop. The old loop keeps its
            // own token and ends at its next check.
            _tokenSource = null;
        }

        private void UpdateDiagramData()
        {
            var since = GetLastTimeUpdated()?.AddMilliseconds(50);
            // With no points yet, since is null. The request is then flagged as initial and covers
            // the last four hours of UTC time.
            var isInitial = since == null;
            // The placeholder is removed before fetching, so new real points follow only real
            // data.
            if (_lastValueIsPlaceholder)
            {
                RemoveLastEntryFromDataSeries();
                _lastValueIsPlaceholder = false;
            }
            var newEntries = _dataSerie.ValuesSince(since ?? DateTime.UtcNow.Add(TimeSpan.FromHours(4).Negate()), isInitial);

            if (newEntries == null)
                return;

            if (newEntries.Any())
            {
                AddEntriesToDataSeries(newEntries);
                // Save the last added value for next placeholder
                _lastValue = newEntries.LastOrDefault()?.Value;
            }
            else
            {
                // Add last value to simulate value indefinitely unchanged
                if (_lastValue != null)
                {
                    var newLastEntry = _lastValue.Value;
                    _lastValueIsPlaceholder = true;
                    AddEntriesToDataSeries(new List<DiagramValueEntry>
                    {
                        new DiagramValueEntry
                        {
                            Time = DateTime.Now,
                            Value = newLastEntry
                        }
                    });
                }
            }
        }

        public void Dispose()
        {
            _tokenSource?.Cancel();
            _tokenSource?.Dispose();
        }
    }
}
