/*
 * Describes three launcher badge variants. ADW and Apex override BadgeBase's intent action and the
 * extra key names for package, class and count, and each names the launcher packages it matches.
 * Asus reuses DefaultBadge's extras and adds one of its own first.
 */
using Android.App;
using Android.Content;

namespace Xamarin.Tools.SharedServices.AppIconBadgeService.Android.Implementations
{
    class AdwBadge : BadgeBase
    {
        protected override string IntentName => "org.adw.launcher.counter.SEND";

        protected override string PackageParameterName => "PNAME";

        protected override string ClassParameterName => "CNAME";

        protected override string CountParameterName => "COUNT";

        /// <summary>
        /// Each access returns a new array of matching launcher package names.
        /// </summary>
        public override string[] SupportedLaunchers => new[] {
            "org.adw.launcher",
            "org.adwfreak.launcher"
        };
    }
}

namespace Xamarin.Tools.SharedServices.AppIconBadgeService.Android.Implementations
{
    using global::Android.Content;

    class ApexBadge : BadgeBase
    {
        protected override string IntentName => "com.anddoes.launcher.COUNTER_CHANGED";

        protected override string PackageParameterName => "package";

        protected override string ClassParameterName => "class";

        protected override string CountParameterName => "count";

        public override string[] SupportedLaunchers => new[] {
            "com.anddoes.launcher"
        };
    }
}

namespace Xamarin.Tools.SharedServices.AppIconBadgeService.Android.Implementations
{
    using global::Android.Content;

    class AsusBadge : DefaultBadge
    {
        protected override void AddExtraToIntent(Intent intent, Context context, ComponentName component, int badgeCount)
        {
            // Sets badge_vip_count to zero and then lets DefaultBadge add its usual extras,
            // including the count.
            intent.PutExtra("badge_vip_count", 0);
            base.AddExtraToIntent(intent, context, component, badgeCount);
        }

        public override string[] SupportedLaunchers => new[] {
            "com.asus.launcher"
        };
    }
}
