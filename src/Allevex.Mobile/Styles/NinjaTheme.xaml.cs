/*
 * Resource dictionary whose entries are defined in its build-compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Allevex.Mobile.Styles
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NinjaTheme : ResourceDictionary
	{
		public NinjaTheme()
		{
			// Without this call, the XAML-defined resources are never added and the dictionary
			// stays empty.
			InitializeComponent();
		}
	}
}
