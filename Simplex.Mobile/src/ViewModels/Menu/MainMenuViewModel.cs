/*
 * Builds the main menu entries once, when the view model is constructed. Each entry is kept both
 * in a dictionary keyed by name and in an observable list used for display. Each entry navigates
 * through a navigation command resolved from the container, with its page or menu kind as the
 * parameter. Setting ActivePageKind clears the highlight on every entry and then marks the entry
 * whose key matches the page kind.
 */
using System.Collections.Generic;

using Senticode.Xamarin.Tools.Core.Localize;
using Senticode.Xamarin.Tools.MVVM.Abstractions;
using Senticode.Xamarin.Tools.MVVM.Collections;
using Senticode.Xamarin.Tools.MVVM.Extensions;

using Simplex.Common.Strings;
using Simplex.Mobile.Commands.Navigation;
using Simplex.Mobile.Resources;
using Simplex.Mobile.ViewModels.Abstractions;

using Unity;

using Xamarin.Essentials;

namespace Simplex.Mobile.ViewModels.Menu
{
    /// <summary>
    /// Main menu: holds the top-level entries and highlights the one for the active page.
    /// </summary>
    internal class MainMenuViewModel : ViewModelBase<AppCommands, AppSettings>
    {
        /// <summary>
        /// The dictionary and MenuItems hold the same ActionViewModel instances, so flagging an
        /// entry looked up by key also changes the entry the list shows.
        /// </summary>
        private Dictionary<string, ActionViewModel> _menuItems;
        private PageKind _activePageKind;

        /// <summary>
        /// The constructor takes no container parameter; it uses the inherited Container for
        /// registration and for resolving the commands.
        /// </summary>
        public MainMenuViewModel()
        {
            // MenuItems must exist before Init runs, because Init fills it with ReplaceAll.
            MenuItems = new ObservableRangeCollection<ActionViewModel>();
            // Registers this instance so that later resolves of MainMenuViewModel return this
            // object.
            Container.RegisterInstance(this);

            Title = ResourceKeys.Simplex;

            Init();
        }

        public ObservableRangeCollection<ActionViewModel> MenuItems { get; }

        /// <summary>
        /// Read from Xamarin.Essentials each time, so it reports the installed app's version
        /// string.
        /// </summary>
        public string Version => AppInfo.VersionString;

        private void Init()
        {
            // Keys are enum names, from PageKind or MenuKind, so ActivePageKind can find its entry
            // by ToString().
            _menuItems = new Dictionary<string, ActionViewModel>
                   {
                       {
                           PageKind.Home.ToString(),
                           new ActionViewModel(ResourceKeys.Main)
                           {
                               Command = Container.Resolve<NavigateToPageCommand>(),
                               Parameter = PageKind.Home,
                               ImagePath = SvgKeys.Server
                           }
                       },
                                              {
                           MenuKind.Localization.ToString() ,
                           new ActionViewModel(ResourceKeys.Languages)
                           {
                               Command = Container.Resolve<NavigateToMenuCommand>(),
                               Parameter = MenuKind.Localization,
                               ImagePath = SvgKeys.Globe
                           }
                       },
                       {
                           MenuKind.Settings.ToString(),
                           new ActionViewModel(ResourceKeys.Settings)
                           {
                               Command = Container.Resolve<NavigateToMenuCommand>(),
                               Parameter = MenuKind.Settings,
                               ImagePath = SvgKeys.Settings
                           }
                       },
                       {
                           MenuKind.About.ToString() ,
                           new ActionViewModel(ResourceKeys.About)
                           {
                               Command = Container.Resolve<NavigateToMenuCommand>(),
                               Parameter = MenuKind.About,
                               ImagePath = SvgKeys.Info
                           }
                       }
                   };

            // Dictionary enumeration order is not guaranteed by the collection's contract; the
            // display order relies on it.
            MenuItems.ReplaceAll(_menuItems.Values);
        }

        private void ActivePageKind_Changed()
        {
            // Every entry is cleared first, so at most one entry stays highlighted after the
            // lookup below.
            foreach (ActionViewModel menuItem in MenuItems)
            {
                menuItem.IsActive = false;
            }

            // Throws KeyNotFoundException for any PageKind with no entry here; only Home has one.
            _menuItems[ActivePageKind.ToString()].IsActive = true;
        }

        public PageKind ActivePageKind
        {
            get => _activePageKind;
            // The callback passed to SetProperty refreshes the highlight. For example, assigning
            // PageKind.Home gives the key "Home", which marks the Main entry.
            set => SetProperty(ref _activePageKind, value, ActivePageKind_Changed);
        }
    }
}
