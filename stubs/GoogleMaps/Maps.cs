// Stand-in for Android.Gms.Maps (+ .Model) and Com.Google.Maps.Android: a map that keeps its markers, lines and camera; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.Runtime;

namespace Android.Gms.Maps
{
    public interface IOnMapReadyCallback : IJavaObject { void OnMapReady(GoogleMap googleMap); }
    public class MapFragment : Android.App.Fragment
    {
        /// <summary>
        /// Each call hands the callback a new, separate map, whereas the real fragment keeps one
        /// map for its whole life.
        /// </summary>
        public void GetMapAsync(IOnMapReadyCallback callback) => callback.OnMapReady(new GoogleMap());
    }
    public static class MapsInitializer
    {
        public static int Initialize(Context context) => 0;
    }
    public sealed class CameraUpdate : Java.Lang.Object
    {
        internal CameraUpdate(LatLng target, float zoom) { Target = target; Zoom = zoom; }
        internal LatLng Target { get; }
        internal float Zoom { get; }
    }
    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) => new CameraUpdate(latLng, zoom);
        /// <summary>
        /// Both bounds overloads centre on the bounds at zoom 0 and ignore the size and padding,
        /// unlike the real factory, which picks the largest zoom that fits the bounds.
        /// </summary>
        public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int width, int height, int padding) => new CameraUpdate(bounds.Center, 0);
        public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int padding) => new CameraUpdate(bounds.Center, 0);
    }
    public sealed class UiSettings : Java.Lang.Object { public bool MapToolbarEnabled { get; set; } }
    public sealed class Projection : Java.Lang.Object { public VisibleRegion VisibleRegion { get; internal set; } = new VisibleRegion(); }
    public sealed class GoogleMap : Java.Lang.Object
    {
        public UiSettings UiSettings { get; } = new UiSettings();
        public Projection Projection { get; } = new Projection();
        public CameraPosition CameraPosition { get; private set; } = new CameraPosition(new LatLng(0, 0), 0);
        public event EventHandler<CameraChangeEventArgs> CameraChange;
        public event EventHandler<CameraMoveStartedEventArgs> CameraMoveStarted;
        public Marker AddMarker(MarkerOptions options) => new Marker { Position = options.Position };
        public Polyline AddPolyline(PolylineOptions options) => new Polyline();
        public void Clear() { }
        /// <summary>
        /// Sets the position at once and raises neither camera event, and the projection's visible
        /// region keeps null bounds.
        /// </summary>
        public void MoveCamera(CameraUpdate update) => CameraPosition = new CameraPosition(update.Target, update.Zoom);
        public void AnimateCamera(CameraUpdate update) => MoveCamera(update);
        public void SetLatLngBoundsForCameraTarget(LatLngBounds bounds) { }
        public class CameraChangeEventArgs : EventArgs
        {
            public CameraChangeEventArgs(CameraPosition position) => Position = position;
            public CameraPosition Position { get; }
        }
        public class CameraMoveStartedEventArgs : EventArgs
        {
            public CameraMoveStartedEventArgs(int reason) => Reason = reason;
            public int Reason { get; }
        }
    }
}

namespace Android.Gms.Maps.Model
{
    public sealed class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; }
        public double Longitude { get; }
    }
    public sealed class LatLngBounds : Java.Lang.Object
    {
        public LatLngBounds(LatLng southwest, LatLng northeast) { Southwest = southwest; Northeast = northeast; }
        public LatLng Southwest { get; }
        public LatLng Northeast { get; }
        public LatLng Center => new LatLng((Southwest.Latitude + Northeast.Latitude) / 2, (Southwest.Longitude + Northeast.Longitude) / 2);
        public sealed class Builder : Java.Lang.Object
        {
            readonly List<LatLng> _points = new List<LatLng>();
            public Builder Include(LatLng point) { _points.Add(point); return this; }
            public LatLngBounds Build() => new LatLngBounds(new LatLng(_points.Min(p => p.Latitude), _points.Min(p => p.Longitude)), new LatLng(_points.Max(p => p.Latitude), _points.Max(p => p.Longitude)));
        }
    }
    public sealed class CameraPosition : Java.Lang.Object
    {
        public CameraPosition(LatLng target, float zoom) { Target = target; Zoom = zoom; }
        public LatLng Target { get; }
        public float Zoom { get; }
    }
    public sealed class VisibleRegion : Java.Lang.Object { public LatLngBounds LatLngBounds { get; set; } }
    public sealed class BitmapDescriptor : Java.Lang.Object { }
    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromResource(int resourceId) => new BitmapDescriptor();
    }
    public sealed class MarkerOptions : Java.Lang.Object
    {
        public LatLng Position { get; private set; }
        public MarkerOptions SetPosition(LatLng latlng) { Position = latlng; return this; }
        public MarkerOptions Anchor(float u, float v) => this;
    }
    public sealed class Marker : Java.Lang.Object { public LatLng Position { get; set; } }
    public sealed class PolylineOptions : Java.Lang.Object { }
    public sealed class Polyline : Java.Lang.Object
    {
        public IList<LatLng> Points { get; set; } = new List<LatLng>();
        public void Remove() { }
    }
}

namespace Com.Google.Maps.Android
{
    public static class PolyUtil
    {
        /// <summary>
        /// Returns an unchanged copy, unlike the real call, which drops points lying within the
        /// tolerance of the line.
        /// </summary>
        public static IList<LatLng> Simplify(IList<LatLng> poly, double tolerance) => new List<LatLng>(poly);
    }
}
