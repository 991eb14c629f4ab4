/*
 * Holds one fixed events path, with no /sensors or /identity prefix.
 */
namespace Simplex.Common.Web.Infrastructure.API
{
    public static class EventsApi
    {
        public const string Events = "/api/events";
    }
}
