// Stands in for Android.OS.Build and BuildVersionCodes (the phone runs Android 11, API 30).
namespace Android.OS
{
    public enum BuildVersionCodes
    {
        O = 26,
        R = 30
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.R;
        }
    }
}
