/*
 * Backs a build-time compiled XAML resource dictionary whose entries come from its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Allevex.Mobile.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllevexTheme : ResourceDictionary
    {
        public AllevexTheme()
        {
            // Loads the XAML-defined resources; without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
