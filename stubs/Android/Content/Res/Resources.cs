// Stands in for Android.Content.Res.Resources (the app's resources; drawables are found by their ids).
namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
    }
}
