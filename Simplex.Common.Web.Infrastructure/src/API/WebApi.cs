using Simplex.Common.Web.Infrastructure.API.Controllers;

namespace Simplex.Common.Web.Infrastructure.API
{
    /// <summary>
    /// Web API paths.
    /// </summary>
    public static class WebApi
    {
        /// <summary>
        /// Sensor source controller helper.
        /// </summary>
        public static SensorSourceApi SensorSourceApiController { get; } = new SensorSourceApi();

        /// <summary>
        /// Add sensor source controller helper.
        /// </summary>
        public static AddSensorSourceApi AddSensorSourceApiController { get; } = new AddSensorSourceApi();

        /// <summary>
        /// Database information controller helper.
        /// </summary>
        public static DatabaseInformationApi DatabaseInformationApiController { get; } = new DatabaseInformationApi();

        /// <summary>
        /// Authentication controller helper.
        /// </summary>
        public static AuthenticationApi AuthenticateApiController { get; } = new AuthenticationApi();
        
		/// <summary>
		/// The path builders hold no state, so each single instance is shared by all callers.
		/// </summary>
		public static UserSourceApi UserSourceApiController { get; } = new UserSourceApi();

        public static OrganizationApi OrganizationApiController { get; } = new OrganizationApi();

        public static LocalizationsApi LocalizationsApiController { get; } = new LocalizationsApi();
    }
}
