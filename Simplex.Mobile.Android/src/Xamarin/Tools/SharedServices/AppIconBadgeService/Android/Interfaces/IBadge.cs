/*
 * Contract for putting a count badge on the app icon for the launchers named in
 * SupportedLaunchers; Set returns a bool result.
 */
using Android.Content;

namespace Xamarin.Tools.SharedServices.AppIconBadgeService.Android.Interfaces
{
    internal interface IBadge
    {
        string[] SupportedLaunchers { get; }

        bool Set(Context context, ComponentName component, int badgeCount);
    }
}
