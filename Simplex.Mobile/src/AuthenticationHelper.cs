/*
 * Reads access_token and token_type from a URL's query string and logs in with them through the
 * IAuthenticationService from DependencyService.
 */
using System.Threading.Tasks;
using System.Web;
using Simplex.Common.Interfaces.Services.Data;
using Xamarin.Forms;


namespace Simplex.Mobile
{
    public static class AuthenticationHelper
    {
        public static async Task ObtainTokenFromUrlAndLogin(string url)
        {
            // A URL without '?' does nothing, and no login is attempted.
            if(url.Contains("?"))
            {
                var queryParameters = HttpUtility.ParseQueryString(url.Substring(url.IndexOf('?')));
                var accessToken = queryParameters.Get("access_token");
                var tokenType = queryParameters.Get("token_type");
                await DependencyService.Resolve<IAuthenticationService>().Login(tokenType, accessToken);
            }
        }
    }
}
