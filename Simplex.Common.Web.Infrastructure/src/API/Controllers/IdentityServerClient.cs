/*
 * Obtains a password-grant access token in two requests through the injected IWebClient.
 * GetAccessTokenAsync first calls ReadConfiguration, which GETs the OpenID configuration path and
 * stores its string-valued properties in _config. RetrieveAccessToken then reads token_endpoint
 * from _config, turns it into an /identity-prefixed path, and POSTs a form-encoded grant with the
 * login, password and client id, sending the client secret as the Basic header value.
 * JsonToDictionary flattens both JSON replies into string maps, and GetAccessTokenAsync returns
 * token_type and access_token from the second. Either request with a non-success status throws an
 * Exception carrying the numeric code.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Simplex.Common.Interfaces.Services.Web.Staff;

namespace Simplex.Common.Web.Infrastructure.API.Controllers
{
    public class IdentityServerClient
    {
        private readonly IWebClient _webClient;
        private readonly string _clientId;
        private readonly string _clientSecret;

        /// <summary>
        /// Set by ReadConfiguration and read by RetrieveAccessToken; it is null until the first
        /// successful configuration read and is replaced on every GetAccessTokenAsync call.
        /// </summary>
        private IDictionary<string, string> _config;

        public IdentityServerClient(IWebClient webClient, string clientId, string clientSecret)
        {
            _webClient = webClient;
            _clientId = clientId;
            _clientSecret = clientSecret;
        }

        /// <summary>
        /// Get auth information.
        /// </summary>
        /// <param name="login">User name</param>
        /// <param name="password">User password</param>
        /// <param name="cancellationToken"><see cref="CancellationToken"/></param>
        /// <returns>Item1 - token type, Item2 - token</returns>
        public async Task<(string, string)> GetAccessTokenAsync(string login, string password, CancellationToken cancellationToken)
        {
            // Must run first, because it fills _config, which RetrieveAccessToken needs for the
            // token endpoint.
            await ReadConfiguration(cancellationToken);
            var tokenDictionary = await RetrieveAccessToken(login, password, cancellationToken);

            // If either key is missing, or holds a non-string JSON value, this throws
            // KeyNotFoundException, since JsonToDictionary keeps only string properties.
            return (tokenDictionary["token_type"], tokenDictionary["access_token"]);
        }

        /// <summary>
        /// Read configuration.
        /// </summary>
        /// <param name="token"><see cref="CancellationToken"/></param>
        private async Task ReadConfiguration(CancellationToken token)
        {
            var url = WebApi.AuthenticateApiController.OpenIdConfig();
            var request = new HttpRequestMessage(HttpMethod.Get, url);
            var response = await _webClient.SendAsync(request, token);
            if (response.IsSuccessStatusCode)
            {
                var responseResult = await response.Content.ReadAsStringAsync();
                _config = JsonToDictionary(responseResult);
            }
            else
            {
                throw new Exception($"Web authenticate error: code {(int)response.StatusCode}");
            }
        }

        /// <summary>
        /// Retrieve access token.
        /// </summary>
        /// <param name="login">User name</param>
        /// <param name="password">User password</param>
        /// <param name="token"><see cref="CancellationToken"/></param>
        /// <returns>Authenticate information</returns>
        private async Task<IDictionary<string, string>> RetrieveAccessToken(string login, string password, CancellationToken token)
        {
            IDictionary<string, string> tokenDictionary = null;
            if (_config != null)
            {
                string url = WebApi.AuthenticateApiController.Token(_config["token_endpoint"]);
                var request = new HttpRequestMessage(HttpMethod.Post, url)
                {
                    Content = new StringContent($"grant_type=password&client_id={_clientId}&username={Uri.EscapeDataString(login ?? string.Empty)}&password={Uri.EscapeDataString(password ?? string.Empty)}", Encoding.UTF8, "application/x-www-form-urlencoded")
                };
                request.Headers.Add("Authorization", $"Basic {_clientSecret}");
                var response = await _webClient.SendAsync(request, token);

                if (response.IsSuccessStatusCode)
                {
                    var responseResult = await response.Content.ReadAsStringAsync();
                    tokenDictionary = JsonToDictionary(responseResult);
                }
                else
                {
                    throw new Exception($"Web authenticate error: code {(int)response.StatusCode}");
                }
            }

            // Null only when _config is null, which GetAccessTokenAsync rules out because
            // ReadConfiguration either sets it or throws.
            return tokenDictionary;
        }

        /// <summary>
        /// Keeps only top-level properties whose value is a JSON string, so
        /// {"access_token":"abc","expires_in":3600} yields just access_token=abc. Null input throws
        /// NullReferenceException, and invalid JSON makes JObject.Parse throw.
        /// </summary>
        private static IDictionary<string, string> JsonToDictionary(string json)
        {
            if (json == null)
            {
                throw new NullReferenceException();
            }

            var jObject = JObject.Parse(json);
            var dictionary = new Dictionary<string, string>();
            foreach (var child in jObject.Children<JProperty>())
            {
                if (child.Value != null && child.Value.Type == JTokenType.String)
                {
                    dictionary.Add(child.Name, child.Value.ToString());
                }
            }

            return dictionary;
        }
    }
}
