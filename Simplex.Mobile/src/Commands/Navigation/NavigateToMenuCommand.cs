/*
 * Replaces the content of the main page's master pane with the view for the chosen MenuKind and
 * binds that view to its view model. It then runs any post-navigation action registered for that
 * kind. The view and view model come from the container each time, through factory delegates kept
 * in a dictionary.
 */
using System;
using System.Collections.Generic;
using Senticode.Xamarin.Tools.Core.Abstractions.Staff;
using Senticode.Xamarin.Tools.MVVM.Abstractions;
using Simplex.Mobile.ViewModels.Menu;
using Simplex.Mobile.Views;
using Simplex.Mobile.Views.Menu;
using Unity;
using Xamarin.Forms;

namespace Simplex.Mobile.Commands.Navigation
{
    public class NavigateToMenuCommand : CommandBase
    {
        private readonly IUnityContainer _container;
        /// <summary>
        /// A MenuKind with no entry in this map leaves the master content as it is.
        /// </summary>
        private readonly Dictionary<MenuKind, Func<ViewViewModelPair>> _menuViews;
        /// <summary>
        /// Only Main has an entry, and its action does nothing, so every other kind runs no action.
        /// </summary>
        private readonly Dictionary<MenuKind, Action> _postNavigateActions;

        public NavigateToMenuCommand(IUnityContainer container)
        {
            _container = container;

            _menuViews = new Dictionary<MenuKind, Func<ViewViewModelPair>>
            {
                {MenuKind.Main, () => new ViewViewModelPair(_container.Resolve<MainMenu>(), _container.Resolve<MainMenuViewModel>()) },
                { MenuKind.About, () => new ViewViewModelPair(_container.Resolve<AboutMenu>(), _container.Resolve<AboutMenuViewModel>()) },
                { MenuKind.Licenses, () => new ViewViewModelPair(_container.Resolve<LicensesInfoMenu>(), _container.Resolve<LicenseMenuViewModel>()) },
                { MenuKind.Settings, () => new ViewViewModelPair(_container.Resolve<SettingsMenu>(), _container.Resolve<SettingsMenuViewModel>()) },
                {MenuKind.Localization, () => new ViewViewModelPair(_container.Resolve<LanguageMenu>(), _container.Resolve<LanguageMenuViewModel>()) }
            };

            _postNavigateActions = new Dictionary<MenuKind, Action>
            {
                { MenuKind.Main, () => { } },
            };

            container.RegisterInstance(this);
        }

        public override void Execute(object parameter)
        {
            Disable();

            try
            {
                if (parameter is MenuKind menuKind)
                {
                    // This expects MainPage to be a MainPage whose Master is a ContentPage.
                    // Otherwise the cast throws, the catch drops it and the menu stays as it was.
                    var masterPage = (ContentPage) ((MainPage) Application.Current.MainPage).Master;

                    if (_menuViews.TryGetValue(menuKind, out var getViewToSet))
                    {
                        // The delegate resolves the view and view model again on every navigation.
                        // Whether they are new instances depends on how they are registered in the
                        // container.
                        var viewToSet = getViewToSet();
                        masterPage.Content = viewToSet.View;
                        // The view model is set as the binding context of the new content after
                        // that content is placed on the master page.
                        masterPage.Content.BindingContext = viewToSet.ViewModel;
                    }

                    if (_postNavigateActions.TryGetValue(menuKind, out var action))
                    {
                        action?.Invoke();
                    }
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
