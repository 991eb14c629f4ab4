using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Simplex.Common.Web.Infrastructure.API.Controllers;
using Simplex.Mobile.WebClientModule.Services.Internal;

namespace Simplex.Mobile.Services.Data
{
    /// <summary>
    /// Signs in at the given web service with the password grant of its identity server and keeps
    /// the token it hands out.
    /// </summary>
    public class HubService : IDisposable
    {
        private WebClientFactory.CustomHttpClient _webClient;

        public string AccessToken { get; private set; }

        public string TokenType { get; private set; }

        /// <summary>
        /// Returns false when the credentials are refused or the server cannot be reached.
        /// </summary>
        public async Task<bool> LoginAsync(string webServiceAddress, string login, string password)
        {
            try
            {
                _webClient = new WebClientFactory.CustomHttpClient(new HttpClientHandler())
                {
                    BaseAddress = new Uri(webServiceAddress)
                };

                (TokenType, AccessToken) = await new IdentityServerClient(_webClient, Constants.ClientId, Constants.ClientSecret)
                    .GetAccessTokenAsync(login, password, CancellationToken.None);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void Dispose()
        {
            _webClient?.Dispose();
        }
    }
}
