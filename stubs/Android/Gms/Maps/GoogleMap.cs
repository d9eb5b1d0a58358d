// Stands in for Android.Gms.Maps.GoogleMap (a Google map's markers, map type and info window events; no drawing).
using System;
using System.Collections.Generic;
using Android.Gms.Maps.Model;

namespace Android.Gms.Maps
{
    public sealed class GoogleMap : Java.Lang.Object
    {
        public const int MapTypeNormal = 1;
        public const int MapTypeSatellite = 2;
        public const int MapTypeTerrain = 3;
        public const int MapTypeHybrid = 4;

        public List<Marker> Markers { get; } = new List<Marker>();

        public int MapType { get; set; } = MapTypeNormal;

        public IInfoWindowAdapter InfoWindowAdapter { get; private set; }

        public event EventHandler<InfoWindowClickEventArgs> InfoWindowClick;

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker(options);
            Markers.Add(marker);
            return marker;
        }

        public void Clear()
        {
            // Only markers exist in this stub. The real GoogleMap.Clear also removes lines, shapes
            // and overlays.
            Markers.Clear();
        }

        public void SetInfoWindowAdapter(IInfoWindowAdapter adapter)
        {
            InfoWindowAdapter = adapter;
        }

        // The user taps the info window of that marker.
        public void ClickInfoWindow(Marker marker)
        {
            InfoWindowClick?.Invoke(this, new InfoWindowClickEventArgs(marker));
        }

        public interface IInfoWindowAdapter
        {
            Android.Views.View GetInfoContents(Marker marker);

            Android.Views.View GetInfoWindow(Marker marker);
        }

        public class InfoWindowClickEventArgs : EventArgs
        {
            public InfoWindowClickEventArgs(Marker marker)
            {
                Marker = marker;
            }

            public Marker Marker { get; }
        }
    }
}
