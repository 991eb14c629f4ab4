using System;
using System.ComponentModel;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Senticode.Base.Interfaces;
using Senticode.Base.Services;
using Simplex.Common.Interfaces.Services.Data;
using Simplex.Common.Interfaces.Services.Web.Staff;
using Simplex.Common.Web.Infrastructure.Extensions;
using Unity;
using static Simplex.Common.Web.Infrastructure.API.WebApi;

namespace Simplex.Mobile.Services
{
    /// <summary>
    /// The sign-in state is the token pair in AppSettings, which LoginCommand writes and Login and
    /// Logout set and clear. LoginedChanged is raised when a settings change flips the state.
    /// </summary>
    public class AuthenticationService : ServiceBase, IAuthenticationService
    {
        private readonly IUnityContainer _container;
        private readonly AppSettings _appSettings;
        private bool _logined;

        public AuthenticationService(IUnityContainer container, AppSettings appSettings)
        {
            _container = container;
            _appSettings = appSettings;

            // Registered as the one instance, so every later resolve shares this state.
            container.RegisterInstance<IAuthenticationService>(this);
        }

        public bool Logined => !string.IsNullOrEmpty(AccessToken);

        public string AccessToken => _appSettings.Token;

        public string TokenType => _appSettings.TokenType;

        public event EventHandler LoginedChanged;

        /// <summary>
        /// Settings changes are followed only between Initialize and Release.
        /// </summary>
        public override IResult Initialize()
        {
            return Initialize(() => _appSettings.PropertyChanged += AppSettingsOnPropertyChanged);
        }

        public override IResult Release()
        {
            return Release(() => _appSettings.PropertyChanged -= AppSettingsOnPropertyChanged);
        }

        private void AppSettingsOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Logined == _logined)
            {
                return;
            }

            _logined = Logined;
            LoginedChanged?.Invoke(this, EventArgs.Empty);
        }

        public Task Login(string tokenType, string accessToken)
        {
            _appSettings.TokenType = tokenType;
            _appSettings.Token = accessToken;
            return Task.CompletedTask;
        }

        public Task Logout()
        {
            _appSettings.Token = null;
            _appSettings.TokenType = null;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Asks the back end for the signed-in user's role; a refused or failed call gives an empty
        /// role.
        /// </summary>
        public async Task<string> GetCurrentRole()
        {
            try
            {
                var webClient = _container.Resolve<IWebClientFactory>().GetClient();
                var request = new HttpRequestMessage(HttpMethod.Get, AuthenticateApiController.GetMyRole());
                var response = await webClient.SendAsync(request, CancellationToken.None);

                return response.IsSuccessStatusCode
                    ? (await response.Content.ReadAsStringAsync()).ToObjectResultFromJsonString<string>().Object
                    : string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
