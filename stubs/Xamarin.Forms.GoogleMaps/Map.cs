// Stand-in for the Xamarin.Forms.GoogleMaps package: a Map view that keeps its pins, lines, style and
// camera, with the factories and types the pages use. It draws nothing (no map renderer here).
// LastCameraUpdate tells where MoveCamera or AnimateCamera last moved the camera.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Xamarin.Forms.GoogleMaps
{
    public class Map : View
    {
        public ObservableCollection<Pin> Pins { get; } = new ObservableCollection<Pin>();
        public ObservableCollection<Polyline> Polylines { get; } = new ObservableCollection<Polyline>();
        public MapStyle MapStyle { get; set; }
        public UiSettings UiSettings { get; } = new UiSettings();
        public CameraUpdate InitialCameraUpdate { get; set; }

        /// <summary>The camera update last applied by MoveCamera or AnimateCamera (null: none yet).</summary>
        public CameraUpdate LastCameraUpdate { get; private set; }

        public Task MoveCamera(CameraUpdate cameraUpdate)
        {
            LastCameraUpdate = cameraUpdate;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Unlike the package, which animates the native map camera, this completes at once and
        /// only records the update, as MoveCamera does.
        /// </summary>
        public Task AnimateCamera(CameraUpdate cameraUpdate) => MoveCamera(cameraUpdate);
    }

    public class UiSettings
    {
        public bool ZoomControlsEnabled { get; set; } = true;
        public bool CompassEnabled { get; set; } = true;
        public bool MapToolbarEnabled { get; set; } = true;
    }

    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public class CameraPosition
    {
        public CameraPosition(Position target, double zoom, double bearing, double tilt)
        {
            Target = target;
            Zoom = zoom;
            Bearing = bearing;
            Tilt = tilt;
        }

        public Position Target { get; }
        public double Zoom { get; }
        public double Bearing { get; }
        public double Tilt { get; }
    }

    /// <summary>Where a camera move goes: position, zoom, rotation (bearing) and tilt.</summary>
    public class CameraUpdate
    {
        internal CameraUpdate(Position position, double zoom, double rotation, double tilt)
        {
            Position = position;
            Zoom = zoom;
            Rotation = rotation;
            Tilt = tilt;
        }

        public Position Position { get; }
        public double Zoom { get; }
        public double Rotation { get; }
        public double Tilt { get; }
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewPositionZoom(Position position, double zoom) => new CameraUpdate(position, zoom, 0, 0);

        public static CameraUpdate NewCameraPosition(CameraPosition cameraPosition) =>
            new CameraUpdate(cameraPosition.Target, cameraPosition.Zoom, cameraPosition.Bearing, cameraPosition.Tilt);
    }

    public enum PinType { Generic, Place }

    public class Pin
    {
        public PinType Type { get; set; }
        public string Label { get; set; }
        public string Address { get; set; }
        public Position Position { get; set; }
        public bool IsDraggable { get; set; }
        public bool Flat { get; set; }
        public BitmapDescriptor Icon { get; set; }
    }

    /// <summary>A pin's icon; this one is made from a view.</summary>
    public class BitmapDescriptor
    {
        internal BitmapDescriptor(View view) { View = view; }

        public View View { get; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromView(View view) => new BitmapDescriptor(view);
    }

    public class Polyline
    {
        public Color StrokeColor { get; set; } = Color.Blue;
        public float StrokeWidth { get; set; } = 1f;
        public bool IsClickable { get; set; }
        public object Tag { get; set; }
        public IList<Position> Positions { get; } = new List<Position>();
    }

    public class MapStyle
    {
        private MapStyle(string jsonStyle) { JsonStyle = jsonStyle; }

        public string JsonStyle { get; }

        public static MapStyle FromJson(string jsonStyle) => new MapStyle(jsonStyle);
    }
}
