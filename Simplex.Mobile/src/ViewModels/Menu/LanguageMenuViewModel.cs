/*
 * Lists the languages the app offers and switches the app culture when one is chosen. The list
 * comes from the localization service's available cultures, cut down to five titles, and each
 * entry's IsChecked marks the active culture. Choosing a language saves it to settings, switches
 * the culture, and navigates back to the main menu and the home page.
 */
using System.Globalization;
using System.Linq;

using Senticode.Xamarin.Tools.Core.Interfaces.Services;
using Senticode.Xamarin.Tools.MVVM.Abstractions;
using Senticode.Xamarin.Tools.MVVM.Collections;
using Senticode.Xamarin.Tools.MVVM.Extensions;

using Simplex.Common.Strings;
using Simplex.Mobile.Commands.Navigation;
using Simplex.Mobile.Models;

using Unity;

using Xamarin.Forms;

namespace Simplex.Mobile.ViewModels.Menu
{
    internal class LanguageMenuViewModel : ViewModelBase<AppCommands, AppSettings>
    {
        private readonly ILocalize _localize;

        private Command<CultureInfo> _setLanguageCommand;

        public ObservableRangeCollection<LanguageObject> Languages { get; }

        public LanguageMenuViewModel(IUnityContainer container, ILocalize localize)
        {
            Languages = new ObservableRangeCollection<LanguageObject>();
            _localize = localize;

            Languages.ReplaceAll(localize.AvailableImplementation.Select(x => new LanguageObject(x)).ToList());

            // Only cultures whose Title matches one of these five English names are offered; the
            // match is exact and case-sensitive.
            Languages.Where(lang => lang.Title != "English" && lang.Title != "German" && lang.Title != "French" && lang.Title != "Chinese (Traditional)" && lang.Title != "Chinese (Simplified)").ToList().ForEach(lang => Languages.Remove(lang));
            container.RegisterInstance(this);

            Title = ResourceKeys.Languages;

            // Runs at construction to tick the entry for the current culture. That culture already
            // matches, so nothing is saved.
            SetLanguage(_localize.CultureContext);
        }

        public Command<CultureInfo> SetLanguageCommand => _setLanguageCommand ?? (_setLanguageCommand = new Command<CultureInfo>(
                        ExecuteSetLanguage, CanExecuteSetLanguage));

        /// <summary>
        /// SetLanguage is async void and is not awaited. CloseMenu therefore runs once SetLanguage
        /// reaches its first await, which can be before the culture has switched.
        /// </summary>
        private async void ExecuteSetLanguage(CultureInfo parameter)
        {
            SetLanguage(parameter);
            CloseMenu();
        }

        private void CloseMenu()
        {
            Container.Resolve<NavigateToMenuCommand>().Execute(MenuKind.Main);
            Container.Resolve<NavigateToPageCommand>().Execute(PageKind.Home);
        }

        private async void SetLanguage(CultureInfo cultureInfo)
        {
            // The choice is saved to settings before the culture changes. For example, choosing
            // "de-DE" while "en-US" is active stores "de-DE" and then switches. The loop below
            // runs only after that save completes.
            if (!Equals(_localize.CultureContext, cultureInfo))
            {
                AppSettings.Language = cultureInfo.ToString();
                await AppSettings.SaveAsync();
                _localize.CultureContext = cultureInfo;
            }

            foreach (LanguageObject lang in Languages)
            {
                // Compares each entry's culture with the chosen one; only entries equal to it end
                // up checked.
                lang.IsChecked = Equals(lang.Culture, cultureInfo);
            }
        }

        private bool CanExecuteSetLanguage(CultureInfo parameter) => true;
    }
}
