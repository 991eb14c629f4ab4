namespace Simplex.Common.Web.Infrastructure.API.Controllers
{
    public class OrganizationApi
    {
        /// <summary>
        /// Returns full path for the action - Put.
        /// </summary>
        public string Put() => $"/identity/api/{nameof(OrganizationApi)}/{nameof(Put)}";

        /// <summary>
        /// Returns full path for the action - Delete.
        /// </summary>
        public string Delete() => $"/identity/api/{nameof(OrganizationApi)}/{nameof(Delete)}";

        /// <summary>
        /// Returns full path for the action - Post.
        /// </summary>
        public string Post() => $"/identity/api/{nameof(OrganizationApi)}/{nameof(Post)}";

        /// <summary>
        /// Path for reading organizations.
        /// </summary>
        public string Get() => $"/identity/api/{nameof(OrganizationApi)}/{nameof(Get)}";

        /// <summary>
        /// Add and Remove build paths under AuthenticationApi rather than OrganizationApi.
        /// </summary>
        public string Add() => $"/identity/api/{nameof(AuthenticationApi)}/{nameof(Add)}";

        /// <summary>
        /// Returns full path for the action - Remove.
        /// </summary>
        public string Remove() => $"/identity/api/{nameof(AuthenticationApi)}/{nameof(Remove)}";
    }
}
