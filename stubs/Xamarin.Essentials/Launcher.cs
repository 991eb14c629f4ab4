// Stand-in for Xamarin.Essentials.Launcher: the phone has no browser, so a URI is logged and not opened.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task<bool> TryOpenAsync(Uri uri)
        {
            global::Android.Util.Log.Info("Launcher", $"no app to open {uri}");
            return Task.FromResult(false);
        }
    }
}
