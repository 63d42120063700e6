/*
 * Polls a raw value cache for coordinate readings on a repeating loop and hands each new batch to
 * the subclass through AddCoordinates. Setting UpdateData to true starts a loop that calls
 * LoadData and then waits 200 ms until its token is cancelled. Setting it false cancels the loop
 * and drops the token, so a later true starts a fresh loop. The first read covers the past 30
 * minutes, and later reads start from the last time a batch arrived.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using selmelia.Core.Bluetooth.Definitions.Sensors.Values;
using selmelia.Core.SelmeliaBox.SensorValues.Cache;
using selmelia.Core.Model;

namespace selmelia.Core.ViewModels
{
    public abstract class CoordinatesTimedSource : IDisposable
    {
        private const int UpdateDelay = 200;

        private CancellationTokenSource _tokenSource;
        private DateTime? _lastUpdatedTime;

        protected abstract void AddCoordinates(List<Coordinate> coordinates);

        private readonly List<Coordinate> _coordinates = new List<Coordinate>();

        protected CoordinatesTimedSource(RawValueCache cache)
        {
            Cache = cache;
        }

        public RawValueCache Cache { get; }

        public bool UpdateData
        {
            // True only while a token source exists and is not cancelled; StopUpdates nulls the
            // field, so this then reads false.
            get => _tokenSource?.IsCancellationRequested == false;
            set
            {
                if (value)
                {
                    StartUpdates();
                }
                else
                {
                    StopUpdates();
                }
            }
        }

        private async void StartUpdates()
        {
            // A repeated start while a loop is attached is ignored, so one loop serves the current
            // token source.
            if (_tokenSource != null) { return; }
            _tokenSource = new CancellationTokenSource();
            var token = _tokenSource.Token;

            while (true)
            {
                if (token.IsCancellationRequested) { break; }
                LoadData();
                if (token.IsCancellationRequested) { break; }
                await Task.Delay(UpdateDelay);
            }
        }

        private void StopUpdates()
        {
            _tokenSource?.Cancel();
            _tokenSource = null;
        }

        private void LoadData()
        {

            var values = Cache.ValuesSince(_lastUpdatedTime ?? DateTime.UtcNow.Add(TimeSpan.FromMinutes(30).Negate()));
            // A null result skips the update and leaves the start time where it was.
            if (values == null) { return; }

            if (values.Any())
            {
                AddCoordinates(values.OfType<ValueEntry<CoordinateValue>>().Select(v => new Coordinate(v.Value.Latitude, v.Value.Longitude)).ToList());
                // The start time advances only when the cache returned entries, so empty reads
                // keep asking from the same point. Entries that are not coordinates are filtered
                // out, so AddCoordinates can still receive an empty list.
                _lastUpdatedTime = DateTime.UtcNow;
            }
        }

        public void Dispose()
        {
            _tokenSource?.Cancel();
            _tokenSource?.Dispose();
        }
    }
}
