/*
 * Base for the view models, holding the settings and navigation service that derived constructors
 * pass in. The Prism navigation and destroy callbacks are empty virtual methods, so subclasses
 * override only the ones they need.
 */
using Prism.Mvvm;
using Prism.Navigation;
using Allevex.Mobile.Settings;

namespace Allevex.Mobile.ViewModels {
	public abstract class ViewModelBase : BindableBase, INavigationAware, IDestructible {
		protected IAppSettings AppSettings { get; private set; }
		protected INavigationService NavigationService { get; private set; }

		public ViewModelBase(IAppSettings appSettings, INavigationService navigationService) {
			AppSettings = appSettings;
			NavigationService = navigationService;
		}

		public virtual void OnNavigatedFrom(INavigationParameters parameters) { }

		public virtual void OnNavigatedTo(INavigationParameters parameters) { }

		public virtual void OnNavigatingTo(INavigationParameters parameters) { }

		public virtual void Destroy() { }
	}
}
