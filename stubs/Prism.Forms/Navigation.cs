// Stands in for the Prism.Navigation interfaces the view models implement or receive.
using System.Threading.Tasks;

namespace Prism.Navigation
{
    public interface INavigationParameters
    {
    }

    public interface INavigationAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);

        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface IDestructible
    {
        void Destroy();
    }

    public interface INavigationService
    {
        Task NavigateAsync(string name);
    }
}
