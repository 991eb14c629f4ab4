using System;
using Senticode.Xamarin.Tools.Core.Abstractions.Staff;
using Simplex.Mobile.ViewModels;
using Simplex.Mobile.ViewModels.Menu;
using Simplex.Mobile.Views;
using Unity;
using Xamarin.Forms;

namespace Simplex.Mobile.Commands.Navigation
{
    /// <summary>
    /// Shows the page for the given PageKind in the detail of MainPage, closes the side menu and
    /// marks the page's entry in the main menu.
    /// </summary>
    public class NavigateToPageCommand : CommandBase
    {
        private readonly IUnityContainer _container;

        public NavigateToPageCommand(IUnityContainer container)
        {
            _container = container;

            container.RegisterInstance(this);
        }

        public override async void Execute(object parameter)
        {
            Disable();

            try
            {
                // A parameter that is not a PageKind does nothing. Home, the only kind, is the root
                // page of the detail navigation page and is bound to the home view model.
                if (parameter is PageKind pageKind)
                {
                    var mainPage = (MainPage) Application.Current.MainPage;
                    var navigationPage = (NavigationPage) mainPage.Detail;

                    navigationPage.RootPage.BindingContext = _container.Resolve<HomeViewModel>();
                    mainPage.IsPresented = false;
                    _container.Resolve<MainMenuViewModel>().ActivePageKind = pageKind;

                    await navigationPage.PopToRootAsync();
                }
            }
            catch (Exception)
            {
                // ignored
            }
            finally
            {
                Enable();
            }
        }
    }
}
