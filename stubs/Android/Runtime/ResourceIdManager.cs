// Stands in for Android.Runtime.ResourceIdManager (fixes up library resource ids; the app here has no libraries).
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}
