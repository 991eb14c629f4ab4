/*
 * Runs the confirm action of the TEDS tag removal popup. The popup is closed first, then the
 * connection is checked and the current role is fetched and written to HomeViewModel. Only Editor,
 * Admin or Organization admin may call RemoveTagTeds and save the selected sensor. HomeViewModel
 * stays busy throughout, and the finally block releases it whatever the outcome.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using Senticode.Xamarin.Tools.MVVM.Attributes;
using Simplex.Common.Interfaces.Services.Data;
using Simplex.Mobile.Services.Data;
using Simplex.Mobile.ViewModels.Abstractions;
using Simplex.Mobile.Views;
using Simplex.Mobile.Views.Pages.Dialogs;
using Unity;
using Xamarin.Forms;

namespace Simplex.Mobile.ViewModels.Dialogs
{
    [RequiredView(typeof(RemoveTagTedsDialog))]
    internal class RemoveTagTedsDialogViewModel : DialogViewModelBase
    {
        private readonly IUnityContainer _container;
        private bool _isEnabled;
        private string _tagTedsValue;

        public RemoveTagTedsDialogViewModel(IUnityContainer container)
        {
            _container = container;
            IsEnabled = true;

            RemoveTagTedsCommand = new Command(UpdateValue);
        }

        public System.Windows.Input.ICommand RemoveTagTedsCommand { get; set; }

        /// <summary>
        /// Bound to RemoveTagTedsCommand; as an async void method it swallows its own exceptions,
        /// because no caller can observe them.
        /// </summary>
        private async void UpdateValue()
        {
            // IsEnabled is not restored anywhere in this class, so later presses on this instance
            // find it false.
            IsEnabled = false;

            var homeVm = _container.Resolve<HomeViewModel>();

            try
            {
                homeVm.SetIsBusy(true);

                await _container.Resolve<INavigation>().PopPopupAsync();

                if (!await _container.Resolve<SensorDataSourceScheduler>().CheckConnection())
                {
                    await ((MainPage) Application.Current.MainPage).ProcessNoConnection();

                    homeVm.SetIsBusy(false);

                    return;
                }

                var role = await _container.Resolve<IAuthenticationService>().GetCurrentRole();

                _container.Resolve<HomeViewModel>().CurrentUserRole = role;

                // An empty role logs the user out and then still falls into the not-authorized
                // branch below.
                if (string.IsNullOrEmpty(role))
                {
                    await _container.Resolve<IAuthenticationService>().Logout();
                }

                // Lower-casing both sides makes the role match case-insensitive, so for example
                // organization ADMIN is accepted.
                if (string.IsNullOrEmpty(role) ||
                    role.ToLower() != "Editor".ToLower() &&
                    role.ToLower() != "Admin".ToLower() &&
                    role.ToLower() != "Organization admin".ToLower())
                {
                    await ((MainPage) Application.Current.MainPage).UserNotAuthorizedOrDoesNotHaveRights();

                    homeVm.SetIsBusy(false);

                    return;
                }

                // RemoveTagTeds takes no arguments, so TagTedsValue does not reach it; a false
                // result skips the save.
                if (!homeVm.RemoveTagTeds())
                {
                    homeVm.SetIsBusy(false);
                    return;
                }

                await homeVm.SaveSelectedSensor();
            }
            catch (Exception)
            {
            }
            finally
            {
                // Guarded by IsBusy so the flag is cleared only if an earlier branch has not
                // already done it.
                if (homeVm.IsBusy)
                {
                    homeVm.SetIsBusy(false);
                }
            }
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetProperty(ref _isEnabled, value);
        }

        public string TagTedsValue
        {
            get => _tagTedsValue;
            set => SetProperty(ref _tagTedsValue, value);
        }
    }
}
