/*
 * Draws map pins on Android with optional downloaded icons and a custom info window, and opens a
 * pin's link when its info window is tapped. OnElementChanged keeps the forms map's CustomPins
 * list, and CreateMarker turns each pin into marker options. OnMapReady hooks the click event and
 * registers the renderer as the info window adapter. The click handler and GetInfoContents both
 * find a marker's pin again by comparing its position with the entries of that list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Net;
using Android.Views;
using Android.Widget;
using Allevex.Mobile;
using Allevex.Mobile.Controls;
using Allevex.Mobile.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Maps.Android;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomMap), typeof(CustomMapRenderer))]
namespace Allevex.Mobile.Droid.Renderers {
    public class CustomMapRenderer
        : MapRenderer, GoogleMap.IInfoWindowAdapter {
        /// <summary>
        /// Taken from the CustomMap each time a new element is attached; GetCustomPin searches it
        /// when a marker is tapped or its window is drawn.
        /// </summary>
        List<CustomPin> _customPins;
        GoogleMap _map;

        public CustomMapRenderer(Context context) : base(context) {
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Maps.Map> e) {
            base.OnElementChanged(e);

            if (e != null) {
                // Unhooks the click handler from the old element's map, so it is not left attached
                // when OnMapReady hooks it again.
                if (e.OldElement != null) {
                    NativeMap.InfoWindowClick -= OnInfoWindowClick;
                }

                if (e.NewElement != null) {
                    var formsMap = (CustomMap) e.NewElement;
                    _customPins = formsMap.CustomPins;
                }
            }
        }

        protected override void OnMapReady(GoogleMap map) {
            base.OnMapReady(map);

            NativeMap.InfoWindowClick += OnInfoWindowClick;
            NativeMap.SetInfoWindowAdapter(this);

            // Only the first map handed in is kept, but each call still hooks the event and the
            // adapter on NativeMap.
            if (_map == null) {
                _map = map;
            }
        }

        protected override MarkerOptions CreateMarker(Xamarin.Forms.Maps.Pin pin) {
            var marker = new MarkerOptions();
            var position = new LatLng(pin.Position.Latitude, pin.Position.Longitude);
            marker.SetPosition(position);

            if (pin.Label != null) {
                marker.SetTitle(pin.Label);
            }

            // Plain pins stop here with only a position and title; a CustomPin also gets a snippet
            // and an icon.
            var allevexPin = pin as CustomPin;

            if (allevexPin == null) {
                return marker;
            }

            if (allevexPin.Subtitle != null) {
                marker.SetSnippet(allevexPin.Subtitle);
            }

            // A failed download or decode, such as a bad URI or an unreachable host, falls back to
            // the default marker tinted by the pin's Colour hue, so a bad image still yields a
            // marker.
            try {
                if (string.IsNullOrEmpty(allevexPin.ImageUri)) {
                    // Use default marker
                    marker.SetIcon(BitmapDescriptorFactory.DefaultMarker(allevexPin.Colour.GetHue()));
                }
                else {
                    // Use custom group marker
                    using (var webClient = new WebClient()) {
                        // The download blocks until the whole image is in memory, and the bytes
                        // are then decoded into the bitmap used for the icon.
                        using (MemoryStream stream =
                            new MemoryStream(webClient.DownloadData(allevexPin.ImageUri))) {
                            using (var bitmap = BitmapFactory.DecodeStream(stream)) {
                                marker.SetIcon(BitmapDescriptorFactory.FromBitmap(bitmap));
                            }
                        }
                    }
                }
            }
            catch {
                marker.SetIcon(BitmapDescriptorFactory.DefaultMarker(allevexPin.Colour.GetHue()));
            }

            return marker;
        }

        void OnInfoWindowClick(object sender, GoogleMap.InfoWindowClickEventArgs e) {
            var customPin = GetCustomPin(e.Marker);
            if (customPin == null) {
                // A marker whose position matches no custom pin, such as a plain pin, has no link.
                return;
            }

            // A pin with no URL does nothing. Otherwise the link opens in whatever app handles
            // ACTION_VIEW, and NewTask is set because the start comes from the application context
            // rather than an activity.
            if (!string.IsNullOrWhiteSpace(customPin.Url)) {
                var url = Android.Net.Uri.Parse(customPin.Url);
                var intent = new Intent(Intent.ActionView, url);
                intent.AddFlags(ActivityFlags.NewTask);
                Android.App.Application.Context.StartActivity(intent);
            }
        }
        public Android.Views.View GetInfoContents(Marker marker) {
            var inflater = Android.App.Application.Context.GetSystemService(Context.LayoutInflaterService) as LayoutInflater;
            if (inflater != null) {
                Android.Views.View view;

                // Returns null if no inflater is available, or for a marker with no custom pin,
                // such as a plain pin, which keeps the default contents.
                view = inflater.Inflate(Resource.Layout.MapInfoWindow, null);
                var customPin = GetCustomPin(marker);
                if (customPin == null) {
                    return null;
                }                

                var infoTitle = view.FindViewById<TextView>(Resource.Id.InfoWindowTitle);
                var infoSubtitle = view.FindViewById<TextView>(Resource.Id.InfoWindowSubtitle);

                if (infoTitle != null) {
                    infoTitle.Text = marker.Title;
                }
                if (infoSubtitle != null) {
                    infoSubtitle.Text = marker.Snippet;
                }

                return view;
            }

            return null;
        }

        /// <summary>
        /// Returning null makes the map draw its default window frame and ask GetInfoContents for
        /// what goes inside.
        /// </summary>
        public Android.Views.View GetInfoWindow(Marker marker) {
            return null;
        }

        /// <summary>
        /// Matches on exact equality of latitude and longitude, so two pins at the same spot both
        /// resolve to the first one in the list; a marker that matches none gives null.
        /// </summary>
        CustomPin GetCustomPin(Marker marker) {
            var position = new Xamarin.Forms.Maps.Position(marker.Position.Latitude, marker.Position.Longitude);
            foreach (var pin in _customPins) {
                if (pin.Position == position) {
                    return pin;
                }
            }
            return null;
        }
    }
}
