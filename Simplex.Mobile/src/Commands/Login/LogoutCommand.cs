/*
 * Logs the user out in one sequence. It clears the stored sensors through the model controller,
 * calls the authentication service's Logout, clears the home screen's sensors and closes the open
 * dialog. The command is enabled again whatever happens. OpenLogoutView builds a redirect URI for
 * the current platform and opens the web service's OAuth logout page with Launcher.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Senticode.Xamarin.Tools.Core.Abstractions.Staff;
using Simplex.Common.Entities;
using Simplex.Common.Interfaces.Services.Data;
using Unity;
using Xamarin.Essentials;

namespace Simplex.Mobile.Commands.Login
{
    public class LogoutCommand : CommandBase
    {
        private readonly IUnityContainer _container;
        private readonly AppSettings _appSettings;

        private readonly string AppId = "com.zalvero.simplex.mobile";
        public LogoutCommand(IUnityContainer container, AppSettings appSettings)
        {
            _container = container;
            _appSettings = appSettings;

            _container.RegisterInstance(this);
        }

        public override async void Execute(object parameter)
        {
            Disable();

            try
            {
                // The steps stop at the first exception. If logout throws, the dialog stays open.
                var modelController = _container.Resolve<ModelController>();
                // Replacing with an empty sequence removes every stored sensor. It runs while still
                // logged in, as the model controller replaces its list only then.
                await modelController.ReplaceAllObjectsAsync<Sensor>(Enumerable.Empty<Sensor>());

                await _container.Resolve<IAuthenticationService>().Logout();

                // The home screen's sensor list is cleared only after Logout has returned without
                // throwing.
                var homeViewModel = _container.Resolve<ViewModels.HomeViewModel>();
                homeViewModel.ClearSensors();

                homeViewModel.AppCommands.CloseDialogCommand.Execute(null);
            }
            catch (Exception e)
            {
                // ignored
            }
            finally
            {
                Enable();
            }
        }

        private async Task OpenLogoutView()
        {
            // An empty query string gives an empty collection, and its ToString URL-encodes the
            // pairs added to it.
            var query = HttpUtility.ParseQueryString(string.Empty);
            // The localhost redirect applies on platforms other than Android and iOS. Android adds
            // AppId to the imcauth scheme, and iOS uses the bare scheme.
            var redirectUri = "https://localhost/";
            if (DeviceInfo.Platform == DevicePlatform.Android)
                redirectUri = $"imcauth://{AppId}";

            if (DeviceInfo.Platform == DevicePlatform.iOS)
                redirectUri = $"imcauth://";

            query.Add("redirect_uri", redirectUri);

            // The path starts with a slash, so it replaces any path in WebServiceAddressString and
            // keeps only that address's scheme, host and port.
            var uriBuilder = new UriBuilder(new Uri(new Uri(_appSettings.WebServiceAddressString), "/identity/oauth/logout"))
            {
                Query = query.ToString()
            };

            await Launcher.TryOpenAsync(uriBuilder.Uri);
        }
    }
}
