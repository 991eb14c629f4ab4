/*
 * Handles the confirm action of the remove-tag popup. It closes the popup, checks connectivity and
 * reloads the user's role. Only for Editor, Admin or Organization admin does it remove TagValue
 * from the HomeViewModel and save the selected sensor. HomeViewModel's busy flag is raised for the
 * whole run and cleared on every exit path, including swallowed exceptions.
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
    [RequiredView(typeof(RemoveTagDialog))]
    internal class RemoveTagDialogViewModel : DialogViewModelBase
    {
        private readonly IUnityContainer _container;
        private bool _isEnabled;
        private string _tagValue;

        public RemoveTagDialogViewModel(IUnityContainer container)
        {
            _container = container;
            IsEnabled = true;

            RemoveTagCommand = new Command(UpdateValue);
        }

        public System.Windows.Input.ICommand RemoveTagCommand { get; set; }

        /// <summary>
        /// This is async void because Command takes a plain action, and exceptions are caught below
        /// because nothing awaits this method.
        /// </summary>
        private async void UpdateValue()
        {
            // Never set back to true here, so the dialog stays disabled after the first press.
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

                // The role is stored on HomeViewModel even when it is empty, before any rights
                // check.
                _container.Resolve<HomeViewModel>().CurrentUserRole = role;

                if (string.IsNullOrEmpty(role))
                {
                    await _container.Resolve<IAuthenticationService>().Logout();
                }

                // The comparison ignores case: ADMIN passes, Viewer fails, and an empty role fails
                // after the logout above.
                if (string.IsNullOrEmpty(role) ||
                    role.ToLower() != "Editor".ToLower() &&
                    role.ToLower() != "Admin".ToLower() &&
                    role.ToLower() != "Organization admin".ToLower())
                {
                    await ((MainPage) Application.Current.MainPage).UserNotAuthorizedOrDoesNotHaveRights();

                    homeVm.SetIsBusy(false);

                    return;
                }

                // A false result ends the run without saving.
                if (!homeVm.RemoveTag(TagValue))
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
                // Clears the busy flag after an exception, and after success once
                // SaveSelectedSensor has finished.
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
        
        public string TagValue
        {
            get => _tagValue;
            set => SetProperty(ref _tagValue, value);
        }
    }
}
