using System;
using Simplex.Common.Web.Infrastructure.Models;

namespace Simplex.Common.Web.Infrastructure.API.Controllers
{
    /// <summary>
    /// Authentication service helper.
    /// </summary>
    public class AuthenticationApi
    {
        /// <summary>
        /// Returns full path for the action - Register.
        /// </summary>
        public string Register() => $"/identity/api/{nameof(AuthenticationApi)}/{nameof(Register)}";

        /// <summary>
        /// Returns full path for the action - RegisterExternal.
        /// </summary>
        public string RegisterExternal() => $"/identity/api/{nameof(AuthenticationApi)}/{nameof(RegisterExternal)}";

        /// <summary>
        /// Path for linking an external login to an account.
        /// </summary>
        public string AddExternalLogin() => $"/identity/api/{nameof(AuthenticationApi)}/{nameof(AddExternalLogin)}";
        
        /// <summary>
        /// Returns full path for the Open Id Configuration action.
        /// </summary>
        public string OpenIdConfig() => "/identity/.well-known/openid-configuration";
        
        /// <summary>
        /// Returns full base on token end point and the action - Token.
        /// </summary>
        public string Token(string tokenEndpoint)
        {
            var uri = new Uri(tokenEndpoint);
            
            return $"/identity{uri.AbsolutePath}";
        }

        /// <summary>
        /// Path for signing in with an external provider.
        /// </summary>
        public string ExternalAuthenticate() => $"/identity/api/{nameof(AuthenticationApi)}/{nameof(ExternalAuthenticate)}";
        
        public string GetMyRole() => $"/identity/api/{nameof(AuthenticationApi)}/{nameof(GetMyRole)}";

        public string GetMyName() => $"/identity/api/{nameof(AuthenticationApi)}/{nameof(GetMyName)}";
    }
}
