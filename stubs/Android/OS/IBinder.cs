// Stands in for Android.OS.IBinder (the interface a bound service returns).
namespace Android.OS
{
    public interface IBinder
    {
    }
}
