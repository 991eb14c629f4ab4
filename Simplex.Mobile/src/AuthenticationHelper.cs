using System.Threading.Tasks;
using System.Web;
using Simplex.Common.Interfaces.Services.Data;
using Xamarin.Forms;


namespace Simplex.Mobile
{
    public static class AuthenticationHelper
    {
        /// <summary>
        /// Does nothing when the link has no query part; a missing parameter reaches Login as null.
        /// </summary>
        public static async Task ObtainTokenFromUrlAndLogin(string url)
        {
            if(url.Contains("?"))
            {
                var parseQueryString = HttpUtility.ParseQueryString(url.Substring(url.IndexOf('?')));
                var accessToken = parseQueryString.Get("access_token");
                var tokenType = parseQueryString.Get("token_type");
                await DependencyService.Resolve<IAuthenticationService>().Login(tokenType, accessToken);
            }
        }
    }
}
