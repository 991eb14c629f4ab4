// Stand-in for Xamarin.Essentials.Platform (Android part): the activity the app runs in, whose UI thread gets the
// events; no Essentials call here asks for a permission, so no request waits on the results passed in.
using System;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        internal static global::Android.App.Activity Activity;

        public static void Init(global::Android.App.Activity activity, global::Android.OS.Bundle bundle) => Activity = activity;

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, global::Android.Content.PM.Permission[] grantResults)
        {
        }

        internal static void OnMainThread(Action action)
        {
            if (Activity != null) Activity.RunOnUiThread(action);
            else action();
        }
    }
}
