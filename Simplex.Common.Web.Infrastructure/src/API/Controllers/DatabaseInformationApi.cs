namespace Simplex.Common.Web.Infrastructure.API.Controllers
{
    /// <summary>
    /// Database information service helper.
    /// </summary>
    public class DatabaseInformationApi
    {
        /// <summary>
        /// Returns full path for the action - GetDatabaseName.
        /// </summary>
        public string GetDatabaseName() => $"/sensors/api/{nameof(DatabaseInformationApi)}/{nameof(GetDatabaseName)}";

        /// <summary>
        /// Returns full path for the action - GetLastDeleteDateTime.
        /// </summary>
        public string GetLastDeleteDateTime() => $"/sensors/api/{nameof(DatabaseInformationApi)}/{nameof(GetLastDeleteDateTime)}";
    }
}
