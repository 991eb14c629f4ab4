/*
 * Builds relative paths for user actions under /identity/api/UserSourceApi/. Each path ends in its
 * method name through nameof, so renaming a method changes the URL it returns.
 */
using System;

namespace Simplex.Common.Web.Infrastructure.API.Controllers
{
    /// <summary>
    /// Work with user source.
    /// </summary>
    public class UserSourceApi
    {
        /// <summary>
        /// Returns full path for the action - GetUsers.
        /// </summary>
        public string GetUsers() => $"/identity/api/{nameof(UserSourceApi)}/{nameof(GetUsers)}";

        public string GetUserClaims() => $"/identity/api/{nameof(UserSourceApi)}/{nameof(GetUserClaims)}";
		
		public string GetUsersWithClaim() => $"/identity/api/{nameof(UserSourceApi)}/{nameof(GetUsersWithClaim)}";

        public string SetUserClaim() => $"/identity/api/{nameof(UserSourceApi)}/{nameof(SetUserClaim)}";

        public string DeleteUser(Guid userGuid) => $"/identity/api/{nameof(UserSourceApi)}/{nameof(DeleteUser)}?{nameof(userGuid)}={userGuid}";

        /// <summary>
        /// The Guid uses its default hyphenated format. The password is percent-escaped, so a
        /// b&amp;c becomes a%20b%26c, and a null password becomes an empty value.
        /// </summary>
        public string SetUserPassword(Guid userGuid, string password) => $"/identity/api/{nameof(UserSourceApi)}/{nameof(SetUserPassword)}?{nameof(userGuid)}={userGuid}&{nameof(password)}={Uri.EscapeDataString(password ?? string.Empty)}";
	}
}
