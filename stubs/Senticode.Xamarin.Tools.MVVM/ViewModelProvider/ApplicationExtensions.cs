// Stands in for the Senticode.Xamarin.Tools.MVVM library: shows a page with its view model as the application's main page.
using Senticode.Xamarin.Tools.Core;
using Unity;
using Xamarin.Forms;

namespace Senticode.Xamarin.Tools.MVVM.ViewModelProvider
{
    public static class ApplicationExtensions
    {
        /// <summary>
        /// Resolves the page and its view model from the one container, binds them, makes the page the main page and
        /// registers it and its INavigation, so later resolves get the page on screen.
        /// </summary>
        public static void SetMainPage<TPage, TViewModel>(this Application application) where TPage : Page
        {
            var container = ServiceLocator.Container;
            var page = container.Resolve<TPage>();
            page.BindingContext = container.Resolve<TViewModel>();
            container.RegisterInstance(page);
            container.RegisterInstance(page.Navigation);
            application.MainPage = page;
        }
    }
}
