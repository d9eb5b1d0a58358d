using Xamarin.Forms.Xaml;

// XamlC compiles every page, including those without their own [XamlCompilation].
[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
