// Stands in for Android.Widget.TextView (a view showing text).
namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
        public string Text { get; set; }
    }
}
