using System.Linq;
using Android.Content;
using Android.Content.PM;
using Xamarin.Tools.SharedServices.AppIconBadgeService.Android.Implementations;
using Xamarin.Tools.SharedServices.AppIconBadgeService.Android.Interfaces;

namespace Xamarin.Tools.SharedServices.AppIconBadgeService.Android
{
    /// <summary>
    /// Sets the badge count on the app's icon through the home screen in use: the badge setter that
    /// supports that launcher, else the default one.
    /// </summary>
    public static class Badge
    {
        private static readonly IBadge[] Badges = { new AdwBadge(), new ApexBadge(), new AsusBadge() };

        /// <summary>
        /// Returns whether the count was sent; false when the app has no launch activity.
        /// </summary>
        public static bool ApplyBadgeCount(Context context, int badgeCount)
        {
            var component = context.PackageManager.GetLaunchIntentForPackage(context.PackageName)?.Component;
            if (component == null)
            {
                return false;
            }

            var home = new Intent(Intent.ActionMain).AddCategory(Intent.CategoryHome);
            var launcher = context.PackageManager.ResolveActivity(home, PackageInfoFlags.MatchDefaultOnly)?.ActivityInfo?.PackageName;
            var badge = Badges.FirstOrDefault(b => b.SupportedLaunchers.Contains(launcher)) ?? new DefaultBadge();
            return badge.Set(context, component, badgeCount);
        }
    }
}
