/*
 * Holds the header name and value that identify the sensors API version.
 */
namespace Simplex.Mobile.WebClientModule.Services
{
    internal static class WebServiceConstants
    {
        internal const string SensorsApiVersionHeaderName = "Simplex-Sensors-API-Version";

        internal const string SensorsApiVersion = "1.0";

    }
}
