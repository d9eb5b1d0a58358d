/*
 * Puts a styled Button and an ActivityIndicator in one Grid cell, so the spinner is drawn over the
 * button. Text and Loading push their values into those children through property-changed
 * callbacks. Command has no callback and is read only when the button is clicked.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Allevex.Mobile.Controls
{
    /// <summary>
    /// A button that shows a busy indicator while Loading; it is disabled then and does not run
    /// its command.
    /// </summary>
    public class LoadingButton : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            nameof(Text), typeof(string), typeof(LoadingButton),
            propertyChanged: (bindable, oldValue, newValue) => ((LoadingButton)bindable)._button.Text = (string)newValue);

        /// <summary>
        /// The default of false matches the hidden, stopped indicator the constructor creates.
        /// UpdateLoading runs only when the value changes, so a different default would leave the
        /// children out of step until Loading first changed.
        /// </summary>
        public static readonly BindableProperty LoadingProperty = BindableProperty.Create(
            nameof(Loading), typeof(bool), typeof(LoadingButton), false,
            propertyChanged: (bindable, oldValue, newValue) => ((LoadingButton)bindable).UpdateLoading());

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            nameof(Command), typeof(ICommand), typeof(LoadingButton));

        private readonly Button _button;
        private readonly ActivityIndicator _indicator;

        public LoadingButton()
        {
            _button = new Button();
            // A dynamic resource keeps following PrimaryButton if that resource is replaced at run
            // time.
            _button.SetDynamicResource(StyleProperty, "PrimaryButton");
            _button.Clicked += (sender, e) =>
            {
                // CanExecute(null) is asked on every click, because IsEnabled follows Loading only
                // and never the command.
                if (!Loading && Command != null && Command.CanExecute(null))
                    Command.Execute(null);
            };
            _indicator = new ActivityIndicator { IsVisible = false, IsRunning = false };

            Content = new Grid { Children = { _button, _indicator } };
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public bool Loading
        {
            get => (bool)GetValue(LoadingProperty);
            set => SetValue(LoadingProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        private void UpdateLoading()
        {
            _button.IsEnabled = !Loading;
            _indicator.IsVisible = Loading;
            _indicator.IsRunning = Loading;
        }
    }
}
