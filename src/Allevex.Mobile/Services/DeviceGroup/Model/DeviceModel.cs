/*
 * Defines the device registration payload and the device view model that extends it with identity,
 * last location and display state. Most display properties are computed on every read from
 * LocationReadTime, BatteryLevel and SystemVendor. Setting those fields alone therefore changes
 * the labels, colours and flags that are shown.
 */
using System;
using Allevex.Mobile.Config;
using Allevex.Mobile.Controls;
using Allevex.Mobile.Helpers;
using Allevex.Mobile.i18n;
using Allevex.Mobile.Services.Http;
using Xamarin.Forms;
using Color = System.Drawing.Color;

namespace Allevex.Mobile.Services.DeviceGroup.Model
{
    public class CreateDeviceModel
    {
        public string FamilyCode { get; set; }

        public string Name { get; set; }

        public string PushRegistrationId { get; set; }
        public string SystemVersion { get; set; }
        public string LastestAppVersion { get; set; }
        public SystemVendor SystemVendor { get; set; } 
    }

    public class DeviceModel : CreateDeviceModel
    {
        public Guid Id { get; set; }

        public bool IsMe { get; set; }

        public Guid FamilyId { get; set; }

        public string LastSeenText { get; set; }

        public Color Color { get; set; }

        public CustomPin CustomPin { get; set; }

        public int? BatteryLevel { get; set; }

        public string Place { get; set; }

        public decimal? Lat { get; set; }
        public decimal? Lng { get; set; }
        public DateTime? LocationReadTime { get; set; }
        /// <summary>
        /// Converts the read time to local time. With no reading it falls back to the current local
        /// time rather than null.
        /// </summary>
        public DateTime? LocalTime => new DateTime?((LocationReadTime.HasValue ? LocationReadTime.Value.ToLocalTime() : DateTime.Now));

        /// <summary>
        /// Means a reading within the last 24 hours, not since local midnight, so a reading 23
        /// hours old counts as seen today.
        /// </summary>
        public bool SeenToday =>
            LocationReadTime.HasValue && LocationReadTime.Value > DateTime.UtcNow.AddDays(-1);

        public bool EverSeen => LocationReadTime.HasValue;
        /// <summary>
        /// Directions are offered only for other devices that have a recent reading.
        /// </summary>
        public bool ShowDirections => SeenToday && !IsMe;
        
        public string LocationLabel
        {
            get
            {
                // Three states: a recent reading shows the place, an older reading shows an
                // unknown location, and no reading shows that location is not shared.
                if (SeenToday)
                    return string.Format(Home.Near_0, Place);
                if (EverSeen)
                    return Home.UnknownLocation;
                return Home.LocationPermNotShared;
            }
        }

        public string TimeLabel
        {
            get
            {
                if (SeenToday)
                    return string.Format(Home.Since_0, LocalTime);
                if (EverSeen)
                    return Home.NotSeenToday;
                // Devices that have never been seen get an empty time label.
                return "";
            }            
        }

        public bool IsDroid => SystemVendor == SystemVendor.Android;
        public bool IsIos => SystemVendor == SystemVendor.Ios;

        //Colour of the battery level.  
        //> 70% it's fine
        //40% or less it's dangerous
        //otherwise it's a warning
        public Xamarin.Forms.Color BatteryColour
        {
            get
            {
                // With no reported level the colour is black. For example, 71 gives green, 70 and
                // 41 give orange, and 40 gives red.
                if (BatteryLevel == null)
                    return Xamarin.Forms.Color.Black;
                
                if (BatteryLevel.Value > 70)
                    return Xamarin.Forms.Color.Green;
                if (BatteryLevel.Value > 40)
                    return Xamarin.Forms.Color.Orange;
                return Xamarin.Forms.Color.Red;
            }
        }
        public DateTime LastUpdate { get; set; }

        /// <summary>
        /// Always a 100 by 100 profile image URI built from Id.
        /// </summary>
        public string ImageUrl => CdnUrlHelper.BuildProfileImageUri(Id, 100, 100).ToString();
        public ImageSource Image { get; set; }
    }
}
