#pragma warning disable 1591

namespace Allevex.Mobile.Droid {
    public partial class Resource {
        public partial class Drawable {
            
            // aapt resource value: 0x7f080000
            public const int android24 = 2131230720;
            
            // aapt resource value: 0x7f080001
            public const int apple24 = 2131230721;
            
            // aapt resource value: 0x7f080002
            public const int arrowdown = 2131230722;
            
            // aapt resource value: 0x7f080003
            public const int arrowup = 2131230723;
            
            // aapt resource value: 0x7f080004
            public const int battery = 2131230724;
            
            // aapt resource value: 0x7f080005
            public const int defaultprofile = 2131230725;
            
            // aapt resource value: 0x7f080006
            public const int detailsicon = 2131230726;
            
            // aapt resource value: 0x7f080007
            public const int detailsicon_darkmode = 2131230727;
            
            // aapt resource value: 0x7f080008
            public const int directions = 2131230728;
            
            // aapt resource value: 0x7f080009
            public const int garbage = 2131230729;
            
            // aapt resource value: 0x7f08000a
            public const int logo = 2131230730;
            
            // aapt resource value: 0x7f08000b
            public const int notif = 2131230731;
            
            // aapt resource value: 0x7f08000c
            public const int notifiLogo = 2131230732;
            
            // aapt resource value: 0x7f08000d
            public const int notification26 = 2131230733;
            
            // aapt resource value: 0x7f08000e
            public const int pin = 2131230734;
            
            // aapt resource value: 0x7f08000f
            public const int places = 2131230735;
            
            // aapt resource value: 0x7f080010
            public const int settings27 = 2131230736;
            
            // aapt resource value: 0x7f080011
            public const int warning = 2131230737;
            
            static Drawable() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            private Drawable() {
            }
        }
        public partial class Id {
            
            // aapt resource value: 0x7f0a0000
            public const int InfoWindowSubtitle = 2131361792;
            
            // aapt resource value: 0x7f0a0001
            public const int InfoWindowTitle = 2131361793;
            
            static Id() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            private Id() {
            }
        }
        public partial class Layout {
            
            // aapt resource value: 0x7f0d0000
            public const int MapInfoWindow = 2131558400;
            
            static Layout() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            private Layout() {
            }
        }
        public partial class Styleable {
            private Styleable() {
            }
        }
        public class Xml {
            
            // aapt resource value: 0x7f110000
            public const int file_paths = 2131820544;
            
            // aapt resource value: 0x7f110001
            public const int image_share_filepaths = 2131820545;
            
            // aapt resource value: 0x7f110002
            public const int standalone_badge = 2131820546;
            
            // aapt resource value: 0x7f110003
            public const int standalone_badge_gravity_bottom_end = 2131820547;
            
            // aapt resource value: 0x7f110004
            public const int standalone_badge_gravity_bottom_start = 2131820548;
            
            // aapt resource value: 0x7f110005
            public const int standalone_badge_gravity_top_start = 2131820549;
            
            // aapt resource value: 0x7f110006
            public const int standalone_badge_offset = 2131820550;
            
            // aapt resource value: 0x7f110007
            public const int xamarin_essentials_fileprovider_file_paths = 2131820551;
            
            static Xml() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            private Xml() {
            }
        }
    }
}
#pragma warning restore 1591
