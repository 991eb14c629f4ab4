/*
 * Builds configured IWebClient instances. Each call creates a CustomHttpClient over a retry
 * handler wrapping an HttpClientHandler, and sets a JSON Accept header and a 15-second timeout. It
 * then takes the Authorization header from explicit arguments or from the authentication service's
 * current login, and applies the settings' base address and any extra headers. The constructor
 * needs a container that can resolve IWebClientSettings and IAuthenticationService.
 */
using Simplex.Common.Interfaces.Services.Web;
using Simplex.Common.Interfaces.Services.Web.Staff;
using Simplex.Common.Web.Infrastructure.Staff;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Threading;
using System.Threading.Tasks;
using Simplex.Common.Interfaces.Services.Data;
using System.Security.Cryptography.X509Certificates;
using Simplex.Common.Web.Infrastructure;
using Unity;


namespace Simplex.Mobile.WebClientModule.Services.Internal
{
    /// <summary>
    /// The whole purpose of this thing is to create HttpClient with token/additional headers and default values.
    /// </summary>
    public class WebClientFactory
        : IWebClientFactory, IWebClientSettingsHolder
    {
        private readonly IAuthenticationService _authenticationService;

        /// <summary>
        /// Registers itself first, so anything resolving WebClientFactory from this container
        /// afterwards gets this same object.
        /// </summary>
        public WebClientFactory(Unity.IUnityContainer container)
        {
            container.RegisterInstance(this);
            WebClientSettings = container.Resolve<IWebClientSettings>();

            _authenticationService = container.Resolve<IAuthenticationService>();
        }

        public IWebClientSettings WebClientSettings { get; }

        /// <inheritdoc />
        public IWebClient GetClient(string tokenType = null, string accessToken = null,
            TimeSpan? timeout = null, Dictionary<string, string> additionalHeaders = null)
        {
            // A new handler chain is built on every call, so clients share no handler; the
            // callback accepts a certificate only when sslPolicyErrors is None.
            var httpClient = new CustomHttpClient(new HttpRetryMessageHandler
            {
                InnerHandler = new HttpClientHandler
                {
                    ServerCertificateCustomValidationCallback =
                        (message, certificate, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; }
                }
            });


            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            httpClient.Timeout = TimeSpan.FromSeconds(15);

            // Both parts are needed: passing only accessToken, for example, falls through to the
            // logged-in user's token, or to no Authorization header.
            if (tokenType != null && accessToken != null)
            {
                httpClient.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue(tokenType, accessToken);
            }
            else if (_authenticationService.Logined)
            {
                httpClient.DefaultRequestHeaders.Authorization =
                    new AuthenticationHeaderValue(_authenticationService.TokenType,
                        _authenticationService.AccessToken);
            }
            else
            {
                httpClient.DefaultRequestHeaders.Authorization = null;
            }

            if (timeout.HasValue)
            {
                // Replaces the 15-second default, so TimeSpan.FromSeconds(60) allows a one-minute
                // request.
                httpClient.Timeout = timeout.Value;
            }

            // Read on every call, so a settings change affects only clients created afterwards; a
            // null or non-absolute address string makes the Uri constructor throw.
            httpClient.BaseAddress = new Uri(WebClientSettings.WebServiceAddressString);

            if (additionalHeaders != null)
            {
                foreach (var (key, value) in additionalHeaders)
                {
                    // These become defaults sent with every request from this client.
                    httpClient.DefaultRequestHeaders.Add(key, value);
                }
            }

            return httpClient;
        }

        public class CustomHttpClient : HttpClient, IWebClient
        {
            public CustomHttpClient(HttpMessageHandler messageHandler)
                : base(messageHandler)
            {
            }

            public Uri RequestBaseAddress { get; set; }

            public override Task<HttpResponseMessage> SendAsync(
                HttpRequestMessage request, CancellationToken cancellationToken)
            {
                if (RequestBaseAddress != null)
                    request.RequestUri = new Uri(RequestBaseAddress, request.RequestUri.AbsolutePath);

                return base.SendAsync(request, cancellationToken);
            }

            Task<HttpResponseMessage> IWebClient.SendAsync(
                HttpRequestMessage request, HttpCompletionOption completionOption, CancellationToken cancellationToken)
            {
                // Calls made through this IWebClient overload go straight to the base method, so
                // RequestBaseAddress is not applied to them.
                return base.SendAsync(request, completionOption, cancellationToken);
            }
        }
    }
}
