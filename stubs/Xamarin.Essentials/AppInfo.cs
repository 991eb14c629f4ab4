// Stand-in for Xamarin.Essentials.AppInfo: the version of the app's own assembly.
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string VersionString =>
            (Platform.Activity?.GetType().Assembly ?? Assembly.GetEntryAssembly())?.GetName().Version?.ToString();
    }
}
