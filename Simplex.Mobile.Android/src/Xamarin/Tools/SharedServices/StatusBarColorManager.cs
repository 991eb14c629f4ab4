/*
 * Sets the status bar color of the activity held by ActivityLocator, through a single shared
 * instance.
 */
using Android.Views;
using Simplex.Xamarin.Tools.Abstractions.Interfaces;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;

namespace Xamarin.Tools.SharedServices
{
    internal class StatusBarColorManager : IStatusBarColorManager
    {
        public static StatusBarColorManager Instance { get; } = new();

        public void SetStatusBarColor(Color color)
        {
            // ActivityLocator.Current must be set before this is called.
            var activity = ActivityLocator.Current;
            var window = activity.Window;
            // Clears translucency and asks the window to draw its system bar backgrounds, because
            // the color only shows when both are in place.
            window.ClearFlags(WindowManagerFlags.TranslucentStatus);
            window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            window.SetStatusBarColor(color.ToAndroid());
        }
    }
}
