/*
 * Hosts the app's flyout-and-detail shell and shows the alert dialogs that other code awaits, with
 * texts taken from localized resource keys. The two confirmation dialogs return whether the user
 * accepted, and the other dialogs are single-button notices. On a back press it first restarts the
 * home view model's filtering with an empty string when that model holds a scan value. Then, while
 * the flyout is closed, it pops any open popups and swallows the press instead of navigating back.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Senticode.Xamarin.Tools.Core;
using Senticode.Xamarin.Tools.Core.Localize;
using Simplex.Mobile.ViewModels;
using Simplex.Mobile.Views.Pages;
using Simplex.Common.Strings;
using Unity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Simplex.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : MasterDetailPage
    {
        public MainPage()
        {
            InitializeComponent();
        }

        public async Task FailedToLogInToTheServer()
        {
            await DisplayAlert(ResourceKeys.Warning.L(), ResourceKeys.FailedToLogInToTheServer.L(),
                ResourceKeys.Ok.L());
        }

        /// <summary>
        /// Two-button DisplayAlert resolves to true when the accept button (Ok) is tapped and false
        /// on Cancel, so callers can branch on the result.
        /// </summary>
        public async Task<bool> ProcessWebAddressChange()
        {
            return await DisplayAlert(ResourceKeys.Confirmation.L(), ResourceKeys.SaveAndConnectMessage.L(),
                ResourceKeys.Ok.L(), ResourceKeys.Cancel.L());
        }

        public async Task ProcessCanNotLoadFirstTime()
        {
            await DisplayAlert(ResourceKeys.Warning.L(), ResourceKeys.CanNotLoadDataFirstTimeMessage.L(),
                ResourceKeys.Ok.L());
        }

        public async Task UserNotAuthorizedOrDoesNotHaveRights()
        {
            await DisplayAlert(ResourceKeys.Warning.L(), ResourceKeys.UserNotAuthorizedOrDoesNotHaveRights.L(),
                ResourceKeys.Ok.L());
        }

        /// <summary>
        /// The message is built as three lines: the localized notice, then the localized client
        /// label with the passed client value, then the server label with the server value.
        /// </summary>
        public async Task ApiNotSupported(string client, string server)
        {
            await DisplayAlert(ResourceKeys.Warning.L(),
                ResourceKeys.ApiNotSupported.L() + Environment.NewLine +
                ResourceKeys.Client.L() + ": " + client + Environment.NewLine +
                ResourceKeys.Server.L() + ": " + server, ResourceKeys.Ok.L());
        }

        public async Task ProcessCanNotLoadNewAddress()
        {
            await DisplayAlert(ResourceKeys.Warning.L(), ResourceKeys.CanNotLoadDataFromGivenAddressMessage.L(),
                ResourceKeys.Ok.L());
        }

        public async Task ProcessCanNotUpdateData()
        {
            await DisplayAlert(ResourceKeys.Warning.L(), ResourceKeys.CanNotUpdateDataMessage.L(),
                ResourceKeys.Ok.L());
        }

        public async Task ProcessTagAlreadyExists()
        {
            await DisplayAlert(ResourceKeys.Warning.L(), ResourceKeys.TagAlreadyExistsMessage.L(),
                ResourceKeys.Ok.L());
        }

        public async Task ProcessWrongTag()
        {
            await DisplayAlert(ResourceKeys.Warning.L(), ResourceKeys.WrongTagMessage.L(), ResourceKeys.Ok.L());
        }
        public async Task ProcessCantLoadSensorImage()
        {
            await DisplayAlert(ResourceKeys.Warning.L(), ResourceKeys.CantLoadSensorImageMessage.L(), ResourceKeys.Ok.L());
        }

        public async Task ProcessCantUpdateSensorImage()
        {
            await DisplayAlert(ResourceKeys.Warning.L(), ResourceKeys.CantUpdateSensorImageMessage.L(), ResourceKeys.Ok.L());
        }

        public async Task ProcessCantDeleteSensorImage()
        {
            await DisplayAlert(ResourceKeys.Warning.L(), ResourceKeys.CantDeleteSensorImageMessage.L(), ResourceKeys.Ok.L());
        }

        /// <summary>
        /// The result is true only when the user taps Yes, and false on Cancel.
        /// </summary>
        public async Task<bool> ProcessDeletePicture()
        {
            return await DisplayAlert(ResourceKeys.Confirmation.L(), ResourceKeys.WantDeletePictureMessage.L(),
                ResourceKeys.Yes.L(), ResourceKeys.Cancel.L());
        }

        public async Task ProcessNoPermissionToSelectPicture()
        {
            await DisplayAlert(ResourceKeys.Warning.L(), ResourceKeys.NoPermissionToSelectPictureMessage.L(),
                ResourceKeys.Ok.L());
        }

        /// <summary>
        /// The non-unique name is appended on its own line after the localized notice.
        /// </summary>
        public async Task ProcessSignalNameNotUnique(string SignalName)
        {
            await DisplayAlert(ResourceKeys.Warning.L(), ResourceKeys.SignalNameNotUnique.L()+Environment.NewLine+ SignalName, ResourceKeys.Ok.L());
        }

        /// <summary>
        /// Title and button text are literal strings rather than resource keys, so only the passed
        /// message varies.
        /// </summary>
        public async Task ShowMessage(string message)
        {
          await DisplayAlert("Warning", message, "Ok");
        }

        /// <summary>
        /// Shows the no-connection text and the cannot-update text as two lines of one warning.
        /// </summary>
        public async Task ProcessNoConnection()
        {
            await DisplayAlert(ResourceKeys.Warning.L(), ResourceKeys.NoConnectionMessage.L()+Environment.NewLine+ ResourceKeys.CanNotUpdateDataMessage.L(), ResourceKeys.Ok.L());
        }

        /// <summary>
        /// Returning true marks the press as handled, so the platform neither navigates back nor
        /// leaves the page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // Runs before the flyout check, so the filtering reset happens on every back press,
            // whichever branch follows.
            CheckForReturnToSensorsTable();
            if (!IsPresented)
            {
                // Popups are popped on a started task that is not awaited, so true is returned at
                // once without waiting for the pops.
                Task.Factory.StartNew(async () =>
                {
                    if (Navigation.NavigationStack.Count > 0)
                    {
                        await Navigation.PopAllPopupAsync();
                    }
                });
                return true;
            }
            // While the flyout is open, the base class decides how the press is handled.
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Resets the home page's filtering when that page is showing and a scan value is set; each
        /// check below exits quietly when the shell is not shaped as expected.
        /// </summary>
        private void CheckForReturnToSensorsTable()
        {
            // Any exception is swallowed here, so a failure in the reset never blocks the
            // back-button handling that follows.
            try
            {
                MasterDetailPage mainPage = Application.Current.MainPage as MasterDetailPage;

                if (mainPage is null)
                {
                    return;
                }

                NavigationPage navigationPage = mainPage.Detail as NavigationPage;

                if (navigationPage is null)
                {
                     return;
                }

                // Acts only when the visible page of the detail navigation stack is HomePage.
                if (!(navigationPage.CurrentPage is HomePage))
                {
                   return;
                }

                HomeViewModel model = ServiceLocator.Container.Resolve<HomeViewModel>();

                if (model is null)
                {
                    return;
                }

                // The view model is marked busy around the filtering call and cleared right after,
                // since StartFiltering runs synchronously here.
                if (!string.IsNullOrEmpty(model.GetScanValue()))
                {
                    model.SetIsBusy(true);
                    model.StartFiltering(string.Empty);
                    model.SetIsBusy(false);
                }
            }
            catch (Exception)
            {
            }
          
        }
    }
}
