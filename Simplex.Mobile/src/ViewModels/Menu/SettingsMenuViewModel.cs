using Senticode.Xamarin.Tools.Core.Localize;
using Senticode.Xamarin.Tools.MVVM.Abstractions;
using Senticode.Xamarin.Tools.MVVM.Validations;

using Simplex.Common.Interfaces.Services.Data;
using Simplex.Common.Strings;
using Simplex.Mobile.Commands.Navigation;
using Simplex.Mobile.Services.Data;
using Simplex.Mobile.Staff.ValidationRules;
using Simplex.Mobile.Views;

using Unity;

using Xamarin.Forms;

namespace Simplex.Mobile.ViewModels.Menu
{
    /// <summary>
    /// Settings menu: edits the web service address; a valid address is saved once the user
    /// confirms, and all data is then loaded again from it.
    /// </summary>
    internal class SettingsMenuViewModel : ViewModelBase<AppCommands, AppSettings>
    {
        private Command _saveCommand;

        public SettingsMenuViewModel(IUnityContainer container)
        {
            container.RegisterInstance(this);

            Title = ResourceKeys.Settings;

            WebAddress = new ValidatableObject<string> { Value = AppSettings.WebServiceAddressString };
            WebAddress.Validations.Add(new IsUriRule<string> { ValidationMessage = ResourceKeys.IsUriValidationMessage.L() });
        }

        public ValidatableObject<string> WebAddress { get; }

        public Command SaveCommand => _saveCommand ?? (_saveCommand = new Command(ExecuteSave));

        private async void ExecuteSave()
        {
            // An invalid address only shows the rule's message under the entry; nothing is saved.
            if (!WebAddress.Validate() || !await ((MainPage)Application.Current.MainPage).ProcessWebAddressChange())
            {
                return;
            }

            AppSettings.WebServiceAddressString = WebAddress.Value;
            await AppSettings.SaveAsync();

            Container.Resolve<NavigateToMenuCommand>().Execute(MenuKind.Main);
            Container.Resolve<NavigateToPageCommand>().Execute(PageKind.Home);

            await ((SensorDataSourceScheduler)Container.Resolve<ISensorDataSourceScheduler>()).GetAllFromNewAddressAsync();
        }
    }
}
