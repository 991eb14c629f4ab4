/*
 * Compile-time string constants; being const, their values are copied into each assembly that uses
 * them when it is built.
 */
namespace Simplex.Mobile.Services.Data
{
    public static class Constants
    {
        public const string HubName = "/hubs/zalveroHub";
        public const string EventsName = "/api/Events";
        public const string ClientId = "YOUR_CLIENT_ID";
        public const string ClientSecret = "YOUR_CLIENT_SECRET";
    }
}
