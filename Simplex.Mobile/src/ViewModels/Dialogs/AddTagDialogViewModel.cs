/*
 * Handles the dialog that adds a typed tag to the sensor selected on the home screen. The
 * constructor reads that sensor once to build the button and signal-name texts, and AddTagCommand
 * runs UpdateValue, which queues its work on the main thread. That work closes the popup, then
 * checks the connection, role, selection and duplicates in that order. It writes the tag into the
 * first free of three tag slots on HomeViewModel, saves the sensor and applies a tag filter. Each
 * exit path of the queued work lowers the home busy flag itself.
 */
using System;
using System.Linq;
using System.Windows.Input;

using Rg.Plugins.Popup.Extensions;

using Senticode.Base.Contexts.Data;
using Senticode.Xamarin.Tools.Core.Localize;
using Senticode.Xamarin.Tools.MVVM.Abstractions;
using Senticode.Xamarin.Tools.MVVM.Attributes;
using Senticode.Xamarin.Tools.MVVM.Extensions;

using Simplex.Common.Interfaces;
using Simplex.Common.Interfaces.Enums;
using Simplex.Common.Interfaces.Models;
using Simplex.Common.Interfaces.Models.Sensor.SensorUIObject;
using Simplex.Common.Interfaces.Services.Data;
using Simplex.Common.Interfaces.Services.Web;
using Simplex.Common.Strings;
using Simplex.Mobile.Models;
using Simplex.Mobile.Services.Data;
using Simplex.Mobile.ViewModels.Abstractions;
using Simplex.Mobile.Views;
using Simplex.Mobile.Views.Pages.Dialogs;

using Unity;

using Xamarin.Forms;

namespace Simplex.Mobile.ViewModels.Dialogs
{
    [RequiredView(typeof(AddTagDialog))]
    internal class AddTagDialogViewModel : DialogViewModelBase
    {
        private readonly IUnityContainer _container;

        public AddTagDialogViewModel(IUnityContainer container)
        {
            _container = container;

            IsEnabled = true;
            AddTagCommand = new Command(UpdateValue);
            _homeViewModel = _container.Resolve<HomeViewModel>();

            // Both texts are built once here, so a later change of the selected sensor does not
            // update them. With no sensor selected, the button text ends with the localized "to"
            // text and a space.
            ButtonText = ResourceKeys.AddTagText.L() + Environment.NewLine + ResourceKeys.ToText.L() + " " + (_homeViewModel.SelectedSensor == null ? string.Empty : _homeViewModel.SelectedSensor.SignalName);
            SignalNameText = _homeViewModel.SelectedSensor == null ? string.Empty : _homeViewModel.SelectedSensor.SignalName;
        }

        private readonly HomeViewModel _homeViewModel;
        private bool _isEnabled;
        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetProperty(ref _isEnabled, value);
        }

        private string _tagValue;
        public string TagValue
        {
            get => _tagValue;
            set => SetProperty(ref _tagValue, value);
        }

        private string _buttonText;
        public ICommand AddTagCommand { get; set; }

        public string ButtonText
        {
            get => _buttonText;
            set => SetProperty(ref _buttonText, value);
        }

        private string _signalNameText;
        public string SignalNameText
        {
            get => _signalNameText;
            set => SetProperty(ref _signalNameText, value);
        }

        private void UpdateValue()
        {
            try
            {
                // Cleared before the work is queued; nothing in this class sets it back to true.
                IsEnabled = false;

                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Busy is raised first, and each return below lowers it again.
                    _homeViewModel.SetIsBusy(true);

                    await _container.Resolve<INavigation>().PopPopupAsync(true);

                    // A failed connection check stops here, before any role lookup or change to
                    // the sensor.
                    if (!await _container.Resolve<SensorDataSourceScheduler>().CheckConnection())
                    {
                        await ((MainPage)App.Current.MainPage).ProcessNoConnection();
                        _homeViewModel.SetIsBusy(false);

                        return;
                    }

                    string role = await _container.Resolve<IAuthenticationService>().GetCurrentRole();

                    // A null role is turned into an empty string, so CurrentUserRole is given a
                    // string here.
                    if (string.IsNullOrEmpty(role))
                    {
                        role = string.Empty;
                    }

                    _container.Resolve<HomeViewModel>().CurrentUserRole = role;

                    // With no role the user is logged out. The check below then also rejects the
                    // empty role, because it matches none of the three names.
                    if (string.IsNullOrEmpty(role))
                    {
                        await _container.Resolve<IAuthenticationService>().Logout();
                    }

                    // Roles are compared case-insensitively against three names. For example,
                    // "admin" passes, while "Viewer" or an empty role shows the no-rights message
                    // and stops.
                    if (role != null
                        && !string.Equals(role, "Editor", StringComparison.CurrentCultureIgnoreCase)
                        && !string.Equals(role, "Admin", StringComparison.CurrentCultureIgnoreCase)
                        && !string.Equals(role, "Organization admin", StringComparison.CurrentCultureIgnoreCase))
                    {
                        await ((MainPage)App.Current.MainPage).UserNotAuthorizedOrDoesNotHaveRights();
                        _homeViewModel.SetIsBusy(false);

                        return;
                    }

                    // With no sensor selected there is nothing to add the tag to.
                    if (_homeViewModel.SelectedSensor == null)
                    {
                        _homeViewModel.SetIsBusy(false);

                        return;
                    }

                    //// Check already existing tag
                    if (_homeViewModel.SelectedSensor.Tags.Any(t => t == TagValue))
                    {
                        await ((MainPage)App.Current.MainPage).ProcessTagAlreadyExists();
                        _homeViewModel.SetIsBusy(false);

                        return;
                    }

                    if (string.IsNullOrEmpty(_homeViewModel.TagRFIDBarCodeI))
                    {
                        _homeViewModel.TagRFIDBarCodeI = TagValue;
                    }
                    else if (string.IsNullOrEmpty(_homeViewModel.TagRFIDBarCodeII))
                    {
                        _homeViewModel.TagRFIDBarCodeII = TagValue;
                    }
                    else if (string.IsNullOrEmpty(_homeViewModel.TagRFIDBarCodeIII))
                    {
                        _homeViewModel.TagRFIDBarCodeIII = TagValue;
                    }
                    else
                    {
                        // The popup was closed before the checks; it is closed here only if it is still shown.
                        if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Any(p => p.BindingContext == this))
                            await _container.Resolve<INavigation>().PopPopupAsync(true);
                        _homeViewModel.SetIsBusy(false);

                        return;
                    }

                    // Reached only after a slot was filled. The home view then switches to the
                    // TabPageKind.S tab and filters by the new tag.
                    await _homeViewModel.SaveSelectedSensor();
                    _homeViewModel.SelectedPage = TabPageKind.S;
                    _homeViewModel.ApplyFilterWithTagAdding(TagValue);
                    _homeViewModel.SetIsBusy(false);
                });
            }
            catch (Exception e)
            {
            }
            finally
            {
                // This runs once the work is queued, which may be before the queued work has run.
                // The queued work lowers the busy flag on its own paths.
                if (_homeViewModel.IsBusy)
                {
                    _homeViewModel.SetIsBusy(false);
                }
            }
        }
    }
}
