// Stand-in for the Plugin.Geolocator package: the phone's GPS. Its position is the one last given with
// CrossGeolocator.SetPosition (the phone stand-in's `gps LAT LON`); none given (or after ClearPosition),
// GetPositionAsync answers null.
// PositionChanged fires for each new position while listening.
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public Position() { }
        public Position(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }

        public DateTimeOffset Timestamp { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public double AltitudeAccuracy { get; set; }
        public double Accuracy { get; set; }
        public double Heading { get; set; }
        public double Speed { get; set; }
    }

    public class PositionEventArgs : EventArgs
    {
        public PositionEventArgs(Position position) { Position = position; }
        public Position Position { get; }
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static GeolocatorImplementation Current { get; } = new GeolocatorImplementation();

        /// <summary>Gives the GPS a new fix (what the phone stand-in's `gps LAT LON` does).</summary>
        public static void SetPosition(double latitude, double longitude) => Current.SetPosition(latitude, longitude);
    }

    public class GeolocatorImplementation
    {
        private Position _last;

        public double DesiredAccuracy { get; set; } = 100;
        public bool IsGeolocationAvailable => true;
        public bool IsGeolocationEnabled => true;
        public bool IsListening { get; private set; }

        public event EventHandler<PositionEventArgs> PositionChanged;

        /// <summary>A copy of the last position given, or null when none was.</summary>
        public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
        {
            var last = _last;
            return Task.FromResult(last == null ? null : new Position(last.Latitude, last.Longitude) { Timestamp = last.Timestamp });
        }

        public Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false)
        {
            IsListening = true;
            return Task.FromResult(true);
        }

        public Task<bool> StopListeningAsync()
        {
            IsListening = false;
            return Task.FromResult(true);
        }

        /// <summary>Forgets the position given, as a phone that has had no fix yet.</summary>
        public void ClearPosition() => _last = null;

        public void SetPosition(double latitude, double longitude)
        {
            var position = new Position(latitude, longitude) { Timestamp = DateTimeOffset.Now };
            _last = position;
            if (IsListening)
                PositionChanged?.Invoke(this, new PositionEventArgs(position));
        }
    }
}
