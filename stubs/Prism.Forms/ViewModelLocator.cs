// Stands in for Prism.Mvvm.ViewModelLocator (AutowireViewModel: view X.Views.Y gets a new X.ViewModels.YViewModel).
using System;
using Xamarin.Forms;

namespace Prism.Mvvm
{
    public static class ViewModelLocator
    {
        public static readonly BindableProperty AutowireViewModelProperty =
            BindableProperty.CreateAttached("AutowireViewModel", typeof(bool), typeof(ViewModelLocator), false,
                propertyChanged: OnAutowireViewModelChanged);

        public static bool GetAutowireViewModel(BindableObject bindable)
        {
            return (bool)bindable.GetValue(AutowireViewModelProperty);
        }

        public static void SetAutowireViewModel(BindableObject bindable, bool value)
        {
            bindable.SetValue(AutowireViewModelProperty, value);
        }

        static void OnAutowireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bool)newValue)
            {
                return;
            }

            var viewType = bindable.GetType();
            var viewModelName = viewType.FullName.Replace(".Views.", ".ViewModels.") + "ViewModel";
            var viewModelType = viewType.Assembly.GetType(viewModelName, true);
            // Built through the parameterless constructor, whereas Prism resolves view models
            // through its container, which can inject constructor dependencies.
            bindable.BindingContext = Activator.CreateInstance(viewModelType);
        }
    }
}
